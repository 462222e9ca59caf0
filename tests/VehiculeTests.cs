/*
 * Checks fuel kept per licence plate in a static table. Driving burns fuel and draws a speed and
 * percent gauge. A station refills at 2 per unit, and the levels are saved and read back on the
 * next start. Jerrycans are bought at a shop and used from the inventory, and bicycles get no tank
 * at all.
 */
using Xunit;

public class VehiculeTests : Session
{
    private const string Station = "at 170.577 -1563.202 29.271";

    private static float Fuel(Vehicle v) => VehiculeScript.VehicleFuel[v.Mods.LicensePlate];

    [Fact]
    public void A_moving_vehicle_burns_fuel_and_a_station_fills_it_for_2_a_unit()
    {
        Do(Station);
        Vehicle car = Car();
        Do("enter", "frame");
        // The tank is set only after a frame in the car, so the script has already given this
        // plate an entry.
        VehiculeScript.VehicleFuel[car.Mods.LicensePlate] = 50f;
        Do("speed 20", "wait 10000");

        // Ten seconds at 20 m/s burns between 0.1 and 0.3 units. 20 m/s shows as 72 KM/H, and
        // about 49.8 units shows as 49%.
        Assert.InRange(Fuel(car), 49.7f, 49.9f);
        Assert.True(Shows("72 KM/H"));
        Assert.Contains(Driver.Texts, t => t.Text == "49%");

        Do("speed 0", "money 1000", "key E");
        // About 50.2 units are missing, and they are charged as 51 units at 2 each, so 1000
        // becomes 898.
        Assert.Equal(1000 - 51 * 2, Money);
        Assert.Equal(100f, Fuel(car));
        Assert.Contains(car.Mods.LicensePlate + ":100", Saved("VehicleFuelSave.txt"));
    }

    [Fact]
    public void An_empty_tank_stops_the_engine()
    {
        Vehicle car = Car();
        Do("enter", "frame");
        // One frame at speed burns more than this tiny amount, and the level stops at zero, not
        // below it.
        VehiculeScript.VehicleFuel[car.Mods.LicensePlate] = 0.0001f;
        Do("speed 20", "frame");

        Assert.False(car.IsEngineRunning);
        Assert.Equal(0f, Fuel(car));
    }

    [Fact]
    public void A_bicycle_gets_no_tank_and_no_gauge()
    {
        Vehicle bike = Car("bmx");
        Do("enter", "speed 10", "wait 1000");

        Assert.False(VehiculeScript.VehicleFuel.ContainsKey(bike.Mods.LicensePlate));
        Assert.DoesNotContain(Driver.Texts, t => t.Text.EndsWith("KM/H"));
    }

    [Fact]
    public void A_new_plate_gets_a_tank_that_is_saved_and_read_back()
    {
        Vehicle car = Car();
        Do("enter", "frame");
        float fuel = Fuel(car);
        Assert.InRange(fuel, 40f, 99f);

        // Start reloads the scripts from the saved file, so the exact same level must come back.
        Start();
        Assert.Equal(fuel, VehiculeScript.VehicleFuel[car.Mods.LicensePlate]);
    }

    [Fact]
    public void Refuelling_needs_a_vehicle_and_the_money()
    {
        Do(Station, "money 1000", "key E");
        Assert.Equal("You must be in a vehicle to refuel.", Driver.Subtitle);

        Vehicle car = Car();
        Do("enter", "frame", "money 10");
        // 10 money cannot pay for the 50 missing units at 2 each, so the tank stays at 50.
        VehiculeScript.VehicleFuel[car.Mods.LicensePlate] = 50f;
        Do("key E");
        Assert.True(Said("You don't have enough money."));
        Assert.Equal(50f, Fuel(car));
    }

    [Fact]
    public void E_at_a_shop_buys_a_jerrycan_for_500()
    {
        // 600 minus one jerrycan at 500 leaves 100, which is too little for a second one.
        Do("money 600", "at 169.893 -1552.173 29.262", "key E");

        Assert.Equal(100, Money);
        Assert.Equal(1, Count("Jerrycan"));

        Do("key E");
        Assert.True(Said("You don't have enough money."));
        Assert.Equal(1, Count("Jerrycan"));
    }

    [Fact]
    public void A_jerrycan_fills_the_tank_and_is_used_up_but_is_kept_when_no_vehicle_is_near()
    {
        Save("InventorySave.txt", "Jerrycan:2");
        Start();
        Vehicle car = Car();
        // Works without entering the car; the jerrycan only needs the vehicle to be near.
        VehiculeScript.VehicleFuel[car.Mods.LicensePlate] = 30f;
        Do("key I");
        Click("Jerrycan");
        Click("USE");

        Assert.Equal(100f, Fuel(car));
        Assert.Equal(1, Count("Jerrycan"));
        Do("frame");
        Assert.False(Shows("Inventory"));

        // This point has no vehicle nearby, so the second jerrycan is kept.
        Do("at 500 500 30", "key I");
        Click("Jerrycan");
        Click("USE");
        Assert.True(Said("No vehicles nearby."));
        Assert.Equal(1, Count("Jerrycan"));
    }
}
