/*
 * Drives the bus job from start to finish. Each test feeds Do steps such as a position, a key or a
 * wait, picks menu entries with Click, then checks money, spoken lines and what BusJobSave.txt
 * holds. A test that needs a saved level writes the file with Save and calls Start before acting,
 * so the script reads that file.
 */
using Xunit;

public class BusTests : Session
{
    private const string Depot = "at 453.386 -614.964 28.559";

    [Fact]
    public void A_line_spawns_a_bus_that_boards_at_each_stop_and_the_terminus_pays_money_and_xp()
    {
        Do(Depot, "key E");
        Click("Line 1");
        Vehicle bus = Player.CurrentVehicle;
        Assert.Equal("BUS", bus.DisplayName);

        // At(Route) is called once per stop, in route order. The 4000 ms wait after E lets the
        // boarding finish before the next check.
        At(Route);
        Do("key E", "wait 4000");
        Assert.True(Said("Go to the next stop."));
        At(Route);
        Do("key E", "wait 4000");

        Assert.Equal(150, Money);
        Assert.False(bus.Exists());
        Assert.Equal(new[] { "1:300" }, Saved("BusJobSave.txt"));
    }

    [Fact]
    public void A_wrecked_bus_ends_the_service_unpaid_and_the_menu_opens_again()
    {
        Do(Depot, "key E");
        Click("Line 1");
        Do("wreck", "frame");

        Assert.True(Said("Your bus has been destroyed."));
        Assert.DoesNotContain(Driver.Blips, b => b.ShowRoute);
        Do("leave", Depot, "key E", "frame");
        Assert.True(Shows("Line 1"));
        Assert.Equal(0, Money);
    }

    [Fact]
    public void A_locked_line_is_refused_and_a_moving_bus_does_not_board()
    {
        Do(Depot, "key E");
        Click("Line 2");
        Assert.True(Said("You must be level 5."));
        Assert.False(Player.IsInVehicle());

        Click("Line 1");
        At(Route);
        Do("speed 5", "key E", "wait 4000");
        Assert.False(Said("Go to the next stop."));
    }

    [Fact]
    public void One_reward_can_raise_several_levels_and_keeps_the_rest()
    {
        Save("BusJobSave.txt", "1:2400");
        Start();
        Do(Depot, "key E");
        Click("Line 1");
        At(Route);
        Do("key E", "wait 4000");
        At(Route);
        Do("key E", "wait 4000");

        Assert.Equal(new[] { "3:200" }, Saved("BusJobSave.txt"));
        Assert.True(Said("You are now a level ~y~3~w~ driver."));
    }

    [Fact]
    public void A_saved_level_is_kept_within_1_to_100()
    {
        // Level 250 clamps to 100 and keeps its XP of 7. Level -3 clamps to 1, and the unreadable
        // x reads as 0.
        Save("BusJobSave.txt", "250:7");
        Start();
        Assert.Equal(100, BusJobScript.CurrentLevel);
        Assert.Equal(7, BusJobScript.CurrentXP);

        Save("BusJobSave.txt", "-3:x");
        Start();
        Assert.Equal(1, BusJobScript.CurrentLevel);
        Assert.Equal(0, BusJobScript.CurrentXP);
    }
}
