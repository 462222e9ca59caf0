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
        Assert.DoesNotContain(Driver.Lines, l => l.StartsWith("error:"));
    }
}
