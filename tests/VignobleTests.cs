/*
 * Runs the vineyard chain: harvest grapes at the vines, press them into a product, then sell it at
 * the buyer. Level and experience are saved as a level:points line. A product can be locked by
 * level or lack grapes, and nothing is harvested from inside a vehicle.
 */
using System.Linq;
using Xunit;

public class VignobleTests : Session
{
    private const string Vines = "at -1859.448 2099.989 137.854";
    private const string Press = "at -1923.769 2054.34 140.832";
    private const string Buyer = "at -3023.626 81.117 11.608";

    [Fact]
    public void Harvest_press_and_sell()
    {
        Save("InventorySave.txt", "Red grape:5");
        Start();
        Do(Vines, "key E", "wait 4000");
        int grapes = Count("Red grape");
        // Starting from 5, a 7 to 10 count means one harvest yields 2 to 5 grapes.
        Assert.InRange(grapes, 7, 10);

        Do(Press, "key E");
        Click("Grape juice");
        Do("wait 5000");
        Assert.Equal(1, Count("Grape juice"));
        // Pressing grape juice uses exactly 5 red grapes and takes the five seconds of waiting.
        Assert.Equal(grapes - 5, Count("Red grape"));

        Do(Buyer, "key E");
        Click("Grape juice");
        // One grape juice sells for 30 and brings the save from empty to level 1 with 50 points.
        Assert.Equal(30, Money);
        Assert.Equal(new[] { "1:50" }, Saved("VignobleSave.txt"));
        string[] places = { "Vines (Harvest)", "Press (Craft)", "Wine buyer" };
        Assert.Equal(3, Driver.Blips.Count(b => places.Contains(b.Name) && b.Color == (BlipColor)27));
    }

    [Fact]
    public void A_locked_product_or_missing_grapes_press_nothing()
    {
        Save("InventorySave.txt", "Red grape:4");
        Start();
        Do(Press, "key E");
        Click("Grape jam");
        // Jam is refused for level, and juice for the 4 grapes, so nothing is pressed.
        Assert.True(Said("Insufficient level (Required : 5)."));
        Click("Grape juice");
        Assert.True(Said("You need 5x Red grape."));
        Do("wait 5000");

        Assert.Equal(4, Count("Red grape"));
        Assert.Equal(0, Count("Grape juice"));
    }

    [Fact]
    public void Nothing_is_harvested_from_a_vehicle()
    {
        Do(Vines);
        Car();
        Do("enter", "key E", "wait 4000");

        Assert.Empty(InventoryScript.Inventory);
    }

    [Fact]
    public void Rose_sells_without_xp_and_a_sale_can_raise_the_level()
    {
        Save("InventorySave.txt", "Rosé:1", "Red wine:1");
        Save("VignobleSave.txt", "1:700");
        Start();
        Do(Buyer, "key E");
        Click("Rosé");
        Assert.Equal(350, Money);
        // Rosé pays 350 but leaves the saved level and points unchanged.
        Assert.Equal(new[] { "1:700" }, Saved("VignobleSave.txt"));

        Click("Red wine");
        // The red wine sale pushes 700 points past the level threshold, and the remainder carries
        // over as 100 points at level 2.
        Assert.Equal(new[] { "2:100" }, Saved("VignobleSave.txt"));
    }
}
