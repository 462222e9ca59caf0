/*
 * Covers the fast food stand and the needs it feeds. Buying takes a typed quantity at 200 each.
 * Hunger and thirst drop over time, show as percentages and are kept in NeedsFile.
 */
using System.IO;
using Xunit;

public class RestaurantTests : Session
{
    private const string Stand = "at 97.703 283.916 109.976";

    [Fact]
    public void E_at_the_stand_opens_the_menu_where_a_click_and_a_quantity_buy_at_200_each()
    {
        Do("money 1000", Stand, "key E", "type 3");
        Click("Cola");

        // 3 Colas at 200 each, taken from 1000, leave 400.
        Assert.Equal(400, Money);
        Assert.Equal(3, Count("Cola"));

        Do("rclick", "frame");
        Assert.False(Shows("Fast food"));
    }

    [Fact]
    public void Too_little_money_or_a_cancelled_empty_or_zero_quantity_buys_nothing()
    {
        Do("money 100", Stand, "key E", "type 1");
        Click("Burger");
        Assert.True(Said("You don't have enough money."));

        // A click with no typed answer, a typed 0 and an empty entry each buy nothing.
        Do("money 1000");
        Click("Burger");
        Do("type 0");
        Click("Burger");
        Do("type ");
        Click("Burger");

        Assert.Equal(1000, Money);
        Assert.Empty(InventoryScript.Inventory);
    }

    [Fact]
    public void The_orange_soda_sold_at_the_stand_can_be_drunk()
    {
        Do("money 1000", Stand, "key E", "type 1");
        Click("Orange Soda");
        Do("rclick", "key I");
        Click("Orange Soda");
        Click("USE");

        Assert.True(Said("You drank a Orange Soda."));
        Assert.Equal(0, Count("Orange Soda"));
    }

    [Fact]
    public void Hunger_and_thirst_fall_by_one_a_minute_show_as_bars_and_are_saved_and_loaded()
    {
        Do("wait 60000");
        // After 60000 ms, both figures drop from 100 to 99.
        Assert.Equal("99:99", File.ReadAllText(NeedsFile));
        Assert.True(Shows("99%"));

        File.WriteAllText(NeedsFile, "40:30");
        Start();
        Do("frame");
        Assert.True(Shows("40%"));
        Assert.True(Shows("30%"));
    }

    [Fact]
    public void A_bad_needs_file_keeps_what_cannot_be_read_at_100()
    {
        // The readable 50 goes to Faim, and the unreadable x leaves Soif at 100. A file with only
        // one field leaves Faim at 100 as well.
        File.WriteAllText(NeedsFile, "50:x");
        Start();
        Assert.Equal(50f, RestaurantScript.Faim);
        Assert.Equal(100f, RestaurantScript.Soif);

        File.WriteAllText(NeedsFile, "20");
        Start();
        Assert.Equal(100f, RestaurantScript.Faim);
    }
}
