/*
 * Covers buying a house. A tier picked at the agency lets the player place the door, and E there
 * buys the house and saves x|y|z|tier to ImmobilierSave.txt. After that, E at the door moves the
 * player between the door and the tier's interior.
 */
using System.Linq;
using GTA.Math;
using Xunit;

public class ImmobilierTests : Session
{
    private const string Agency = "at -261.527 -972.414 31.220";
    private const string Door = "at -250 -960 31";

    [Fact]
    public void A_tier_places_a_door_E_buys_the_house_and_E_at_the_door_enters_and_leaves()
    {
        Do("money 100000", Agency, "key E");
        Click("Low end");
        Do(Door, "key E");
        // 100000 less the expected 20000 left puts the low end tier at 80000.
        Assert.Equal(20000, Money);
        Assert.Equal(new[] { "-250|-960|31|0" }, Saved("ImmobilierSave.txt"));
        Assert.Contains(Driver.Blips, b => b.Name == "My property");

        Do("key E");
        Assert.Equal(0f, Vector3.Distance(Player.Position, new Vector3(266.14f, -1007.61f, -101.0f)), 2);
        Do("key E");
        Assert.Equal(0f, Vector3.Distance(Player.Position, new Vector3(-250f, -960f, 31f)), 2);
    }

    [Fact]
    public void X_cancels_the_purchase_and_too_little_money_keeps_the_door_placement()
    {
        Do("money 100000", Agency, "key E");
        Click("Mid-range");
        Do(Door, "key E");
        Assert.True(Said("You don't have enough money."));

        Do("key X");
        Assert.True(Said("Purchase canceled."));
        // After the cancel, E at the door buys nothing, even with 200000.
        Do("money 200000", "key E");
        Assert.Equal(200000, Money);
    }

    [Fact]
    public void Saved_houses_are_loaded_and_a_bad_line_is_skipped()
    {
        // Only the first line loads: three is not a number and 5|5|5 lacks the tier field. The
        // first line's tier 3 sets the interior checked below.
        Save("ImmobilierSave.txt", "-250|-960|31|3", "1|2|three|0", "5|5|5");
        Start();

        Assert.Single(Driver.Blips, b => b.Name == "My property");
        Do(Door, "key E");
        Assert.Equal(0f, Vector3.Distance(Player.Position, new Vector3(373.6f, 423.5f, 145.9f)), 2);
    }
}
