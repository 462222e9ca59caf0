/*
 * Covers the vehicle dealer reached from its marker. Choose opens the menu with E and clicks a
 * category, then a vehicle. After that a test buys, runs a timed test drive or scrolls the lists,
 * then checks money, the vehicle the player sits in and where the player stands.
 */
using GTA.Math;
using Xunit;

public class ConcessionnaireTests : Session
{
    private const string Marker = "at -804.336 -224.658 37.225";
    private static readonly Vector3 Lot = new Vector3(-762.192f, -229.237f, 37.284f);

    private void Choose(string category, string vehicle)
    {
        Do(Marker, "key E");
        Click(category);
        Click(vehicle);
    }

    [Fact]
    public void Buy_takes_the_price_and_puts_the_player_in_the_vehicle_at_the_lot()
    {
        Do("money 20000");
        Choose("Sedans", "Asea");
        Click("Buy");

        // 20000 minus the expected 7500 left puts the Asea's price at 12500.
        Assert.Equal(7500, Money);
        Assert.Equal("ASEA", Player.CurrentVehicle.DisplayName);
        Assert.Equal(0f, Vector3.Distance(Player.Position, Lot), 2);
    }

    [Fact]
    public void Buying_without_the_money_is_refused()
    {
        Do("money 100");
        Choose("Vans", "Bison");
        Click("Buy");

        Assert.True(Said("You don't have enough money !"));
        Assert.Equal(100, Money);
        Assert.False(Player.IsInVehicle());
    }

    [Fact]
    public void F_ends_the_test_drive_and_brings_the_player_back()
    {
        Choose("Compacts", "Dilettante");
        Click("Test (2 min)");
        Vehicle test = Player.CurrentVehicle;
        // Right after the drive starts, the timer already reads one second under two minutes.
        Assert.True(Shows("TIME : 01:59"));

        Do("key F");
        Assert.False(test.Exists());
        Assert.Equal(0f, Vector3.Distance(Player.Position, new Vector3(-804.336f, -224.658f, 37.225f)), 2);
    }

    [Fact]
    public void The_test_drive_ends_after_2_minutes()
    {
        Choose("Compacts", "Dilettante");
        Click("Test (2 min)");
        Vehicle test = Player.CurrentVehicle;
        // After 119000 ms the drive is still running. 2000 ms more passes 120000 ms, the
        // two-minute limit, so the vehicle is gone.
        Do("wait 119000");
        Assert.True(test.Exists());

        Do("wait 2000");
        Assert.False(test.Exists());
        Assert.True(Said("End of the test."));
    }

    [Fact]
    public void Lists_longer_than_ten_scroll_with_the_wheel_and_the_scrollbar()
    {
        Do(Marker, "key E");
        Click("Sedans");
        // A press and release at 0.353, 0.68 is expected to move the sedan list so that Washington
        // shows and Asea no longer does.
        Do("down 0.353 0.68", "up");
        Assert.True(Shows("Washington"));
        Assert.False(Shows("Asea"));

        Click("Back to categories");
        Do("wheel down", "wheel down", "wheel down");
        Assert.False(Shows("Compacts"));
        Assert.True(Shows("Motorcycles"));
    }
}
