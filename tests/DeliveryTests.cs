/*
 * Runs the delivery hub's missions. A click on a mission spawns its vehicles, the player unloads
 * on foot at each stop through Unload, and parking back at the route's end pays money and XP,
 * which are saved in DeliveryJobSave.txt. Other tests cover a level lock, a wreck and the level
 * cap.
 */
using Xunit;

public class DeliveryTests : Session
{
    private const string Hub = "at -446.451 -2801.677 7.296";

    /// <summary>
    /// Each stop takes one At(Route), then E and a 5000 ms wait for the unload. Restaurant delivery
    /// is run with 4 stops and vehicle transport with 5.
    /// </summary>
    private void Unload(int stops)
    {
        for (int i = 0; i < stops; i++)
        {
            At(Route);
            Do("key E", "wait 5000");
        }
    }

    [Fact]
    public void A_mission_spawns_the_truck_unloads_on_foot_at_each_stop_and_pays_when_parked_back()
    {
        Do(Hub, "key E");
        Click("Restaurant delivery");
        Vehicle truck = Player.CurrentVehicle;
        Assert.Equal("BOXVILLE4", truck.DisplayName);

        Do("leave");
        Unload(4);
        Assert.True(Said("Tour finished !"));
        At(Route);
        Do("enter", "key E");

        Assert.Equal(150, Money);
        Assert.True(Said("Gain : 150$ (~b~+ 300 XP~w~)."));
        Assert.False(truck.Exists());
        Assert.Equal(new[] { "1:300" }, Saved("DeliveryJobSave.txt"));
    }

    [Fact]
    public void A_locked_mission_is_refused_and_nothing_is_unloaded_from_the_truck()
    {
        Do(Hub, "key E");
        Click("Vehicle transport");
        Assert.True(Said("Insufficient level ! Required : level 5."));

        Click("Restaurant delivery");
        At(Route);
        Do("key E", "wait 5000");
        // From the driver's seat, E at a stop only shows this subtitle and confirms nothing.
        Assert.Equal("~o~Get off the truck to deliver the merchandise.", Driver.Subtitle);
        Assert.False(Said("Delivery confirmed."));
    }

    [Fact]
    public void A_wrecked_truck_ends_the_tour_unpaid_and_the_hub_opens_again()
    {
        // Level 5 is saved first because vehicle transport is refused below it.
        Save("DeliveryJobSave.txt", "5:0");
        Start();
        Do(Hub, "key E");
        Click("Vehicle transport");
        Do("wreck", "frame");

        Assert.True(Said("Your truck has been destroyed."));
        Assert.DoesNotContain(Driver.Blips, b => b.ShowRoute);
        Assert.Single(Driver.Vehicles);
        Do("leave", Hub, "key E", "frame");
        Assert.True(Shows("Restaurant delivery"));
        Assert.Equal(0, Money);
    }

    [Fact]
    public void A_trailer_mission_spawns_truck_and_trailer_and_xp_stops_at_level_100()
    {
        // At level 99, 49900 XP plus this mission's reward is expected to stop at level 100 with
        // 500 XP.
        Save("DeliveryJobSave.txt", "99:49900");
        Start();
        Do(Hub, "key E");
        Click("Vehicle transport");
        Assert.Equal(2, Driver.Vehicles.Count);

        Do("leave");
        Unload(5);
        At(Route);
        Do("enter", "key E");
        Assert.Equal(new[] { "100:500" }, Saved("DeliveryJobSave.txt"));
    }
}
