/*
 * Covers the mining chain. Digging at the mine with E and a 5000 ms wait adds ore, the foundry
 * casts 5 ore into an ingot, and the buyer pays money and XP, which are kept in MiningSave.txt.
 * The level from that file gates both the ores dug and the ingots cast.
 */
using Xunit;

public class MineTests : Session
{
    private const string Mine = "at 2986.168 2816.003 45.614";
    private const string Foundry = "at 1054.819 -1952.836 32.095";
    private const string Buyer = "at 783.162 -2254.037 29.464";

    [Fact]
    public void Digging_gives_ore_the_foundry_casts_an_ingot_and_the_buyer_pays_money_and_xp()
    {
        Save("InventorySave.txt", "Copper ore:5");
        Save("MiningSave.txt", "5:0");
        Start();
        Do(Mine, "key E", "wait 5000");
        // Five Copper ore were seeded, so the dig added 2 to 5 Coal or Copper ore.
        int dug = Count("Coal") + Count("Copper ore") - 5;
        Assert.InRange(dug, 2, 5);

        Do(Foundry, "key E");
        Click("Copper ingot");
        Assert.Equal(1, Count("Copper ingot"));
        Do("rclick", Buyer, "key E");
        Click("Copper ingot");

        Assert.Equal(80, Money);
        Assert.Equal(new[] { "5:100" }, Saved("MiningSave.txt"));
    }

    [Fact]
    public void Below_level_5_the_mine_gives_only_coal()
    {
        Do(Mine, "key E", "wait 5000");

        Assert.InRange(Count("Coal"), 2, 5);
        Assert.Single(InventoryScript.Inventory);
    }

    [Fact]
    public void A_locked_ingot_or_missing_ore_casts_nothing()
    {
        Save("InventorySave.txt", "Iron ore:5", "Copper ore:4");
        Start();
        Do(Foundry, "key E");
        Click("Copper ingot");
        Assert.True(Said("You must be level 5 to craft this."));

        Save("MiningSave.txt", "5:0");
        Start();
        Do(Foundry, "key E");
        // At level 5, iron still needs level 30, and copper needs 5 ore where only 4 are held.
        // Neither refusal uses any ore.
        Click("Iron ingot");
        Assert.True(Said("You must be level 30 to craft this."));
        Click("Copper ingot");
        Assert.True(Said("You need 5x Copper ore."));

        Assert.Equal(5, Count("Iron ore"));
        Assert.Equal(4, Count("Copper ore"));
    }

    [Fact]
    public void Gold_sells_without_xp_and_xp_stops_at_level_100()
    {
        Save("InventorySave.txt", "Gold ingot:1", "Silver ingot:1");
        Save("MiningSave.txt", "99:49700");
        Start();
        Do(Buyer, "key E");
        Click("Silver ingot");
        // Starting from 99:49700, the Silver sale is expected to reach 100:100. Gold then adds
        // money but leaves the save unchanged.
        Assert.Equal(new[] { "100:100" }, Saved("MiningSave.txt"));

        Click("Gold ingot");
        Assert.Equal(550, Money);
        Assert.Equal(new[] { "100:100" }, Saved("MiningSave.txt"));
    }
}
