/*
 * Checks the car park and the impound. Parking writes one GarageSave.txt line per vehicle, with
 * fields split by |: the plate first, then the model hash, two numbers, whether the vehicle is
 * out, its name and a last field of mods. Each test that seeds the file calls Start before acting,
 * and taking a vehicle out rebuilds it from its line.
 */
using System.Linq;
using Xunit;

public class GarageTests : Session
{
    private const string CarPark = "at 229.042 -800.278 30.581";
    private const string Impound = "at 404.401 -1642.118 29.292";

    [Fact]
    public void A_vehicle_is_parked_with_its_plate_colours_and_mods_and_taken_out_with_them()
    {
        Do(CarPark);
        Vehicle car = Car();
        // Colour, tint, wheel and engine indexes and the turbo are set here so that the take-out
        // below can show each one survives the save line.
        car.Mods.PrimaryColor = (VehicleColor)12;
        car.Mods.WindowTint = (VehicleWindowTint)3;
        car.Mods[VehicleModType.FrontWheel].Index = 7;
        car.Mods[VehicleModType.Engine].Index = 2;
        car.Mods[VehicleModType.FrontWheel].Variation = true;
        car.Mods[VehicleToggleModType.Turbo].IsInstalled = true;
        Do("enter", "key E");
        Click("[ Parc the vehicle ]");
        Assert.False(car.Exists());
        Assert.Equal(car.Mods.LicensePlate, Saved("GarageSave.txt").Single().Split('|')[0]);

        // Start is called before the take-out, so the vehicle comes back through its saved line.
        Start();
        Do(CarPark, "key E");
        Click("ASEA");
        Click("Take out");
        Vehicle back = Player.CurrentVehicle;
        Assert.Equal(car.Mods.LicensePlate, back.Mods.LicensePlate);
        Assert.Equal((VehicleColor)12, back.Mods.PrimaryColor);
        Assert.Equal((VehicleWindowTint)3, back.Mods.WindowTint);
        Assert.Equal(7, back.Mods[VehicleModType.FrontWheel].Index);
        Assert.Equal(2, back.Mods[VehicleModType.Engine].Index);
        Assert.True(back.Mods[VehicleModType.RearWheel].Variation);
        Assert.True(back.Mods[VehicleToggleModType.Turbo].IsInstalled);
        Assert.False(back.Mods[VehicleToggleModType.XenonHeadlights].IsInstalled);
        Assert.True(GarageScript.MyVehicles.Single().IsOut);
    }

    [Fact]
    public void A_vehicle_left_out_is_picked_up_at_the_impound_for_1000()
    {
        Save("GarageSave.txt", "12ABC345|" + new Model("adder").Hash + "|0|0|True|ADDER|;0;0;0;0;False;False;False");
        Start();
        // 900 is under the 1000 fee, so the pick-up is refused. With 1500 it goes through and
        // leaves 500.
        Do(Impound, "money 900", "key E");
        Click("ADDER");
        Click("Pick up (1000$)");
        Assert.True(Said("You don't have enough money."));
        Assert.False(Player.IsInVehicle());

        Do("money 1500");
        Click("Pick up (1000$)");
        Assert.Equal(500, Money);
        Assert.Equal("12ABC345", Player.CurrentVehicle.Mods.LicensePlate);
    }

    [Fact]
    public void A_record_is_deleted_and_parking_on_foot_is_refused()
    {
        Save("GarageSave.txt", "12ABC345|1|0|0|False|ADDER|");
        Start();
        Do(CarPark, "key E");
        Click("[ Parc the vehicle ]");
        Assert.True(Said("You must be in a vehicle."));

        Click("ADDER");
        Click("Delete");
        Assert.Empty(GarageScript.MyVehicles);
        Assert.Empty(Saved("GarageSave.txt"));
    }

    [Fact]
    public void A_bad_line_is_skipped_and_the_lines_after_it_load()
    {
        // BBB has x where the model number goes and short|line has too few fields, so both are
        // dropped. CCC still loads even though its mods field holds the unreadable pair 11:x next
        // to 12:1.
        Save("GarageSave.txt", "AAA|1|0|0|False|ONE|", "BBB|x|0|0|False|TWO|", "CCC|" + new Model("adder").Hash + "|0|0|False|THREE|11:x,12:1;0;0;0;0;False;False;False", "short|line");
        Start();
        Assert.Equal(new[] { "AAA", "CCC" }, GarageScript.MyVehicles.Select(v => v.Plate));

        Do(CarPark, "key E");
        Click("THREE");
        Click("Take out");
        // Only the readable 12:1 pair is applied, which gives the brakes index 1.
        Assert.Equal(1, Player.CurrentVehicle.Mods[VehicleModType.Brakes].Index);
        Assert.True(GarageScript.MyVehicles[1].IsOut);
    }

    [Fact]
    public void Another_model_parked_under_a_listed_plate_replaces_the_stored_model()
    {
        Save("GarageSave.txt", "12ABC345|" + new Model("adder").Hash + "|0|0|True|ADDER|");
        Start();
        Do(CarPark);
        // An Asea given the stored Adder's plate is parked. The single save line keeps the plate
        // but takes the Asea's hash and name.
        Car().Mods.LicensePlate = "12ABC345";
        Do("enter", "key E");
        Click("[ Parc the vehicle ]");

        Assert.StartsWith("12ABC345|" + new Model("asea").Hash + "|", Saved("GarageSave.txt").Single());
        Assert.Contains("|ASEA|", Saved("GarageSave.txt").Single());
    }

    [Fact]
    public void The_wheel_and_the_scrollbar_scroll_past_eight_vehicles()
    {
        Save("GarageSave.txt", Enumerable.Range(0, 10).Select(i => $"P{i}|1|0|0|False|CAR{i}|").ToArray());
        Start();
        // There are ten records, and one wheel step already hides CAR0.
        Do(CarPark, "key E", "wheel down", "frame");
        Assert.False(Shows("CAR0"));
        Assert.True(Shows("CAR1"));

        // A drag on the scrollbar from 0.49 to 0.8 is expected to scroll to the end, where CAR9
        // shows.
        Do("wheel up", "down 0.68 0.49", "cursor 0.68 0.8", "up");
        Assert.False(Shows("CAR1"));
        Assert.True(Shows("CAR9"));
    }
}
