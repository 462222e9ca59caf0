/*
 * Checks the hospital. E at its marker heals a hurt player to 200 for 1500, and care is refused in
 * a vehicle, when one short of the fee, or at full health.
 */
using Xunit;

public class HospitalTests : Session
{
    [Fact]
    public void E_at_the_hospital_heals_a_hurt_player_for_1500()
    {
        Do("money 2000", "health 120", "at 298.261 -584.098 43.261", "key E");

        Assert.Equal(200, Player.Health);
        Assert.Equal(500, Money);
        Assert.Equal(16, Driver.Scripts.Count);
    }

    [Fact]
    public void No_care_in_a_vehicle_without_the_money_or_at_full_health()
    {
        Do("money 2000", "health 120", "at 298.261 -584.098 43.261");
        Car();
        Do("enter", "key E");
        Assert.Equal(120, Player.Health);

        // 1499 is one under the 1500 fee.
        Do("leave", "money 1499", "key E");
        Assert.True(Said("You don't have enough money."));
        Assert.Equal(120, Player.Health);

        Do("health 200", "money 2000", "key E");
        Assert.True(Said("You are already in perfect health !"));
        Assert.Equal(2000, Money);
    }
}
