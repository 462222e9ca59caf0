/*
 * Covers recycling. E at the depot starts duty with a truck and ten bins shown as Trash blips.
 * Emptying a bin on foot adds materials, the plant crafts them in lots of 5, and the buyer pays
 * money and XP, which are kept in RecyclerieSave.txt.
 */
using System.Linq;
using Xunit;

public class RecyclerieTests : Session
{
    private const string Depot = "at -317.492 -1525.127 27.557";
    private const string Plant = "at -445.008 -1698.033 18.939";
    private const string Buyer = "at 1241.034 -368.101 69.082";
    private const string FirstBin = "at 8.470 -1596.696 29.294";

    /// <summary>
    /// Counts the blips named Trash, one for each bin still to empty.
    /// </summary>
    private int Bins => Driver.Blips.Count(b => b.Name == "Trash");

    [Fact]
    public void Duty_bins_sorting_and_the_buyer()
    {
        Save("InventorySave.txt", "Paper:5");
        Start();
        Do(Depot, "key E");
        Vehicle truck = Player.CurrentVehicle;
        Assert.Equal(10, Bins);

        Do("leave", FirstBin, "key E", "wait 4000");
        // From the 5 seeded Paper, one bin added 2 to 5 more.
        Assert.InRange(Count("Paper"), 7, 10);
        Assert.Equal(9, Bins);

        // E at the depot again ends duty, which removes the truck and the remaining bins.
        Do(Depot, "key E");
        Assert.False(truck.Exists());
        Assert.Equal(0, Bins);

        int paper = Count("Paper");
        Do(Plant, "key E");
        Click("Paper towel");
        Assert.Equal(paper - 5, Count("Paper"));
        Do("rclick", Buyer, "key E");
        Click("Paper towel");

        Assert.Equal(30, Money);
        Assert.Equal(new[] { "1:50" }, Saved("RecyclerieSave.txt"));
    }

    [Fact]
    public void Collectible_glass_is_crafted_from_5_glass_at_level_100()
    {
        Save("InventorySave.txt", "Glass:5");
        Save("RecyclerieSave.txt", "100:0");
        Start();
        Do(Plant, "key E");
        Click("Collectible glass");

        Assert.Equal(1, Count("Collectible glass"));
        Assert.Equal(0, Count("Glass"));
    }

    [Fact]
    public void A_locked_craft_or_missing_items_craft_nothing()
    {
        Save("InventorySave.txt", "Rusty metal:5", "Paper:4");
        Start();
        Do(Plant, "key E");
        Click("Cutlery");
        Assert.True(Said("Insufficient level (Required : 5)."));
        Click("Paper towel");
        Assert.True(Said("You need 5x Paper."));

        Assert.Equal(5, Count("Rusty metal"));
        Assert.Equal(4, Count("Paper"));
    }

    [Fact]
    public void A_bin_is_not_emptied_from_the_truck()
    {
        // E is pressed at the bin while the player is still in the truck, and the test expects it
        // to empty nothing.
        Do(Depot, "key E", FirstBin, "key E", "wait 4000");

        Assert.Equal(0, Count("Paper"));
        Assert.Equal(10, Bins);
    }
}
