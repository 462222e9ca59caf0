/*
 * Covers fishing and the fishmonger. E at the spot catches a fish after 6000 ms, and the
 * fishmonger menu sells a held fish for money and XP, which are kept in FishingSave.txt. Which
 * fish is caught depends on the level.
 */
using Xunit;

public class FishingTests : Session
{
    private const string Spot = "at -1858.937 -1242.252 8.616";
    private const string Fishmonger = "at -1816.286 -1192.885 14.305";

    [Fact]
    public void E_at_the_spot_catches_a_fish_in_6_seconds_and_the_fishmonger_buys_it()
    {
        Do(Spot, "key E", "wait 6000");
        Assert.Equal(1, Count("Goldfish"));

        Do(Fishmonger);
        Assert.Equal("Push ~b~E~w~ to sell your fish.", Driver.Subtitle);
        Do("key E");
        Click("Goldfish");
        // A Goldfish sells for 30 and gives 50 XP.
        Assert.Equal(30, Money);
        Assert.Equal(0, Count("Goldfish"));
        Assert.Equal(new[] { "1:50" }, Saved("FishingSave.txt"));
    }

    [Fact]
    public void Below_level_5_every_catch_is_a_goldfish()
    {
        Save("FishingSave.txt", "4:0");
        Start();
        for (int i = 0; i < 5; i++) Do(Spot, "key E", "wait 6000");

        Assert.Equal(5, Count("Goldfish"));
    }

    [Fact]
    public void A_fish_not_held_is_not_sold_and_a_sale_can_raise_the_level()
    {
        Save("InventorySave.txt", "Carp:1");
        Save("FishingSave.txt", "4:2450");
        Start();
        Do(Fishmonger, "key E");
        Click("Tuna");
        Assert.True(Said("You don't have this fish."));

        // Starting from 4:2450, the Carp sale is expected to reach level 5 with 50 XP, which
        // unlocks the Carp.
        Click("Carp");
        Assert.Equal(80, Money);
        Assert.Equal(new[] { "5:50" }, Saved("FishingSave.txt"));
        Assert.True(Said("You can now catch a ~y~Carp~w~ !"));
    }
}
