/*
 * Vineyard job in three steps: grapes are harvested at one spot, turned into products at a press
 * through a mouse-driven menu, and sold to a buyer for money and XP that raise a winemaker level
 * from 1 to 100. OnTick works as a small state machine: a running harvest or craft timer takes the
 * whole frame; otherwise proximity prompts open the craft or sell menu, and an open menu takes
 * over input. Items pass through InventoryScript's Inventory, AddItem and RemoveItem, keyed by
 * exact item names. Level and XP are loaded at construction and written to a text file after XP
 * gains.
 */
using System;
using System.Drawing;
using GTA;
using GTA.Input;
using GTA.Math;
using GTA.Native;
using GTA.UI;

public class VignobleScript : Script
{
    public VignobleScript()
    {
        // LoadVignobleData only overwrites level and XP when the file parses, so a missing or
        // unreadable file leaves them at level 1 and 0 XP.
        Tick += OnTick;
        SetupBlips();
        LoadVignobleData();
    }

    // --- Variables Vignoble ---
    public static int CurrentLevel = 1;
    /// <summary>
    /// XP counts progress within the current level and drops by the threshold spent at each
    /// level-up in AddXP; both values are static and public, so all code shares them.
    /// </summary>
    public static int CurrentXP = 0;
    /// <summary>
    /// Relative path, so it resolves against the process's current directory; the file holds a
    /// single "level:xp" line.
    /// </summary>
    private static string SavePath = @"scripts\VignobleSave.txt";

    private static readonly Random rng = new Random();

    // Coordonnées Vignoble
    private Vector3 harvestLocation = new Vector3(-1859.448f, 2099.989f, 137.854f);
    private Vector3 craftLocation = new Vector3(-1923.769f, 2054.34f, 140.832f);
    private Vector3 sellLocation = new Vector3(-3023.626f, 81.117f, 11.608f);

    // États récolte
    private bool isHarvesting = false;
    private int harvestStartTime = 0;
    /// <summary>
    /// Timers use GameTime milliseconds: a harvest takes 4000 and a craft 5000, and progress is
    /// elapsed time divided by these durations.
    /// </summary>
    private int harvestDuration = 4000;

    // États fabrication
    private bool isCrafting = false;
    private int craftStartTime = 0;
    private int craftDuration = 5000;
    /// <summary>
    /// Carries the chosen item from StartCrafting to CompleteCraft, which reads it to pick the
    /// resources to remove, then resets it to empty.
    /// </summary>
    private string pendingCraftItem = "";

    // États interfaces graphiques
    private bool isCraftMenuOpen = false;
    private bool isSellMenuOpen = false;
    /// <summary>
    /// Name of the menu row under the cursor, or null. HandleMenuMouseInput sets it after the draw
    /// methods have run in the same frame, so the highlight lags the cursor by one frame.
    /// </summary>
    private string hoveredCraftItem = null;
    private string hoveredSellItem = null;

    /// <summary>
    /// Row order must match recipesText and levelRequired in DrawCraftUI, and the names must equal
    /// the strings tested in CheckCraftRequirements and CompleteCraft.
    /// </summary>
    private string[] craftItems = new string[] {
        "Grape juice",
        "Grape jam",
        "White wine",
        "Red wine",
        "Rosé"
    };

    /// <summary>
    /// Parallel to sellPrices in DrawSellUI; each name must equal an inventory key and the strings
    /// tested in SellItemLogic.
    /// </summary>
    private string[] sellItems = new string[] {
        "Grape juice",
        "Grape jam",
        "White wine",
        "Red wine",
        "Rosé"
    };

    // Couleur rouge/violet typique
    private System.Drawing.Color wineColor = Color.FromArgb(255, 142, 68, 173);
    private System.Drawing.Color blackBg = Color.FromArgb(220, 0, 0, 0);

    /// <summary>
    /// Each blip gets a sprite, colour 27 and the short-range flag through raw natives; its map
    /// name uses the text-command sequence, which needs begin, component and end in that order.
    /// </summary>
    private void SetupBlips()
    {
        // Récolte
        Blip vBlip = World.CreateBlip(harvestLocation);
        Function.Call(Hash.SET_BLIP_SPRITE, vBlip.Handle, 478); // Raisin
        Function.Call(Hash.SET_BLIP_COLOUR, vBlip.Handle, 27);
        Function.Call(Hash.SET_BLIP_AS_SHORT_RANGE, vBlip.Handle, true);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_SET_BLIP_NAME, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "Vines (Harvest)");
        Function.Call(Hash.END_TEXT_COMMAND_SET_BLIP_NAME, vBlip.Handle);

        // Fabrication
        Blip cBlip = World.CreateBlip(craftLocation);
        Function.Call(Hash.SET_BLIP_SPRITE, cBlip.Handle, 93); // Bouteille
        Function.Call(Hash.SET_BLIP_COLOUR, cBlip.Handle, 27);
        Function.Call(Hash.SET_BLIP_AS_SHORT_RANGE, cBlip.Handle, true);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_SET_BLIP_NAME, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "Press (Craft)");
        Function.Call(Hash.END_TEXT_COMMAND_SET_BLIP_NAME, cBlip.Handle);

        // Vente
        Blip sBlip = World.CreateBlip(sellLocation);
        Function.Call(Hash.SET_BLIP_SPRITE, sBlip.Handle, 500); // Dollar
        Function.Call(Hash.SET_BLIP_COLOUR, sBlip.Handle, 27);
        Function.Call(Hash.SET_BLIP_AS_SHORT_RANGE, sBlip.Handle, true);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_SET_BLIP_NAME, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "Wine buyer");
        Function.Call(Hash.END_TEXT_COMMAND_SET_BLIP_NAME, sBlip.Handle);
    }

    private void OnTick(object sender, EventArgs e)
    {
        Ped player = Game.Player.Character;

        // 1. Animation de récolte
        if (isHarvesting)
        {
            // Every control is disabled while the timer runs, so the player can neither move nor
            // cancel; the task only ends when progress reaches 1.
            Controls.DisableAllControlActionsThisFrame(0);
            int elapsedTime = Game.GameTime - harvestStartTime;
            float progress = Math.Min(1.0f, (float)elapsedTime / harvestDuration);

            DrawRect(0.5f, 0.85f, 0.2f, 0.02f, Color.FromArgb(100, 0, 0, 0));
            // Rectangles are placed by their centre. The track's left edge is 0.4, and a fill of
            // width 0.2*progress centred at 0.4 + 0.1*progress stays anchored there: at progress
            // 0.5 it is 0.1 wide, centred at 0.45, spanning 0.4 to 0.5.
            DrawRect(0.4f + (0.1f * progress), 0.85f, 0.2f * progress, 0.02f, wineColor);
            DrawText($"Harvesting... {((int)(progress * 100))}%", 0.5f, 0.81f, 0.35f, Color.White, true);

            // CompleteHarvest clears isHarvesting in this same frame, so the next frame returns to
            // the interaction section.
            if (progress >= 1.0f) CompleteHarvest();
        }
        // 2. Animation fabrication
        else if (isCrafting)
        {
            Controls.DisableAllControlActionsThisFrame(0);
            int elapsedTime = Game.GameTime - craftStartTime;
            float progress = Math.Min(1.0f, (float)elapsedTime / craftDuration);

            DrawRect(0.5f, 0.85f, 0.2f, 0.02f, Color.FromArgb(100, 0, 0, 0));
            DrawRect(0.4f + (0.1f * progress), 0.85f, 0.2f * progress, 0.02f, wineColor);
            DrawText($"Preparation : {pendingCraftItem}... {((int)(progress * 100))}%", 0.5f, 0.81f, 0.35f, Color.White, true);

            if (progress >= 1.0f) CompleteCraft();
        }
        else
        {
            // Proximités et interactions
            if (!isCraftMenuOpen && !isSellMenuOpen)
            {
                // Récolte
                if (player.Position.DistanceTo(harvestLocation) < 20.0f)
                {
                    // Markers show within 20 units and interaction needs under 1.5 units on foot;
                    // the three spots are checked independently every frame.
                    World.DrawMarker(MarkerType.VerticalCylinder, harvestLocation - new Vector3(0, 0, 1.0f),
                                     Vector3.Zero, Vector3.Zero, new Vector3(2.0f, 2.0f, 1.0f),
                                     Color.FromArgb(120, 142, 68, 173));

                    if (player.Position.DistanceTo(harvestLocation) < 1.5f && !player.IsInVehicle())
                    {
                        Screen.ShowSubtitle("Press ~p~E~w~ to harvest grape.", 2500);
                        // The disabled-control variant reports the press whether or not the
                        // control is disabled this frame, which is why the same call also works
                        // inside the menus.
                        if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.Context))
                        {
                            StartHarvest();
                        }
                    }
                }

                // Fabrication
                if (player.Position.DistanceTo(craftLocation) < 20.0f)
                {
                    World.DrawMarker(MarkerType.VerticalCylinder, craftLocation - new Vector3(0, 0, 1.0f),
                                     Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1.0f),
                                     Color.FromArgb(120, 142, 68, 173));

                    if (player.Position.DistanceTo(craftLocation) < 1.5f && !player.IsInVehicle())
                    {
                        Screen.ShowSubtitle("Press ~p~E~w~ to use the press.", 2500);
                        if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.Context))
                        {
                            // Once a menu is open this whole section is skipped, so the context
                            // control can neither reopen nor switch menus; only a right click in
                            // HandleMenuMouseInput closes them.
                            isCraftMenuOpen = true;
                        }
                    }
                }

                // Vente
                if (player.Position.DistanceTo(sellLocation) < 20.0f)
                {
                    World.DrawMarker(MarkerType.VerticalCylinder, sellLocation - new Vector3(0, 0, 1.0f),
                                     Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1.0f),
                                     Color.FromArgb(120, 142, 68, 173));

                    if (player.Position.DistanceTo(sellLocation) < 1.5f && !player.IsInVehicle())
                    {
                        Screen.ShowSubtitle("Press ~p~E~w~ to sell your productions.", 2500);
                        if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.Context))
                        {
                            isSellMenuOpen = true;
                        }
                    }
                }
            }

            // Affichage des menus
            if (isCraftMenuOpen || isSellMenuOpen)
            {
                // While a menu is open, gameplay controls are disabled and the cursor is shown,
                // and the menu is drawn before input is read in the same frame.
                Controls.DisableAllControlActionsThisFrame(0);
                Function.Call(Hash.SHOW_CURSOR_THIS_FRAME);

                if (isCraftMenuOpen) DrawCraftUI();
                if (isSellMenuOpen) DrawSellUI();

                HandleMenuMouseInput();
            }
        }
    }

    private void StartHarvest()
    {
        Ped player = Game.Player.Character;
        isHarvesting = true;
        harvestStartTime = Game.GameTime;

        // isHarvesting and the start time are set before the load loop, so loading time counts
        // toward the 4000 ms; Script.Yield suspends this script until the dictionary is loaded.
        Function.Call(Hash.REQUEST_ANIM_DICT, "amb@prop_human_bum_bin@base");
        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "amb@prop_human_bum_bin@base")) Script.Yield();
        // Speeds 8 and -8 blend the animation in and out, -1 gives it no time limit, and Loop
        // keeps it running until CompleteHarvest calls Task.ClearAll.
        player.Task.PlayAnimation("amb@prop_human_bum_bin@base", "base", 8.0f, -8.0f, -1, AnimationFlags.Loop, 0.0f);
    }

    private void CompleteHarvest()
    {
        Ped player = Game.Player.Character;
        isHarvesting = false;
        player.Task.ClearAll();

        // Next's upper bound is exclusive, so each harvest yields 2 to 5 grapes.
        int totalHarvested = rng.Next(2, 6);
        int redCount = 0;
        int whiteCount = 0;

        for (int i = 0; i < totalHarvested; i++)
        {
            // Next(1, 101) returns 1 to 100, so values above 70 are 30 outcomes out of 100; below
            // level 30 every grape is red. At level 30, a roll of 85 gives white and a roll of 70
            // gives red.
            if (CurrentLevel >= 30 && (rng.Next(1, 101) > 70)) // 30% chance de blanc
            {
                whiteCount++;
                InventoryScript.AddItem("White grape", 1);
            }
            else
            {
                redCount++;
                InventoryScript.AddItem("Red grape", 1);
            }
        }

        // At least 2 grapes are harvested, so the text is never empty; both parts appear when the
        // rolls mixed colours.
        string msgText = "";
        if (redCount > 0) msgText += $"{redCount}x Red grape ";
        if (whiteCount > 0) msgText += $"et {whiteCount}x White grape";
        GTA.UI.Notification.PostTicker("~p~Harvest end :~w~ You have harvested " + msgText + ".", false, false);
    }

    private void StartCrafting(string itemName)
    {
        // The menu closes before the timer starts, so the next tick takes the crafting branch
        // rather than the menu branch.
        isCraftMenuOpen = false;
        pendingCraftItem = itemName;
        isCrafting = true;
        craftStartTime = Game.GameTime;

        Ped player = Game.Player.Character;
        // Reuses the harvest animation dictionary, loaded here too for a craft before any harvest.
        Function.Call(Hash.REQUEST_ANIM_DICT, "amb@prop_human_bum_bin@base");
        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "amb@prop_human_bum_bin@base")) Script.Yield();
        player.Task.PlayAnimation("amb@prop_human_bum_bin@base", "base", 8.0f, -8.0f, -1, AnimationFlags.Loop, 0.0f);
    }

    private void CompleteCraft()
    {
        // Resources are removed only here, at the end, after CheckCraftRequirements checked them
        // at the start; the amounts must match that method's checks and the recipe text in
        // DrawCraftUI.
        isCrafting = false;
        Ped player = Game.Player.Character;
        player.Task.ClearAll();

        // Déduction des ressources
        if (pendingCraftItem == "Grape juice")
        {
            InventoryScript.RemoveItem("Red grape", 5);
        }
        else if (pendingCraftItem == "Grape jam")
        {
            InventoryScript.RemoveItem("Red grape", 10);
        }
        else if (pendingCraftItem == "White wine")
        {
            InventoryScript.RemoveItem("White grape", 15);
        }
        else if (pendingCraftItem == "Red wine")
        {
            InventoryScript.RemoveItem("Red grape", 20);
        }
        else if (pendingCraftItem == "Rosé")
        {
            InventoryScript.RemoveItem("Red grape", 20);
            InventoryScript.RemoveItem("White grape", 20);
        }

        string itemName = pendingCraftItem;
        InventoryScript.AddItem(itemName, 1);
        GTA.UI.Notification.PostTicker("~p~Succes !~w~ You have crafted 1x " + itemName + ".", false, false);

        pendingCraftItem = "";
    }

    private void DrawCraftUI()
    {
        DrawRect(0.5f, 0.50f, 0.38f, 0.55f, blackBg);
        DrawRect(0.5f, 0.23f, 0.38f, 0.008f, wineColor);
        DrawText("PRESS", 0.5f, 0.25f, 0.5f, wineColor, true);

        string[] recipesText = {
            "5x Red",
            "10x Red",
            "15x White",
            "20x Red",
            "20x Red + 20x White"
        };

        // Level gate for each row, with the same values CheckCraftRequirements enforces; a locked
        // row is still drawn and clickable, and the level is refused there.
        int[] levelRequired = { 1, 5, 30, 60, 100 };

        for (int i = 0; i < craftItems.Length; i++)
        {
            // Rows start at 0.35 and step by 0.06 (0.35, 0.41 … 0.59); HandleMenuMouseInput builds
            // its hit boxes from the same formula.
            float yPos = 0.35f + (i * 0.06f);
            System.Drawing.Color itemColor = (hoveredCraftItem == craftItems[i]) ? wineColor : Color.White;
            string lockText = (CurrentLevel < levelRequired[i]) ? " ~r~(Lock)" : "";

            DrawText(craftItems[i] + " (" + recipesText[i] + ")" + lockText, 0.5f, yPos, 0.38f, itemColor, true);
        }

        DrawText("Right click to EXIT", 0.5f, 0.74f, 0.3f, Color.Gray, true);
    }

    private void DrawSellUI()
    {
        DrawRect(0.5f, 0.50f, 0.35f, 0.55f, blackBg);
        DrawRect(0.5f, 0.23f, 0.35f, 0.008f, wineColor);
        DrawText("Wine buyer", 0.5f, 0.25f, 0.5f, wineColor, true);

        // XP needed to pass level L is 1000 + 500*(L-1): 1000 at level 1 and 3000 at level 5, the
        // same formula AddXP uses.
        int nextLevelXP = 1000 + ((CurrentLevel - 1) * 500);
        DrawText($"Winemaker level : {CurrentLevel} / 100", 0.5f, 0.31f, 0.38f, Color.White, true);

        float barWidth = 0.25f;
        float prog = (float)CurrentXP / nextLevelXP;

        DrawRect(0.5f, 0.36f, barWidth, 0.015f, Color.FromArgb(100, 50, 50, 50));
        // The fill is centred at the track's left edge plus half its own width, so it grows from
        // the left: with 500 of 1000 XP, prog 0.5 gives a width of 0.125 centred at 0.4375.
        DrawRect((0.5f - barWidth / 2.0f) + (barWidth * prog / 2.0f), 0.36f, barWidth * prog, 0.015f, wineColor);
        DrawText($"{CurrentXP} / {nextLevelXP} XP", 0.5f, 0.385f, 0.28f, Color.LightGray, true);

        // These prices are for display only and run parallel to sellItems; the amounts actually
        // paid come from SellItemLogic.
        int[] sellPrices = { 30, 80, 100, 200, 350 };

        for (int i = 0; i < sellItems.Length; i++)
        {
            float yPos = 0.44f + (i * 0.05f);
            System.Drawing.Color itemColor = (hoveredSellItem == sellItems[i]) ? wineColor : Color.White;
            DrawText($"{sellItems[i]} - ~g~{sellPrices[i]}$", 0.5f, yPos, 0.38f, itemColor, true);
        }

        DrawText("Right click to EXIT", 0.5f, 0.74f, 0.3f, Color.Gray, true);
    }

    private void HandleMenuMouseInput()
    {
        float mouseX = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, (int)GTA.Control.CursorX);
        float mouseY = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, (int)GTA.Control.CursorY);
        // A left click is Attack or CursorAccept, each read with the disabled variant because
        // OnTick disabled every control this frame.
        bool leftClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.Attack) || Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.CursorAccept);
        // Aim, which the exit hint calls right click, closes both menus and returns early, so a
        // left click in the same frame is ignored.
        bool rightClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.Aim);

        if (rightClick)
        {
            isCraftMenuOpen = false;
            isSellMenuOpen = false;
            return;
        }

        if (isCraftMenuOpen)
        {
            // The hover is recomputed each frame. A hit box spans itemY-0.02 to itemY+0.03, which
            // is 0.05 tall against a 0.06 row spacing, so boxes never overlap and the gaps hover
            // nothing.
            hoveredCraftItem = null;
            for (int i = 0; i < craftItems.Length; i++)
            {
                float itemY = 0.35f + (i * 0.06f);
                if (mouseX >= 0.3f && mouseX <= 0.7f && mouseY >= itemY - 0.02f && mouseY <= itemY + 0.03f)
                {
                    hoveredCraftItem = craftItems[i];
                }
            }

            if (leftClick && hoveredCraftItem != null)
            {
                CheckCraftRequirements(hoveredCraftItem);
            }
        }

        if (isSellMenuOpen)
        {
            hoveredSellItem = null;
            for (int i = 0; i < sellItems.Length; i++)
            {
                // Here the 0.05-tall boxes are 0.05 apart, so neighbours share an edge; a cursor
                // exactly on that edge matches both, and the later row wins because the loop
                // overwrites.
                float itemY = 0.44f + (i * 0.05f);
                if (mouseX >= 0.35f && mouseX <= 0.65f && mouseY >= itemY - 0.02f && mouseY <= itemY + 0.03f)
                {
                    hoveredSellItem = sellItems[i];
                }
            }

            if (leftClick && hoveredSellItem != null)
            {
                SellItemLogic(hoveredSellItem);
            }
        }
    }

    private void CheckCraftRequirements(string itemName)
    {
        // The defaults are level 1 and no resources, so a name matching no branch posts the error
        // with an empty message.
        int reqLevel = 1;
        bool hasResources = false;
        string errMsg = "";

        if (itemName == "Grape juice")
        {
            reqLevel = 1;
            hasResources = InventoryScript.Inventory.ContainsKey("Red grape") && InventoryScript.Inventory["Red grape"] >= 5;
            errMsg = "You need 5x Red grape.";
        }
        else if (itemName == "Grape jam")
        {
            reqLevel = 5;
            hasResources = InventoryScript.Inventory.ContainsKey("Red grape") && InventoryScript.Inventory["Red grape"] >= 10;
            errMsg = "You need 10x Red grape.";
        }
        else if (itemName == "White wine")
        {
            reqLevel = 30;
            hasResources = InventoryScript.Inventory.ContainsKey("White grape") && InventoryScript.Inventory["White grape"] >= 15;
            errMsg = "You need 15x White grape.";
        }
        else if (itemName == "Red wine")
        {
            reqLevel = 60;
            hasResources = InventoryScript.Inventory.ContainsKey("Red grape") && InventoryScript.Inventory["Red grape"] >= 20;
            errMsg = "You need 20x Red grape.";
        }
        else if (itemName == "Rosé")
        {
            reqLevel = 100;
            hasResources = InventoryScript.Inventory.ContainsKey("Red grape") && InventoryScript.Inventory["Red grape"] >= 20 &&
                           InventoryScript.Inventory.ContainsKey("White grape") && InventoryScript.Inventory["White grape"] >= 20;
            errMsg = "You need 20x Red grape and 20x White grape.";
        }

        // Level is tested before resources, so a locked item reports its level even when the
        // grapes are also missing.
        if (CurrentLevel < reqLevel)
        {
            GTA.UI.Notification.PostTicker($"~r~Insufficient level (Required : {reqLevel}).", false, false);
            return;
        }

        if (!hasResources)
        {
            GTA.UI.Notification.PostTicker("~r~Error :~w~ " + errMsg, false, false);
            return;
        }

        StartCrafting(itemName);
    }

    private void SellItemLogic(string itemName)
    {
        // A missing key or a count of zero or less refuses the sale before any money or XP is
        // given.
        if (!InventoryScript.Inventory.ContainsKey(itemName) || InventoryScript.Inventory[itemName] <= 0)
        {
            GTA.UI.Notification.PostTicker("~r~You don't have this item.", false, false);
            return;
        }

        int price = 0;
        int xpPerSale = 0;

        // Price and XP depend on the item, and an unknown name sells for 0 with no XP. Rosé pays
        // money with 0 XP, so its sale skips AddXP and the save that comes with it.
        if (itemName == "Grape juice") { price = 30; xpPerSale = 50; }
        else if (itemName == "Grape jam") { price = 80; xpPerSale = 100; }
        else if (itemName == "White wine") { price = 100; xpPerSale = 250; }
        else if (itemName == "Red wine") { price = 200; xpPerSale = 400; }
        else if (itemName == "Rosé") { price = 350; xpPerSale = 0; }

        InventoryScript.RemoveItem(itemName, 1);
        Game.Player.Money += price;

        if (xpPerSale > 0)
        {
            AddXP(xpPerSale);
        }

        string xpMsgText = xpPerSale > 0 ? $"(~p~+{xpPerSale} XP~w~)" : "";
        GTA.UI.Notification.PostTicker($"~g~Sold :~w~ 1x {itemName} for {price}$ {xpMsgText}.", false, false);
    }

    private void AddXP(int amount)
    {
        // At level 100, XP is frozen and this method saves nothing.
        if (CurrentLevel >= 100) return;

        CurrentXP += amount;

        int nextLevelXP = 1000 + ((CurrentLevel - 1) * 500);
        // Surplus XP carries over, and several levels can be gained in one call: level 1 with 900
        // XP plus 400 reaches 1300, spends 1000 to become level 2, and keeps 300 against the new
        // threshold of 1500.
        while (CurrentXP >= nextLevelXP && CurrentLevel < 100)
        {
            CurrentXP -= nextLevelXP;
            CurrentLevel++;
            nextLevelXP = 1000 + ((CurrentLevel - 1) * 500);

            if (CurrentLevel == 5) GTA.UI.Notification.PostTicker("~p~Level reached !~w~\nYou unlock the ~y~Grape jam~w~ !", true, false);
            else if (CurrentLevel == 30) GTA.UI.Notification.PostTicker("~p~Level reached !~w~\nYou unlock the ~y~White wine~w~ !", true, false);
            else if (CurrentLevel == 60) GTA.UI.Notification.PostTicker("~p~Level reached !~w~\nYou unlock the ~y~Red wine~w~ !", true, false);
            else if (CurrentLevel == 100) GTA.UI.Notification.PostTicker("~p~Level reached !~w~\nYou unlock the ~y~Rosé~w~ !", true, false);
            else GTA.UI.Notification.PostTicker($"~p~Level up !~w~ Level ~y~{CurrentLevel}~w~.", false, false);
        }

        // Saved after every accepted gain, whether or not a level was reached.
        SaveVignobleData();
    }

    private static void SaveVignobleData()
    {
        try
        {
            // Any I/O failure is swallowed, so progress then exists only in memory until a later
            // write succeeds.
            System.IO.File.WriteAllText(SavePath, $"{CurrentLevel}:{CurrentXP}");
        }
        catch (Exception) { }
    }

    private void LoadVignobleData()
    {
        if (System.IO.File.Exists(SavePath))
        {
            try
            {
                string[] vars = System.IO.File.ReadAllText(SavePath).Split(':');
                // Only text with exactly one colon is used. Level is clamped to 1..100, XP is
                // taken as parsed, and a field that fails to parse keeps its current value.
                if (vars.Length == 2)
                {
                    if (int.TryParse(vars[0], out int lvl)) CurrentLevel = Math.Min(100, Math.Max(1, lvl));
                    if (int.TryParse(vars[1], out int xp)) CurrentXP = xp;
                }
            }
            catch (Exception) { }
        }
    }

    private void DrawRect(float x, float y, float width, float height, System.Drawing.Color color)
    {
        // DRAW_RECT takes the centre and size as screen fractions from 0 to 1 and lasts one frame,
        // so callers redraw it every tick.
        Function.Call(Hash.DRAW_RECT, x, y, width, height, color.R, color.G, color.B, color.A);
    }

    private void DrawText(string text, float x, float y, float scale, System.Drawing.Color color, bool centered)
    {
        // The style natives apply to the next text command, so they are set before each begin/end
        // pair; x and y are screen fractions, and with centring x is the middle of the text.
        Function.Call(Hash.SET_TEXT_FONT, 0);
        Function.Call(Hash.SET_TEXT_SCALE, scale, scale);
        Function.Call(Hash.SET_TEXT_COLOUR, color.R, color.G, color.B, color.A);
        Function.Call(Hash.SET_TEXT_CENTRE, centered);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
        Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y);
    }
}
