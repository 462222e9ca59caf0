// Stand-in for the game's script API: the enumerations the scripts under src/ name or cast to.
namespace GTA
{
    public enum MarkerType { VerticalCylinder = 1 }

    public enum VehicleSeat { Driver = -1 }

    public enum LeaveVehicleFlags { None = 0 }

    public enum AnimationFlags { Loop = 1, Looping = 1 }

    public enum Bone { SkelRightHand = 57005 }

    public enum VehicleHash : uint { Taxi = 0xC703DB5F, Bus = 0xD577C962, Trash = 0x72435A19 }

    public enum BlipSprite
    {
        Standard = 1, Safehouse = 40, Store = 52, TowTruck = 68, Bus = 106, Taxi = 198,
        PersonalVehicleCar = 225, Garage = 357, JerryCan = 361, PropertyForSale = 374, Fishing = 317
    }

    public enum BlipColor { Red = 1, Green = 2, Blue = 3, Yellow = 5, Orange = 17, Franklin = 43 }

    /// <summary>
    /// Empty here, so only cast numbers exist; the library names every paint colour.
    /// </summary>
    public enum VehicleColor { }

    public enum VehicleWheelType { }

    public enum VehicleWindowTint { }

    public enum VehicleModType
    {
        Spoilers = 0, FrontBumper = 1, RearBumper = 2, SideSkirt = 3, Exhaust = 4, Frame = 5, Grille = 6, Hood = 7,
        Fender = 8, RightFender = 9, Roof = 10, Engine = 11, Brakes = 12, Transmission = 13, Horns = 14,
        Suspension = 15, Armor = 16, FrontWheel = 23, RearWheel = 24
    }

    public enum VehicleToggleModType { Turbo = 18, XenonHeadlights = 22 }

    /// <summary>Game controls by the numbers the scripts read.</summary>
    public enum Control
    {
        Attack = 24, Aim = 25, Context = 51, VehicleDuck = 73, CursorAccept = 237, CursorX = 239, CursorY = 240
    }
}
