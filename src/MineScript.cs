/*
 * Runs a small mining loop as a per-frame script: the player mines ore at one spot, turns five ore
 * into one ingot at a second, and sells coal or ingots for cash and XP at a third. OnTick is the
 * hub. While a harvest runs, it only draws the progress bar and blocks input. Otherwise it draws
 * markers and opens a menu on E within 1.5 m, and while a menu is open it draws that menu and
 * routes mouse clicks to the craft or sell handler. Level and XP are static and written to a text
 * file after each XP gain, and items move through InventoryScript.
 */
using System;
using System.Drawing;
using System.IO;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

public class MineScript : Script
{
    /// <summary>
    /// CurrentLevel runs from 1 to 100 and gates both the drop table and crafting; CurrentXP is the
    /// XP earned inside the current level, since AddXP subtracts each threshold it passes.
    /// </summary>
    public static int CurrentLevel = 1;
    public static int CurrentXP = 0;
    /// <summary>
    /// Relative path, so the file lands under scripts in the process working directory; its content
    /// is "level:xp".
    /// </summary>
    private static string SavePath = "scripts\\MiningSave.txt";

    /// <summary>
    /// Each point gets a blip, a marker drawn within 20 m and an E prompt within 1.5 m.
    /// </summary>
    private Vector3 harvestLocation = new Vector3(2986.168f, 2816.003f, 45.614f);
    private Vector3 craftLocation = new Vector3(1054.819f, -1952.836f, 32.095f);
    private Vector3 sellLocation = new Vector3(783.162f, -2254.037f, 29.464f);

    private bool isHarvesting = false;
    /// <summary>
    /// Game-time milliseconds; progress is elapsed time divided by harvestDuration.
    /// </summary>
    private int harvestStartTime = 0;
    private int harvestDuration = 5000;
    /// <summary>
    /// Set only when the pickaxe model loaded in time; StopHarvestingAndDrop deletes it and sets it
    /// back to null.
    /// </summary>
    private Prop pickaxeProp = null;
    // One generator for the quantity and the ore, so the two rolls are not drawn from the same seed.
    private System.Random random = new System.Random();

    /// <summary>
    /// At most one of these is true, because E only opens a menu while both are false.
    /// </summary>
    private bool isCraftMenuOpen = false;
    private bool isSellMenuOpen = false;
    /// <summary>
    /// Name of the row under the cursor, rebuilt each frame by HandleMenuMouseInput; drawing
    /// highlights the row whose text equals it.
    /// </summary>
    private string hoveredCraftItem = null;
    private string hoveredSellItem = null;

    /// <summary>
    /// Row order matters: DrawCraftUI ties level tags to positions 1 to 3, and DrawSellUI pairs
    /// sellItems by index with its price array.
    /// </summary>
    private string[] craftItems = new[] { "Copper ingot", "Iron ingot", "Silver ingot", "Gold ingot" };
    private string[] sellItems = new[] { "Coal", "Copper ingot", "Iron ingot", "Silver ingot", "Gold ingot" };

    private Color mintGreen = Color.FromArgb(255, 152, 255, 152);
    private Color yellowTheme = Color.FromArgb(255, 241, 196, 15);
    private Color blackBg = Color.FromArgb(220, 0, 0, 0);

    public MineScript()
    {
        Tick += OnTick;
        // Blips are created once here and last for the life of the script; LoadMiningData replaces
        // the defaults of level 1 and 0 XP if the save file parses.
        SetupBlips();
        LoadMiningData();
    }

    private void SetupBlips()
    {
        Blip harvestBlip = World.CreateBlip(harvestLocation);
        harvestBlip.Sprite = (BlipSprite)365; 
        harvestBlip.Color = (BlipColor)66;   
        harvestBlip.Name = "Mineral harvesting";
        // IsShortRange makes the blip show on the minimap only when the player is near.
        harvestBlip.IsShortRange = true;

        Blip craftBlip = World.CreateBlip(craftLocation);
        craftBlip.Sprite = (BlipSprite)618;
        craftBlip.Color = (BlipColor)51;
        craftBlip.Name = "Foundry (Craft)";
        craftBlip.IsShortRange = true;

        Blip sellBlip = World.CreateBlip(sellLocation);
        sellBlip.Sprite = (BlipSprite)500;
        sellBlip.Color = BlipColor.Green;
        sellBlip.Name = "Ore buyer";
        sellBlip.IsShortRange = true;
    }

    private void OnTick(object sender, EventArgs e)
    {
        Ped player = Game.Player.Character;

        // While harvesting, all controls are disabled and the method returns early, so no marker,
        // prompt or menu is handled until the bar fills.
        if (isHarvesting)
        {
            GTA.Input.Controls.DisableAllControlActionsThisFrame(0);
            int elapsed = Game.GameTime - harvestStartTime;
            // With 2500 ms elapsed of 5000, progress is 0.5; Math.Min caps it at 1 when a frame
            // lands past the end.
            float progress = Math.Min(1.0f, (float)elapsed / harvestDuration);

            DrawRect(0.5f, 0.85f, 0.2f, 0.02f, Color.FromArgb(100, 0, 0, 0));
            // The fill's centre moves right by half its width, keeping its left edge at 0.4 to
            // match the background; at 0.5 progress it spans 0.4 to 0.5.
            DrawRect(0.4f + (0.1f * progress), 0.85f, 0.2f * progress, 0.02f, yellowTheme);
            DrawText($"Mining in progress... {(int)(progress * 100)}%", 0.5f, 0.81f, 0.35f, Color.White, true);

            // Completion is checked after drawing, so the full bar shows for that frame before the
            // drop is rolled.
            if (progress >= 1.0f)
            {
                StopHarvestingAndDrop();
            }
            return;
        }

        // Prompts and E checks run only with both menus closed.
        if (!isCraftMenuOpen && !isSellMenuOpen)
        {
            if (player.Position.DistanceTo(harvestLocation) < 20f)
            {
                // The marker is drawn 1 m below the stored point.
                World.DrawMarker(MarkerType.VerticalCylinder, harvestLocation - new Vector3(0, 0, 1), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1.0f), Color.FromArgb(120, 241, 196, 15));
                if (player.Position.DistanceTo(harvestLocation) < 1.5f)
                {
                    Screen.ShowSubtitle("Push ~y~E~w~ to mine.", 2500);
                    // The disabled-control variant of the check reports the press whether or not
                    // the control is disabled.
                    if (GTA.Input.Controls.IsDisabledControlJustPressed(0, GTA.Input.ControlAction.Context))
                    {
                        StartHarvestingRoutine();
                    }
                }
            }

            if (player.Position.DistanceTo(craftLocation) < 20f)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, craftLocation - new Vector3(0, 0, 1), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1.0f), Color.FromArgb(120, 230, 126, 34));
                if (player.Position.DistanceTo(craftLocation) < 1.5f)
                {
                    Screen.ShowSubtitle("Push ~y~E~w~ to open the foundry.", 2500);
                    if (GTA.Input.Controls.IsDisabledControlJustPressed(0, GTA.Input.ControlAction.Context))
                    {
                        // Setting the flag here lets the block below draw the menu in this same
                        // frame.
                        isCraftMenuOpen = true;
                    }
                }
            }

            if (player.Position.DistanceTo(sellLocation) < 20f)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, sellLocation - new Vector3(0, 0, 1), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1.0f), Color.FromArgb(120, 46, 204, 113));
                if (player.Position.DistanceTo(sellLocation) < 1.5f)
                {
                    Screen.ShowSubtitle("Push ~y~E~w~ to sell ores.", 2500);
                    if (GTA.Input.Controls.IsDisabledControlJustPressed(0, GTA.Input.ControlAction.Context))
                    {
                        isSellMenuOpen = true;
                    }
                }
            }
        }

        // While a menu is open, game controls are disabled and the cursor is shown; drawing comes
        // before mouse handling, so the highlight lags the cursor by one frame.
        if (isCraftMenuOpen || isSellMenuOpen)
        {
            GTA.Input.Controls.DisableAllControlActionsThisFrame(0);
            Function.Call(Hash.SET_MOUSE_CURSOR_ACTIVE_THIS_FRAME);

            if (isCraftMenuOpen) DrawCraftUI();
            if (isSellMenuOpen) DrawSellUI();

            HandleMenuMouseInput();
        }
    }

    private void StartHarvestingRoutine()
    {
        Ped player = Game.Player.Character;
        isHarvesting = true;
        // The start time is taken before the animation dictionary loads, so load time counts
        // against the 5000 ms.
        harvestStartTime = Game.GameTime;

        Function.Call(Hash.REQUEST_ANIM_DICT, "amb@world_human_hammering@male@base");
        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "amb@world_human_hammering@male@base")) Script.Yield();
        player.Task.PlayAnimation("amb@world_human_hammering@male@base", "base", 8.0f, -8.0f, -1, AnimationFlags.Looping, 0.0f);

        Model pickaxeModel = new Model("prop_tool_pickaxe");
        // Request waits up to 1000 ms; if the model is still not loaded, mining goes on without a
        // pickaxe in hand.
        pickaxeModel.Request(1000);
        if (pickaxeModel.IsLoaded)
        {
            pickaxeProp = World.CreateProp(pickaxeModel, player.Position, false, false);
            // The prop is attached to the right-hand bone with a fixed offset and rotation, so it
            // follows the hand during the animation.
            int handBoneIndex = player.Bones[Bone.SkelRightHand].Index;

            Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, pickaxeProp.Handle, player.Handle, handBoneIndex, 0.08f, 0.30f, -0.05f, 0.0f, 90.0f, 0.0f, true, true, false, true, 1, true);
        }
    }

    private void StopHarvestingAndDrop()
    {
        Ped player = Game.Player.Character;
        // The flag is cleared first so the next tick returns to the normal marker and menu path.
        isHarvesting = false;
        player.Task.ClearAll();

        if (pickaxeProp != null && pickaxeProp.Exists())
        {
            pickaxeProp.Delete();
            pickaxeProp = null;
        }

        // Next(2, 6) excludes its upper bound, giving 2 to 5 units of a single ore type per
        // harvest.
        int quantity = random.Next(2, 6);
        string drop = CalculateHarvestDrop();

        InventoryScript.AddItem(drop, quantity);

        Notification.PostTicker($"~g~Mining finished :~w~ You mined x{quantity} {drop}.", false, false);
    }

    private string CalculateHarvestDrop()
    {
        // roll is 1 to 100, so each threshold is a cumulative percentage; at level 100 the odds
        // are coal 35%, copper 25%, iron 20%, silver 15% and gold 5%.
        int roll = random.Next(1, 101);

        if (CurrentLevel >= 100)
        {
            if (roll <= 35) return "Coal";
            if (roll <= 60) return "Copper ore";
            if (roll <= 80) return "Iron ore";
            if (roll <= 95) return "Silver ore";
            return "Gold ore";
        }
        else if (CurrentLevel >= 60)
        {
            // At level 60, a roll of 75 is past 70 but within 90, so the drop is Iron ore.
            if (roll <= 40) return "Coal";
            if (roll <= 70) return "Copper ore";
            if (roll <= 90) return "Iron ore";
            return "Silver ore";
        }
        else if (CurrentLevel >= 30)
        {
            if (roll <= 50) return "Coal";
            if (roll <= 85) return "Copper ore";
            return "Iron ore";
        }
        else if (CurrentLevel >= 5)
        {
            if (roll <= 60) return "Coal";
            return "Copper ore";
        }
        // Below level 5 every harvest yields Coal.
        return "Coal";
    }

    private void DrawCraftUI()
    {
        // DRAW_RECT takes a centre point, so this panel spans 0.35 to 0.65 horizontally; the thin
        // rectangle at 0.28 is its header stripe.
        DrawRect(0.5f, 0.5f, 0.3f, 0.45f, blackBg);
        DrawRect(0.5f, 0.28f, 0.3f, 0.008f, yellowTheme);

        DrawText("Foundry", 0.5f, 0.3f, 0.5f, yellowTheme, true);

        for (int i = 0; i < craftItems.Length; i++)
        {
            // These row positions must stay equal to the ones HandleMenuMouseInput uses for hit
            // testing.
            float yPos = 0.40f + (i * 0.06f);
            Color textColor = (hoveredCraftItem == craftItems[i]) ? yellowTheme : Color.White;
            string suffix = "";

            // Tags are picked by index, so they match the right ingot only while craftItems keeps
            // its order.
            if (i == 1 && CurrentLevel < 30) suffix = " ~r~(Lvl.30)";
            if (i == 2 && CurrentLevel < 60) suffix = " ~r~(Lvl.60)";
            if (i == 3 && CurrentLevel < 100) suffix = " ~r~(Lvl.100)";

            DrawText($"{craftItems[i]}{suffix}", 0.5f, yPos, 0.4f, textColor, true);
        }

        DrawText("Right click to EXIT", 0.5f, 0.68f, 0.30f, Color.Gray, true);
    }

    private void DrawSellUI()
    {
        DrawRect(0.5f, 0.5f, 0.35f, 0.55f, blackBg);
        DrawRect(0.5f, 0.23f, 0.35f, 0.008f, mintGreen);

        DrawText("Ore buyer", 0.5f, 0.25f, 0.5f, mintGreen, true);

        // Same threshold formula as AddXP: level 1 needs 1000 XP, level 2 needs 1500, and each
        // later level needs 500 more.
        int currentThreshold = 1000 + ((CurrentLevel - 1) * 500);
        DrawText($"Mining level : {CurrentLevel} / 100", 0.5f, 0.31f, 0.38f, yellowTheme, true);

        float barWidth = 0.25f;
        float progress = (float)CurrentXP / currentThreshold;
        DrawRect(0.5f, 0.36f, barWidth, 0.015f, Color.FromArgb(100, 50, 50, 50));
        // As with the harvest bar, the fill's centre shifts by half its width, anchoring its left
        // edge at 0.375.
        DrawRect(0.5f - (barWidth / 2) + ((barWidth * progress) / 2), 0.36f, barWidth * progress, 0.015f, mintGreen);

        DrawText($"{CurrentXP} / {currentThreshold} XP", 0.5f, 0.385f, 0.28f, Color.LightGray, true);

        // Prices pair with sellItems by index and repeat the amounts paid in SellItemLogic, so the
        // two must change together.
        int[] sellPrices = { 30, 80, 100, 200, 350 };
        for (int i = 0; i < sellItems.Length; i++)
        {
            float yPos = 0.44f + (i * 0.05f);
            Color textColor = (hoveredSellItem == sellItems[i]) ? mintGreen : Color.White;
            DrawText($"{sellItems[i]} - ~g~{sellPrices[i]}$", 0.5f, yPos, 0.38f, textColor, true);
        }

        DrawText("Right click to EXIT", 0.5f, 0.74f, 0.30f, Color.Gray, true);
    }

    private void HandleMenuMouseInput()
    {
        // Read through the disabled-control natives because OnTick disables every control while a
        // menu is open; the values are compared as 0 to 1 screen coordinates, like the draw calls.
        float mouseX = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 239);
        float mouseY = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 240);
        bool isLeftClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 24) || Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 237);
        bool isRightClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 25);

        // Right click closes whichever menu is open and skips hit testing for that frame.
        if (isRightClick)
        {
            isCraftMenuOpen = false;
            isSellMenuOpen = false;
            return;
        }

        if (isCraftMenuOpen)
        {
            // Cleared each frame so moving off the rows removes the highlight.
            hoveredCraftItem = null;
            for (int i = 0; i < craftItems.Length; i++)
            {
                float yPos = 0.40f + (i * 0.06f);
                // Each hit band spans from 0.02 above to 0.03 below a row's y; craft rows are 0.06
                // apart, so gaps lie between bands.
                if (mouseX >= 0.36f && mouseX <= 0.64f && mouseY >= (yPos - 0.02f) && mouseY <= (yPos + 0.03f))
                {
                    hoveredCraftItem = craftItems[i];
                }
            }
            // Crafting happens only on a fresh click over a row, and one click crafts one ingot.
            if (isLeftClick && hoveredCraftItem != null) CraftItemLogic(hoveredCraftItem);
        }

        if (isSellMenuOpen)
        {
            hoveredSellItem = null;
            for (int i = 0; i < sellItems.Length; i++)
            {
                float yPos = 0.44f + (i * 0.05f);
                // Sell rows are 0.05 apart, so the bands touch; at a shared edge the later row
                // wins because the loop does not stop at the first match.
                if (mouseX >= 0.35f && mouseX <= 0.65f && mouseY >= (yPos - 0.02f) && mouseY <= (yPos + 0.03f))
                {
                    hoveredSellItem = sellItems[i];
                }
            }
            if (isLeftClick && hoveredSellItem != null) SellItemLogic(hoveredSellItem);
        }
    }

    private void CraftItemLogic(string itemName)
    {
        // Names outside the four ingots keep the empty ore name and the level 1 default.
        string reqOre = "";
        int reqLevel = 1;

        if (itemName == "Copper ingot") { reqOre = "Copper ore"; reqLevel = 5; }
        else if (itemName == "Iron ingot") { reqOre = "Iron ore"; reqLevel = 30; }
        else if (itemName == "Silver ingot") { reqOre = "Silver ore"; reqLevel = 60; }
        else if (itemName == "Gold ingot") { reqOre = "Gold ore"; reqLevel = 100; }

        // The level check comes before the ore check, so a player below the level sees the level
        // error even with ore in stock.
        if (CurrentLevel < reqLevel)
        {
            Notification.PostTicker($"~r~Error :~w~ You must be level {reqLevel} to craft this.", false, false);
            return;
        }

        // Each craft turns 5 ore into 1 ingot; with 7 Copper ore, one click leaves 2.
        if (InventoryScript.Inventory.ContainsKey(reqOre) && InventoryScript.Inventory[reqOre] >= 5)
        {
            InventoryScript.RemoveItem(reqOre, 5);
            InventoryScript.AddItem(itemName, 1);
            Notification.PostTicker("~g~Succes :~w~ You crafted 1x " + itemName + ".", false, false);
        }
        else
        {
            Notification.PostTicker("~r~Error :~w~ You need 5x " + reqOre + ".", false, false);
        }
    }

    private void SellItemLogic(string itemName)
    {
        // A missing entry and a zero count are treated alike.
        if (!InventoryScript.Inventory.ContainsKey(itemName) || InventoryScript.Inventory[itemName] <= 0)
        {
            Notification.PostTicker("~r~Error :~w~ You don't have this item.", false, false);
            return;
        }

        int money = 0;
        // Names not listed here pay 0.
        if (itemName == "Coal") money = 30;
        else if (itemName == "Copper ingot") money = 80;
        else if (itemName == "Iron ingot") money = 100;
        else if (itemName == "Silver ingot") money = 200;
        else if (itemName == "Gold ingot") money = 350;

        // Exactly one unit is sold per click.
        InventoryScript.RemoveItem(itemName, 1);
        Game.Player.Money += money;

        // XP by item is Coal 50, Copper ingot 100, Iron ingot 250 and Silver ingot 400; Gold ingot
        // calls no AddXP, and its ticker shows no XP.
        if (itemName == "Coal") AddXP(50);
        if (itemName == "Copper ingot") AddXP(100);
        if (itemName == "Iron ingot") AddXP(250);
        if (itemName == "Silver ingot") AddXP(400);

        if (itemName == "Coal") Notification.PostTicker($"~g~Sold :~w~ 1x {itemName} for {money}$ (~g~+50 XP~w~).", false, false);
        if (itemName == "Copper ingot") Notification.PostTicker($"~g~Sold :~w~ 1x {itemName} for {money}$ (~g~+100 XP~w~).", false, false);
        if (itemName == "Iron ingot") Notification.PostTicker($"~g~Sold :~w~ 1x {itemName} for {money}$ (~g~+250 XP~w~).", false, false);
        if (itemName == "Silver ingot") Notification.PostTicker($"~g~Sold :~w~ 1x {itemName} for {money}$ (~g~+400 XP~w~).", false, false);
        if (itemName == "Gold ingot") Notification.PostTicker($"~g~Sold :~w~ 1x {itemName} for {money}$", false, false);
    }

    private void AddXP(int amount)
    {
        // At the cap, XP is neither added nor saved.
        if (CurrentLevel >= 100) return;

        CurrentXP += amount;
        int threshold = 1000 + ((CurrentLevel - 1) * 500);

        // The loop allows several level-ups from one gain and carries the surplus: level 1 with
        // 900 XP plus 250 gives 1150, which becomes level 2 with 150 XP and a 1500 threshold.
        while (CurrentXP >= threshold && CurrentLevel < 100)
        {
            CurrentXP -= threshold;
            CurrentLevel++;
            threshold = 1000 + ((CurrentLevel - 1) * 500);

            // Levels 5, 30, 60 and 100 are the gates used by the drop table and crafting, so they
            // get their own messages.
            if (CurrentLevel == 5) Notification.PostTicker($"~g~Level reached !~w~\nYou unlock ~y~Cooper~w~ and its ingot !", true, false);
            else if (CurrentLevel == 30) Notification.PostTicker($"~g~Level reached !~w~\nYou unlock ~y~Iron~w~ and its ingot !", true, false);
            else if (CurrentLevel == 60) Notification.PostTicker($"~g~Level reached !~w~\nYou unlock ~y~Silver~w~ and its ingot !", true, false);
            else if (CurrentLevel == 100) Notification.PostTicker($"~g~Maximum level !~w~\nYou unlock ~y~Gold~w~ and its ingot !", true, false);
            else Notification.PostTicker($"~g~Level up !~w~ You are now a ~y~{CurrentLevel}~w~ miner.", false, false);
        }
        // Saved after every gain below the cap, even when no level is reached.
        SaveMiningData();
    }

    private static void SaveMiningData()
    {
        // Writes "level:xp", such as "12:340", replacing the file; any write error is swallowed,
        // so a failed save does not break the tick.
        try { File.WriteAllText(SavePath, $"{CurrentLevel}:{CurrentXP}"); } catch (Exception) { }
    }

    private void LoadMiningData()
    {
        if (File.Exists(SavePath))
        {
            try
            {
                string data = File.ReadAllText(SavePath);
                string[] parts = data.Split(':');
                // Content that does not split into exactly two parts is ignored, and the current
                // values stay.
                if (parts.Length == 2)
                {
                    // The level is clamped to 1 to 100, so 150 loads as 100; XP is taken as
                    // stored, with no range check.
                    if (int.TryParse(parts[0], out int lvl)) CurrentLevel = Math.Min(100, Math.Max(1, lvl));
                    if (int.TryParse(parts[1], out int xp)) CurrentXP = xp;
                }
            }
            catch (Exception) { }
        }
    }

    private void DrawRect(float x, float y, float width, float height, Color color)
    {
        // x and y are the rectangle's centre in 0 to 1 screen units, and the colour is passed as
        // separate R, G, B and A bytes.
        Function.Call(Hash.DRAW_RECT, x, y, width, height, color.R, color.G, color.B, color.A);
    }

    private void DrawText(string text, float x, float y, float scale, Color color, bool centered)
    {
        // Text settings apply only to the next text command, so they are set again before every
        // string.
        Function.Call(Hash.SET_TEXT_FONT, 0);
        Function.Call(Hash.SET_TEXT_SCALE, scale, scale);
        Function.Call(Hash.SET_TEXT_COLOUR, color.R, color.G, color.B, color.A);
        Function.Call(Hash.SET_TEXT_CENTRE, centered);

        // The "STRING" format with a player-name substring shows the text as given, with ~ colour
        // codes such as ~y~ still applied.
        Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);

        Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y);
    }
}
