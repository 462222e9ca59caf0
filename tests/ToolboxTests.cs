/*
 * Covers buying tool boxes at the store for the typed quantity and using one from the inventory
 * menu. Using one takes at least five seconds of game time, repairs the nearby car and consumes
 * the box. With no vehicle near, the box stays.
 */
using Xunit;

public class ToolboxTests : Session
{
    private const string Store = "at -205.532 -1309.165 31.293";

    [Fact]
    public void E_at_the_store_buys_the_typed_number_of_tool_boxes_at_500()
    {
        // 1200 minus 2 boxes at 500 each leaves 200.
        Do("money 1200", Store, "type 2", "key E");

        Assert.Equal(200, Money);
        Assert.Equal(2, Count("Tool box"));
    }

    [Fact]
    public void Too_little_money_or_a_cancelled_quantity_buys_nothing()
    {
        Do("money 400", Store, "type 1", "key E");
        Assert.True(Said("You don't have enough money."));

        // With no quantity typed this time, E buys nothing and the 5000 stays.
        Do("money 5000", "key E");
        Assert.Equal(5000, Money);

        // This typed quantity must also leave the money and the inventory untouched.
        Do("type 4294968", "key E");
        Assert.Equal(5000, Money);
        Assert.Equal(0, Count("Tool box"));
    }

    [Fact]
    public void A_tool_box_repairs_the_vehicle_near_after_five_seconds()
    {
        Save("InventorySave.txt", "Tool box:1");
        Start();
        Vehicle car = Car();
        Do("damage", "key I");
        Click("Tool box");
        // Game time is read between the two clicks, so the gap measures only the repair's wait.
        int before = GTA.Game.GameTime;
        Click("USE");

        Assert.True(GTA.Game.GameTime - before >= 5000);
        Assert.Equal(1000f, car.Condition);
        Assert.Equal(0, Count("Tool box"));
        Do("frame");
        Assert.False(Shows("Inventory"));
    }

    [Fact]
    public void The_tool_box_comes_back_when_no_vehicle_is_near()
    {
        Save("InventorySave.txt", "Tool box:1");
        Start();
        Do("key I");
        Click("Tool box");
        Click("USE");

        Assert.True(Said("No vehicle nearby."));
        Assert.Equal(1, Count("Tool box"));
    }
}
