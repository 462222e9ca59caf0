/*
 * Runs the taxi duty at the depot through the same driver as the host: E there seats the player in
 * a taxi, E there again removes the taxi and ends the duty, and a wrecked taxi also ends it.
 */
using Xunit;

public class TaxiTests : Session
{
    private const string Depot = "at 908.003 -175.971 74.154";

    [Fact]
    public void E_at_the_depot_gives_a_taxi_and_E_there_again_ends_the_duty()
    {
        Do(Depot, "key E");
        Vehicle taxi = Player.CurrentVehicle;
        Assert.Equal("TAXI", taxi.DisplayName);

        Do("key E");
        Assert.False(taxi.Exists());
        Assert.False(Player.IsInVehicle());
        Assert.True(Said("End of service."));
    }

    [Fact]
    public void A_destroyed_taxi_ends_the_duty()
    {
        Do(Depot, "key E", "wreck");
        Assert.True(Said("Your taxi has been destroyed. End of service."));

        // After the player leaves the wreck, E at the depot gives a fresh taxi, and the test
        // expects two vehicles in the world.
        Do("leave", "key E");
        Assert.Equal(2, Driver.Vehicles.Count);
    }
}
