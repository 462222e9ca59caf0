/*
 * Checks the farm: harvesting by hand, the wheat mission on a tractor, the workshop that turns
 * ingredients into products, and the van orders that buy farm products. Items are counted with
 * Count and seeded through InventorySave.txt followed by Start. A wrecked mission vehicle must end
 * its mission so that a new one can start.
 */
using System.Linq;
using Xunit;

public class FarmTests : Session
{
    private const string Workshop = "at 2432.987 4975.421 46.571";
    private const string Deliveries = "at 2469.451 4955.511 45.115";

    [Fact]
    public void Each_of_the_five_produce_is_harvested_with_E_over_3_seconds()
    {
        string[] spots = { "2399.182 4995.765 45.932", "2389.466 4991.434 45.127", "2362.884 4976.767 43.291", "2406.354 5023.300 46.120", "2380.051 5040.123 46.264" };
        // Each of the five spots is reached, then E is pressed and 3000 ms pass. The check below
        // expects one of each of the five items.
        foreach (string spot in spots) Do("at " + spot, "key E", "wait 3000");

        foreach (string item in new[] { "Strawberry", "Orange", "Appel", "Milk", "Egg" }) Assert.Equal(1, Count(item));
    }

    [Fact]
    public void The_wheat_mission_gives_one_unit_a_row_and_ends_by_parking_the_tractor()
    {
        Do("at 2416.421 4993.414 46.188", "key E");
        Click("Mission : Wheat field");
        Vehicle tractor = Player.CurrentVehicle;
        Assert.Equal("TRACTOR2", tractor.DisplayName);

        // Each of the 28 rows adds one Wheat as soon as the player reaches its point, with no key
        // pressed. A 29th At(Route) is the parking point, where E stores the tractor.
        for (int row = 1; row <= 28; row++)
        {
            At(Route);
            Assert.Equal(row, Count("Wheat"));
        }
        At(Route);
        Do("key E");

        Assert.False(tractor.Exists());
        Assert.True(Said("Equipment stored."));
    }

    [Fact]
    public void A_wrecked_tractor_or_van_ends_its_mission_and_a_new_one_can_start()
    {
        Do("at 2416.421 4993.414 46.188", "key E");
        Click("Mission : Wheat field");
        Do("wreck", "frame");
        Assert.True(Said("Your tractor has been destroyed."));
        Assert.DoesNotContain(Driver.Blips, b => b.ShowRoute);

        // The van mission starts from the Deliveries marker and is wrecked the same way. The last
        // E there shows that a new van can still be taken.
        Do("leave", Deliveries, "key E", "wreck", "frame");
        Assert.True(Said("Your van has been destroyed."));
        Assert.DoesNotContain(Driver.Blips, b => b.ShowRoute);
        Do("leave", Deliveries, "key E");
        Assert.True(Player.IsInVehicle());
    }

    [Fact]
    public void The_workshop_turns_10_of_an_ingredient_into_1_product_over_5_seconds()
    {
        // 12 Wheat minus the 10 used for one Wheat Flour leaves 2.
        Save("InventorySave.txt", "Wheat:12");
        Start();
        Do(Workshop, "key E");
        Click("Wheat Flour");
        Do("wait 5000");

        Assert.Equal(1, Count("Wheat Flour"));
        Assert.Equal(2, Count("Wheat"));
    }

    [Fact]
    public void The_workshop_refuses_without_10_of_the_ingredient()
    {
        Save("InventorySave.txt", "Corn:9");
        Start();
        Do(Workshop, "key E");
        Click("Corn flour");
        Do("wait 5000");

        Assert.True(Said("You must have 10x Corn."));
        Assert.Equal(9, Count("Corn"));
    }

    [Fact]
    public void Farm_orders_of_what_the_farm_makes_are_taken_at_the_drop_off_and_paid_on_return()
    {
        string[] made = { "Egg", "Milk", "Appel Juice", "Strawberry juice", "Orange Juice", "Wheat Flour", "Corn flour" };
        Save("InventorySave.txt", made.Select(item => item + ":30").ToArray());
        Start();
        // Each order picks 3 of the 7 at random: three orders all but surely ask for each name.
        for (int order = 1; order <= 3; order++)
        {
            // Money and the total over all seven items are read before each order. The check then
            // prices what was taken at 20 per unit, with 15 to 30 units expected per order.
            int before = made.Sum(Count), money = Money;
            Do(Deliveries, "key E", "leave", "at 55.140 -1739.354 29.592", "key E");
            int taken = before - made.Sum(Count);
            Assert.InRange(taken, 15, 30);

            Do(Deliveries, "enter", "key E");
            Assert.Equal(money + taken * 20, Money);
        }
    }

    [Fact]
    public void An_incomplete_order_is_refused_at_the_drop_off()
    {
        // With an empty inventory the drop off refuses the order, and the return then pays
        // nothing.
        Do(Deliveries, "key E", "leave", "at 55.140 -1739.354 29.592", "key E");

        Assert.True(Said("Incomplete merchandise !"));
        Do(Deliveries, "enter", "key E");
        Assert.Equal(0, Money);
    }

    [Fact]
    public void Nothing_is_harvested_from_a_vehicle()
    {
        Do("at 2399.182 4995.765 45.932");
        Car();
        Do("enter", "key E", "wait 3000");

        Assert.Equal(0, Count("Strawberry"));
    }
}
