/*
 * Covers the inventory opened with I. Items come from InventorySave.txt as name:count lines, and a
 * click selects one. USE consumes food or drink, and DELETE removes a typed quantity; each change
 * is saved back. Food and drink also write hunger and thirst to NeedsFile.
 */
using System.IO;
using Xunit;

public class InventoryTests : Session
{
    [Fact]
    public void I_opens_the_list_where_an_item_is_used_deleted_and_saved()
    {
        Save("InventorySave.txt", "Burger:3");
        Start();
        Do("health 100", "key I");
        Click("Burger (x3)");
        Click("USE");

        // A Burger heals 40, from 100 to 140, and uses one of the three.
        Assert.Equal(140, Player.Health);
        Assert.Equal(2, Count("Burger"));

        // The quantity is typed before the click that asks for it. 2 minus 1 leaves Burger:1.
        Do("type 1");
        Click("DELETE");
        Assert.Equal(new[] { "Burger:1" }, Saved("InventorySave.txt"));

        Do("key I");
        Assert.False(Shows("Inventory"));
    }

    [Fact]
    public void Food_and_drinks_raise_hunger_and_thirst_and_write_the_needs_file()
    {
        Save("InventorySave.txt", "Tacos:1", "Water:1");
        File.WriteAllText(NeedsFile, "50:80");
        Start();
        Do("key I");
        Click("Tacos");
        Click("USE");
        Click("Water");
        Click("USE");

        // From 50:80, the Tacos add 35 to the first figure and the Water brings the second to 100.
        // Both used items leave the inventory.
        Assert.Equal("85:100", File.ReadAllText(NeedsFile));
        Assert.Empty(InventoryScript.Inventory);
    }

    [Fact]
    public void The_last_unit_eaten_cannot_be_used_again()
    {
        Save("InventorySave.txt", "Burger:1");
        Start();
        Do("health 100", "key I");
        Click("Burger");
        // Two clicks at that point heal only once, since the one Burger is gone after the first.
        Do("click 0.85 0.46", "click 0.85 0.46");

        Assert.Equal(140, Player.Health);
    }

    [Fact]
    public void Other_items_cannot_be_consumed_and_are_kept()
    {
        Save("InventorySave.txt", "Coal:2");
        Start();
        Do("key I");
        Click("Coal");
        Click("USE");

        Assert.True(Said("This item can't be consumed."));
        Assert.Equal(2, Count("Coal"));
    }

    [Fact]
    public void A_cancelled_quantity_removes_nothing_and_removing_past_zero_drops_the_item()
    {
        Save("InventorySave.txt", "Burger:3", "Cola:1");
        Start();
        Do("key I");
        Click("Burger");
        Click("DELETE");
        // DELETE with no quantity typed removes nothing. Removing 5 from 3 then drops the Burger
        // entirely.
        Assert.Equal(3, Count("Burger"));

        Do("type 5");
        Click("DELETE");
        Assert.False(InventoryScript.Inventory.ContainsKey("Burger"));
        Assert.Equal(new[] { "Cola:1" }, Saved("InventorySave.txt"));
    }

    [Fact]
    public void The_wheel_and_the_scrollbar_scroll_past_eight_items()
    {
        Save("InventorySave.txt", "A0:1", "A1:1", "A2:1", "A3:1", "A4:1", "A5:1", "A6:1", "A7:1", "A8:1", "A9:1");
        Start();
        Do("key I", "wheel down");
        Assert.Equal("A1 (x1)", Driver.Texts[1].Text);

        Do("wheel up", "down 0.68 0.44", "cursor 0.68 0.7", "up");
        Assert.Equal("A2 (x1)", Driver.Texts[1].Text);
        Assert.False(Shows("A1"));
    }

    [Fact]
    public void Bad_save_lines_are_skipped()
    {
        // Box:of:3 has a third field and Tacos:x has no number, so only Water loads.
        Save("InventorySave.txt", "Water:2", "Box:of:3", "Tacos:x");
        Start();

        Assert.Equal(2, Count("Water"));
        Assert.Single(InventoryScript.Inventory);
    }
}
