/*
 * Runs a fishing minigame from a per-frame tick. Near one world point the context control starts a
 * timed fishing animation, which ends by adding a randomly chosen fish to InventoryScript. Near a
 * second point the same control opens a mouse-driven sell menu, where selling a fish removes it,
 * pays money and grants XP. XP drives a static level from 1 to 100 that widens the catch table and
 * is written to a text file after each sale below the cap. The flags isFishing and isSellMenuOpen
 * choose which branch OnTick runs, and while either is set, player controls are disabled every
 * frame.
 */
using System;
using System.Windows.Forms;
using GTA;
using GTA.Input;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using Screen = GTA.UI.Screen;
using System.Drawing;

public class FishingScript : Script
{
    /// <summary>
    /// OnTick draws a marker within 20 units of each point and accepts the context control only
    /// within 1.5 units.
    /// </summary>
    private Vector3 fishingLocation = new Vector3(-1858.937f, -1242.252f, 8.616f);
    private Vector3 sellLocation = new Vector3(-1816.286f, -1192.885f, 14.305f); 
    private bool isFishing = false;
    /// <summary>
    /// Game time in milliseconds when the cast began; the catch happens once fishDuration
    /// milliseconds have passed, so 6000 gives a six-second bar.
    /// </summary>
    private int fishStartTime = 0;
    private int fishDuration = 6000; 
    /// <summary>
    /// Null whenever no rod is attached; StopFishingAndDrop deletes it and resets it.
    /// </summary>
    private Prop fishingRodProp = null;
    
    private bool isSellMenuOpen = false;
    /// <summary>
    /// Recomputed every frame in HandleMenuMouseInput; DrawSellUI highlights the matching row.
    /// </summary>
    private string hoveredSellItem = null;
    /// <summary>
    /// Index order matters: entry i pairs with sellPrices[i] in DrawSellUI and with row y = 0.44 +
    /// i * 0.05 in both drawing and hit testing.
    /// </summary>
    private string[] sellItems = { "Goldfish", "Carp", "Crab", "Tuna", "Moon Fish" };
    
    private Color blueTheme = Color.FromArgb(255, 52, 152, 219);
    private Color blackBg = Color.FromArgb(220, 0, 0, 0);
    
    /// <summary>
    /// Static so the static SaveFishingData can write them; LoadFishingData clamps the level to
    /// 1..100.
    /// </summary>
    public static int CurrentLevel = 1;
    public static int CurrentXP = 0;
    private static string SavePath = @"scripts\FishingSave.txt";

    public FishingScript()
    {
        Tick += OnTick;
        SetupBlips();
        LoadFishingData(); 
    }

    private void SetupBlips()
    {
        Blip fishBlip = World.CreateBlip(fishingLocation);
        fishBlip.Sprite = BlipSprite.Fishing;
        fishBlip.Color = BlipColor.Blue;
        fishBlip.Name = "Fishing area";
        fishBlip.IsShortRange = true;

        Blip sellBlip = World.CreateBlip(sellLocation);
        sellBlip.Sprite = (BlipSprite)500;
        sellBlip.Color = BlipColor.Blue;
        sellBlip.Name = "Fishmonger";
        sellBlip.IsShortRange = true;
    }

    private void OnTick(object sender, EventArgs e)
    {
        Ped player = Game.Player.Character;

        // Returning early while fishing skips the markers and the menu. For example, after 3000 ms
        // the progress is 0.5 and the label reads 50%.
        if (isFishing)
        {
            Controls.DisableAllControlActionsThisFrame(ControlType.Player);

            int elapsed = Game.GameTime - fishStartTime;
            float progress = Math.Min(1.0f, (float)elapsed / fishDuration);

            DrawRect(0.5f, 0.85f, 0.2f, 0.020f, Color.FromArgb(100, 0, 0, 0));
            // The fill stays anchored to the background's left edge at 0.4. At progress 0.5 its
            // centre is 0.45 and its width is 0.1, so it spans 0.4 to 0.5.
            DrawRect(0.4f + (0.1f * progress), 0.85f, 0.2f * progress, 0.020f, blueTheme);
            DrawText($"Fishing... {(int)(progress * 100)}%", 0.5f, 0.81f, 0.35f, Color.White, true);

            // StopFishingAndDrop clears isFishing, so each cast ends only once.
            if (progress >= 1.0f)
            {
                StopFishingAndDrop();
            }
            return; 
        }

        if (!isSellMenuOpen)
        {
            if (player.Position.DistanceTo(fishingLocation) < 20.0f)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, fishingLocation - new Vector3(0, 0, 1f), Vector3.Zero, Vector3.Zero, new Vector3(2f, 2f, 1f), Color.FromArgb(120, 52, 152, 219));

                if (player.Position.DistanceTo(fishingLocation) < 1.5f)
                {
                    Screen.ShowSubtitle("Push ~b~E~w~ to cast your line.", 2500);

                    if (Controls.IsDisabledControlJustPressed(ControlType.Player, ControlAction.Context))
                    {
                        StartFishingRoutine();
                    }
                }
            }

            if (player.Position.DistanceTo(sellLocation) < 20.0f)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, sellLocation - new Vector3(0, 0, 1f), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1f), Color.FromArgb(120, 52, 152, 219));

                if (player.Position.DistanceTo(sellLocation) < 1.5f)
                {
                    Screen.ShowSubtitle("Push ~b~E~w~ to sell your fish.", 2500);
                    if (Controls.IsDisabledControlJustPressed(ControlType.Player, ControlAction.Context))
                    {
                        // The menu block below runs in this same frame, so the menu appears
                        // immediately.
                        isSellMenuOpen = true;
                    }
                }
            }
        }

        if (isSellMenuOpen)
        {
            Controls.DisableAllControlActionsThisFrame(ControlType.Player);
            // The cursor has to be requested every frame because the native call lasts only for
            // the current frame.
            Function.Call(Hash.SET_MOUSE_CURSOR_THIS_FRAME); 

            DrawSellUI();
            HandleMenuMouseInput();
        }
    }

    private void StartFishingRoutine()
    {
        Ped player = Game.Player.Character;
        isFishing = true;
        fishStartTime = Game.GameTime;

        // The loop yields frames until the dictionary loads, and the timer started above already
        // counts that wait.
        Function.Call(Hash.REQUEST_ANIM_DICT, "amb@world_human_stand_fishing@idle_a");
        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "amb@world_human_stand_fishing@idle_a")) Script.Yield();
        // A duration of -1 with Loop keeps the animation playing until ClearAll in
        // StopFishingAndDrop.
        player.Task.PlayAnimation("amb@world_human_stand_fishing@idle_a", "idle_c", 8.0f, -8.0f, -1, AnimationFlags.Loop, 0);

        Model rodModel = new Model("prop_fishing_rod_01");
        // Request waits up to 1000 ms. If the model still isn't loaded, fishing goes on without a
        // rod and fishingRodProp stays null.
        rodModel.Request(1000);
        if (rodModel.IsLoaded)
        {
            fishingRodProp = World.CreateProp(rodModel, player.Position, false, false);
            int rightHandBone = player.Bones[Bone.SkelRightHand].Index;
            Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, fishingRodProp.Handle, player.Handle, rightHandBone, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, true, true, false, true, 1, true);
        }
    }

    private void StopFishingAndDrop()
    {
        Ped player = Game.Player.Character;
        
        isFishing = false;
        // Clears the looping fishing animation.
        player.Task.ClearAll(); 
        
        if (fishingRodProp != null && fishingRodProp.Exists())
        {
            fishingRodProp.Delete();
            fishingRodProp = null;
        }

        // Each finished cast adds exactly one fish.
        string caughtFish = CalculateFishDrop();
        
        InventoryScript.AddItem(caughtFish, 1);
        Notification.PostTicker($"~w~You caught a {caughtFish}.", false, false);
    }

    private string CalculateFishDrop()
    {
        Random rng = new Random();
        // The roll runs from 1 to 100 inclusive, so each threshold reads as a cumulative
        // percentage. For example, at level 60 a roll of 85 fails the 80 test and passes the 95
        // test, giving Crab. Below level 5 the result is always Goldfish.
        int roll = rng.Next(1, 101); 
        
        if (CurrentLevel >= 100)
        {
            if (roll <= 50) return "Goldfish";
            if (roll <= 70) return "Carp";    
            if (roll <= 85) return "Crab";  
            if (roll <= 95) return "Tuna";  
            return "Moon Fish";             
        }
        else if (CurrentLevel >= 60) 
        {
            if (roll <= 60) return "Goldfish";
            if (roll <= 80) return "Carp";
            if (roll <= 95) return "Crab";
            return "Tuna";
        }
        else if (CurrentLevel >= 30) 
        {
            if (roll <= 70) return "Goldfish";
            if (roll <= 90) return "Carp";
            return "Crab";
        }
        else if (CurrentLevel >= 5)  
        {
            if (roll <= 80) return "Goldfish";
            return "Carp";
        }
        
        return "Goldfish";
    }

    private void DrawSellUI()
    {
        DrawRect(0.5f, 0.50f, 0.35f, 0.55f, blackBg);
        DrawRect(0.5f, 0.23f, 0.35f, 0.008f, blueTheme);

        DrawText("Fishmonger", 0.5f, 0.25f, 0.5f, blueTheme, true);

        // Sets the XP needed for the next level: 1000 plus 500 per level above 1, so level 3 needs
        // 2000. AddXP uses the same formula.
        int currentMaxXP = 1000 + ((CurrentLevel - 1) * 500); 
        DrawText($"Fisherman level : {CurrentLevel} / 100", 0.5f, 0.31f, 0.38f, Color.White, true);
        
        float barWidth = 0.25f;
        // From level 100 on, AddXP adds nothing, so the bar stays where it was.
        float xpProgress = (float)CurrentXP / currentMaxXP; 
        DrawRect(0.5f, 0.36f, barWidth, 0.015f, Color.FromArgb(100, 50, 50, 50)); 
        // The fill's left edge stays at 0.375. At xpProgress 0.5 its centre is 0.4375 and its
        // width is 0.125.
        DrawRect(0.5f - (barWidth / 2) + ((barWidth * xpProgress) / 2), 0.36f, barWidth * xpProgress, 0.015f, blueTheme);
        DrawText($"{CurrentXP} / {currentMaxXP} XP", 0.5f, 0.385f, 0.28f, Color.LightGray, true);

        // Must match the prices in SellItemLogic and the order of sellItems.
        int[] sellPrices = { 30, 80, 100, 200, 350 };
        for (int i = 0; i < sellItems.Length; i++)
        {
            float itemY = 0.44f + i * 0.05f;
            Color itemColor = (hoveredSellItem == sellItems[i]) ? blueTheme : Color.White;
            DrawText($"{sellItems[i]} - ~g~{sellPrices[i]}$", 0.5f, itemY, 0.38f, itemColor, true);
        }

        DrawText("Right click to EXIT", 0.5f, 0.74f, 0.3f, Color.Gray, true);
    }

    private void HandleMenuMouseInput()
    {
        // Cursor position as screen fractions, compared directly with the row positions used in
        // DrawSellUI.
        float mouseX = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 239);
        float mouseY = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 240);

        bool isLeftClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 24) || Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 237);
        bool isRightClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 25);

        // Right click closes the menu before any hover or sale is processed in that frame.
        if (isRightClick) { isSellMenuOpen = false; return; }

        if (!isSellMenuOpen) return;

        hoveredSellItem = null;
        for (int i = 0; i < sellItems.Length; i++)
        {
            float itemY = 0.44f + i * 0.05f;
            // Each hit box spans x 0.35 to 0.65 and y from 0.02 above to 0.03 below the row. Rows
            // are 0.05 apart, so boxes meet only at their edges, and the loop's later row wins on
            // a shared edge.
            if (mouseX >= 0.35f && mouseX <= 0.65f && mouseY >= itemY - 0.02f && mouseY <= itemY + 0.03f)
            {
                hoveredSellItem = sellItems[i];
            }
        }

        if (isLeftClick && hoveredSellItem != null) SellItemLogic(hoveredSellItem);
    }

    private void SellItemLogic(string itemName)
    {
        // A missing key and a zero count are both rejected before anything changes.
        if (!InventoryScript.Inventory.ContainsKey(itemName) || InventoryScript.Inventory[itemName] <= 0)
        {
            Notification.PostTicker("~r~Error :~w~ You don't have this fish.", false, false);
            return;
        }

        // A name not listed here would sell for 0 and give no XP, though hover only ever yields
        // names from sellItems.
        int price = 0; int xp = 0;
        if (itemName == "Goldfish") { price = 30; xp = 50; }
        else if (itemName == "Carp") { price = 80; xp = 100; }
        else if (itemName == "Crab") { price = 100; xp = 150; }
        else if (itemName == "Tuna") { price = 200; xp = 400; }
        else if (itemName == "Moon Fish") { price = 350; xp = 800; }

        InventoryScript.RemoveItem(itemName, 1);
        Game.Player.Money += price; 
        AddXP(xp); 

        Notification.PostTicker($"~g~Sold :~w~ 1x {itemName} for {price}$ (~b~+{xp} XP~w~).", false, false);
    }

    private void AddXP(int amount)
    {
        // At the level cap XP is ignored and nothing is saved.
        if (CurrentLevel >= 100) return; 

        CurrentXP += amount;
        int currentMaxXP = 1000 + ((CurrentLevel - 1) * 500); 

        // Surplus XP carries over and can pass several levels. For example, level 1 with 900 XP
        // plus 400 reaches 1300, which becomes level 2 with 300 XP toward 1500.
        while (CurrentXP >= currentMaxXP && CurrentLevel < 100)
        {
            CurrentXP -= currentMaxXP;
            CurrentLevel++;
            currentMaxXP = 1000 + ((CurrentLevel - 1) * 500); 
            
            if (CurrentLevel == 5) Notification.PostTicker("~b~Level reached !~w~\nYou can now catch a ~y~Carp~w~ !", true, false);
            else if (CurrentLevel == 30) Notification.PostTicker("~b~Level reached !~w~\nYou can now catch a ~y~Crab~w~ !", true, false);
            else if (CurrentLevel == 60) Notification.PostTicker("~b~Level reached !~w~\nYou can now catch a ~y~Tuna~w~ !", true, false);
            else if (CurrentLevel == 100) Notification.PostTicker("~b~Maximum level !~w~\nYou can now catch a ~y~Moon Fish~w~ !", true, false);
            else Notification.PostTicker($"~b~Level up !~w~ You are now a ~y~{CurrentLevel}~w~ fisherman.", false, false);
        }

        // Saves after every sale below the cap.
        SaveFishingData();
    }

    private static void SaveFishingData()
    {
        // Writes the format "level:xp". Write failures are silently ignored, so progress stays
        // only in memory.
        try { System.IO.File.WriteAllText(SavePath, $"{CurrentLevel}:{CurrentXP}"); }
        catch (Exception) { }
    }

    private void LoadFishingData()
    {
        if (System.IO.File.Exists(SavePath))
        {
            try
            {
                string[] data = System.IO.File.ReadAllText(SavePath).Split(':');
                if (data.Length == 2)
                {
                    // Only files with exactly two parts are used. The level is clamped to 1..100
                    // but XP is not, and an unparsable part keeps its current value.
                    int level; if (int.TryParse(data[0], out level)) CurrentLevel = Math.Min(100, Math.Max(1, level));
                    int xp; if (int.TryParse(data[1], out xp)) CurrentXP = xp;
                }
            }
            catch (Exception) { }
        }
    }

    private void DrawRect(float x, float y, float width, float height, Color color)
    {
        // DRAW_RECT takes the centre point, width and height as screen fractions, so it must be
        // called every frame to stay visible.
        Function.Call(Hash.DRAW_RECT, x, y, width, height, color.R, color.G, color.B, color.A);
    }

    private void DrawText(string text, float x, float y, float scale, Color color, bool centered = false)
    {
        // Text settings apply only to the next draw, so each call sets them all again before
        // drawing.
        Function.Call(Hash.SET_TEXT_FONT, 0);
        Function.Call(Hash.SET_TEXT_SCALE, scale, scale);
        Function.Call(Hash.SET_TEXT_COLOUR, color.R, color.G, color.B, color.A);
        Function.Call(Hash.SET_TEXT_CENTRE, centered);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
        Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y);
    }
}
