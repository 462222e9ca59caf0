/*
 * Runs a recycling job in GTA V through ScriptHookVDotNet. Each tick draws markers near three
 * fixed sites and the trash points, reacts to the context key, and switches between normal play, a
 * timed trash search and mouse-driven menus. Starting duty spawns a truck and a blip for each
 * trash location; emptying one rolls level-dependent materials into InventoryScript's shared
 * inventory. The craft menu turns 5 of a material into one product, and the sell menu turns
 * products into money and XP. XP raises a level from 1 to 100 that gates drops and recipes, and
 * level and XP are saved to a text file as "level:xp".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using Input = GTA.Input;

public class RecyclerieScript : Script
{
    // Public static fields to share state with InventoryScript
    public static int CurrentLevel = 1;
    /// <summary>
    /// Progress within the current level, not a running total: AddXP subtracts each level's
    /// threshold when the level rises.
    /// </summary>
    public static int CurrentXP = 0;
    /// <summary>
    /// Relative path, holding the text written by SaveRecycleData and parsed by LoadRecycleData.
    /// </summary>
    private static string SavePath = "scripts\\RecyclerieSave.txt";

    /// <summary>
    /// One shared instance serves both the drop count and every material roll.
    /// </summary>
    private static readonly Random rnd = new Random();

    // ==========================================
    // Coordinates
    // ==========================================
    private Vector3 dutyLocation = new Vector3(-317.492f, -1525.127f, 27.557f);
    private Vector3 craftLocation = new Vector3(-445.008f, -1698.033f, 18.939f);
    private Vector3 sellLocation = new Vector3(1241.034f, -368.101f, 69.082f);
    private float truckSpawnHeading = 258.939f;

    // All possible trash locations
    private List<Vector3> trashLocations = new List<Vector3>
    {
        new Vector3(8.470f, -1596.696f, 29.294f),
        new Vector3(117.933f, -1463.436f, 29.295f),
        new Vector3(270.623f, -1499.829f, 29.250f),
        new Vector3(287.390f, -1811.204f, 27.157f),
        new Vector3(252.389f, -1820.744f, 26.851f),
        new Vector3(196.353f, -1771.501f, 29.212f),
        new Vector3(100.579f, -1692.207f, 29.207f),
        new Vector3(-5.408f, -1680.613f, 29.306f),
        new Vector3(-243.844f, -1344.414f, 31.217f),
        new Vector3(18.158f, -1120.305f, 28.915f)
    };

    // Service state
    private bool isOnDuty = false;
    /// <summary>
    /// Stays null if the truck model fails to load in StartDuty.
    /// </summary>
    private Vehicle activeTruck = null;
    /// <summary>
    /// Keyed by world position so the search can find and delete the blip of the point just
    /// emptied; an entry here means that point can still be searched this duty.
    /// </summary>
    private Dictionary<Vector3, Blip> activeTrashBlips = new Dictionary<Vector3, Blip>();

    // Animation/Search state
    private bool isSearching = false;
    /// <summary>
    /// Game time in milliseconds when the search began; OnTick divides the elapsed time by
    /// searchDuration to get the bar's fill.
    /// </summary>
    private int searchStartTime = 0;
    private int searchDuration = 4000; // 4 seconds
    /// <summary>
    /// Always copied from a key of activeTrashBlips, so the exact-match lookup in
    /// StopSearchingAndDrop finds it.
    /// </summary>
    private Vector3 currentTrashTarget;

    // Menu state
    private bool isCraftMenuOpen = false;
    private bool isSellMenuOpen = false;
    /// <summary>
    /// Recomputed by HandleMenuMouseInput after the draw methods have run, so the highlight shown
    /// in a frame reflects the previous frame's cursor.
    /// </summary>
    private string hoveredCraftItem = null;
    private string hoveredSellItem = null;

    /// <summary>
    /// Order must match the costs and thresholds arrays in DrawCraftUI and the row geometry in
    /// HandleMenuMouseInput; the names must match the string tests in CraftItemLogic.
    /// </summary>
    private string[] craftItems = { "Paper towel", "Cutlery", "Paper cups", "Child toy", "Collectible glass" };
    /// <summary>
    /// Order must match sellPrices in DrawSellUI, and the names must match the string tests in
    /// SellItemLogic.
    /// </summary>
    private string[] sellItems = { "Paper towel", "Cutlery", "Paper cups", "Child toy", "Collectible glass" };

    // Color palette
    private Color darkGreen = Color.FromArgb(39, 174, 96);
    private Color blackBg = Color.FromArgb(220, 0, 0, 0);

    public RecyclerieScript()
    {
        // Loading happens in the constructor, so the saved level and XP are in place before the
        // first tick runs.
        this.Tick += OnTick;
        SetupBlips();
        LoadRecycleData();
    }

    // ==========================================
    // Initialization
    // ==========================================
    private void SetupBlips()
    {
        // Depot Blip
        Blip depotBlip = World.CreateBlip(dutyLocation);
        depotBlip.Sprite = (BlipSprite)318;
        depotBlip.Color = (BlipColor)52;
        depotBlip.Name = "Recycling Depot";
        depotBlip.IsShortRange = true;

        // Craft Blip
        Blip craftBlip = World.CreateBlip(craftLocation);
        craftBlip.Sprite = (BlipSprite)467;
        craftBlip.Color = (BlipColor)52;
        craftBlip.Name = "Sorting plant (Craft)";
        craftBlip.IsShortRange = true;

        // Seller Blip
        Blip sellBlip = World.CreateBlip(sellLocation);
        sellBlip.Sprite = (BlipSprite)500; // Sell/Money Blip
        sellBlip.Color = (BlipColor)52;
        sellBlip.Name = "Recycling buyer";
        sellBlip.IsShortRange = true;
    }

    // ==========================================
    // Core Tick Logic
    // ==========================================
    private void OnTick(object sender, EventArgs e)
    {
        // While a search runs, no markers, prompts or menus are processed; only the progress bar
        // is drawn.
        Ped playerChar = GTA.Game.Player.Character;

        if (isSearching)
        {
            // Disabling controls lasts one frame only, so it has to be repeated on every tick of
            // the search.
            Input.Controls.DisableAllControlActionsThisFrame(0);

            int elapsed = GTA.Game.GameTime - searchStartTime;
            // Example: 2000 ms elapsed out of 4000 gives 0.5; Min caps the value at 1 when a frame
            // overshoots.
            float percent = Math.Min(1.0f, (float)elapsed / searchDuration);

            DrawRect(0.5f, 0.85f, 0.2f, 0.02f, Color.FromArgb(100, 0, 0, 0));
            // The fill stays left-aligned: the background spans x 0.4 to 0.6, and at 0.5 progress
            // the fill is centred at 0.45 with width 0.1, so it spans 0.4 to 0.5.
            DrawRect(0.4f + (0.1f * percent), 0.85f, 0.2f * percent, 0.02f, darkGreen);
            DrawText($"Empty the trash... {(int)(percent * 100)}%", 0.5f, 0.81f, 0.35f, Color.White, true);

            if (percent >= 1.0f)
            {
                StopSearchingAndDrop();
            }
        }
        else
        {
            // World prompts are skipped while a menu is open, so E cannot reopen or toggle
            // anything behind the menu.
            if (!isCraftMenuOpen && !isSellMenuOpen)
            {
                // --- Duty ---
                if (playerChar.Position.DistanceTo(dutyLocation) < 20.0f)
                {
                    // Markers appear within 20 units and are drawn one unit below the point;
                    // interaction needs 1.5 units.
                    World.DrawMarker(MarkerType.VerticalCylinder, dutyLocation - new Vector3(0, 0, 1), Vector3.Zero, Vector3.Zero, new Vector3(2, 2, 1), Color.FromArgb(120, darkGreen.R, darkGreen.G, darkGreen.B));

                    if (playerChar.Position.DistanceTo(dutyLocation) < 1.5f)
                    {
                        string ctxtDuty = isOnDuty ? "finish the service" : "start the service (Truck)";
                        Screen.ShowSubtitle($"Push ~g~E~w~ to {ctxtDuty}.", 2500);
                        // The disabled-control variant is used, so the press still registers on
                        // frames where controls are disabled.
                        if (Input.Controls.IsDisabledControlJustPressed(0, GTA.Input.ControlAction.Context))
                        {
                            // One press toggles once: ending duty if on it, otherwise starting it.
                            if (isOnDuty) EndDuty(); else StartDuty();
                        }
                    }
                }

                // --- Crafting ---
                if (playerChar.Position.DistanceTo(craftLocation) < 20.0f)
                {
                    World.DrawMarker(MarkerType.VerticalCylinder, craftLocation - new Vector3(0, 0, 1), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1), Color.FromArgb(120, darkGreen.R, darkGreen.G, darkGreen.B));

                    if (playerChar.Position.DistanceTo(craftLocation) < 1.5f)
                    {
                        Screen.ShowSubtitle("Push ~g~E~w~ to open the sorting plant.", 2500);
                        if (Input.Controls.IsDisabledControlJustPressed(0, GTA.Input.ControlAction.Context))
                        {
                            isCraftMenuOpen = true;
                        }
                    }
                }

                // --- Selling ---
                if (playerChar.Position.DistanceTo(sellLocation) < 20.0f)
                {
                    World.DrawMarker(MarkerType.VerticalCylinder, sellLocation - new Vector3(0, 0, 1), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1), Color.FromArgb(120, darkGreen.R, darkGreen.G, darkGreen.B));

                    if (playerChar.Position.DistanceTo(sellLocation) < 1.5f)
                    {
                        Screen.ShowSubtitle("Push ~g~E~w~ to sell your recycled items.", 2500);
                        if (Input.Controls.IsDisabledControlJustPressed(0, GTA.Input.ControlAction.Context))
                        {
                            isSellMenuOpen = true;
                        }
                    }
                }

                // --- Trash Search ---
                if (isOnDuty)
                {
                    // Snapshot the keys before iterating.
                    foreach (Vector3 trashPos in activeTrashBlips.Keys.ToList())
                    {
                        // Each remaining point gets its own marker and prompt; an emptied point
                        // has already been removed from the dictionary.
                        if (playerChar.Position.DistanceTo(trashPos) < 20.0f)
                        {
                            World.DrawMarker(MarkerType.VerticalCylinder, trashPos - new Vector3(0, 0, 1), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1), Color.FromArgb(120, darkGreen.R, darkGreen.G, darkGreen.B));

                            // Searching is only offered on foot.
                            if (playerChar.Position.DistanceTo(trashPos) < 1.5f && !playerChar.IsInVehicle())
                            {
                                Screen.ShowSubtitle("Push ~g~E~w~ to empty the trash.", 2500);
                                if (Input.Controls.IsDisabledControlJustPressed(0, GTA.Input.ControlAction.Context))
                                {
                                    currentTrashTarget = trashPos;
                                    // The target is set first because StopSearchingAndDrop reads
                                    // it when the timer ends.
                                    StartSearchingRoutine();
                                }
                            }
                        }
                    }
                }
            }

            // --- Menu Systems ---
            if (isCraftMenuOpen || isSellMenuOpen)
            {
                // The game's controls are disabled and the cursor is shown every frame, because
                // both effects last for one frame only.
                Input.Controls.DisableAllControlActionsThisFrame(0);
                Function.Call(Hash.SET_MOUSE_CURSOR_THIS_FRAME);

                if (isCraftMenuOpen) DrawCraftUI();
                if (isSellMenuOpen) DrawSellUI();

                // Runs after drawing, so a click acts on the row that is highlighted at that
                // moment.
                HandleMenuMouseInput();
            }
        }
    }

    // ==========================================
    // Service Logic
    // ==========================================
    private void StartDuty()
    {
        Model truckModel = new Model(VehicleHash.Trash);
        // Waits up to 1000 ms; if the model is still not loaded, duty and the trash points start
        // without a truck.
        truckModel.Request(1000);

        if (truckModel.IsLoaded)
        {
            activeTruck = World.CreateVehicle(truckModel, dutyLocation, truckSpawnHeading);
            GTA.Game.Player.Character.SetIntoVehicle(activeTruck, VehicleSeat.Driver);
        }

        // Generate Trash points
        activeTrashBlips.Clear();
        // Every duty restores all ten fixed points, whatever was emptied on the previous run.
        foreach (Vector3 pos in trashLocations)
        {
            Blip tBlip = World.CreateBlip(pos);
            tBlip.Sprite = BlipSprite.Standard; // Point
            tBlip.Color = (BlipColor)52; // Dark Green
            tBlip.Name = "Trash";
            activeTrashBlips.Add(pos, tBlip);
        }

        isOnDuty = true;
        Notification.PostTicker("~g~Service started !~w~ Take the truck and go empty the trash (green points).", false, false);
    }

    private void EndDuty()
    {
        isOnDuty = false;
        // The Exists check covers a truck the game has already removed.
        if (activeTruck != null && activeTruck.Exists()) activeTruck.Delete();

        foreach (Blip b in activeTrashBlips.Values)
        {
            // Only unemptied points are still in the dictionary; the blips of emptied ones were
            // deleted during their search.
            if (b.Exists()) b.Delete();
        }
        activeTrashBlips.Clear();
        Notification.PostTicker("~g~Service finished !~w~", false, false);
    }

    // ==========================================
    // Search Search Animation routine
    // ==========================================
    private void StartSearchingRoutine()
    {
        Ped playerChar = GTA.Game.Player.Character;
        isSearching = true;
        // The start time is taken before the animation dictionary loads, so any load wait counts
        // toward the four seconds.
        searchStartTime = GTA.Game.GameTime;

        Function.Call(Hash.REQUEST_ANIM_DICT, "amb@prop_human_bum_bin@base");
        // Script.Yield hands control back to the game until the dictionary is ready; there is no
        // timeout.
        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "amb@prop_human_bum_bin@base"))
        {
            Script.Yield();
        }

        // Duration -1 with Loop keeps the animation running until ClearAll is called when the
        // search ends.
        playerChar.Task.PlayAnimation("amb@prop_human_bum_bin@base", "base", 8.0f, -8.0f, -1, AnimationFlags.Loop, 0.0f);
    }

    private void StopSearchingAndDrop()
    {
        Ped playerChar = GTA.Game.Player.Character;
        isSearching = false;
        playerChar.Task.ClearAll();

        // Remove blip
        if (activeTrashBlips.ContainsKey(currentTrashTarget))
        {
            // Removing the entry stops the point from drawing a marker or being searched again
            // this duty.
            if (activeTrashBlips[currentTrashTarget].Exists()) activeTrashBlips[currentTrashTarget].Delete();
            activeTrashBlips.Remove(currentTrashTarget);
        }

        // Generate drops (between 2 and 5 items)
        int nombre = rnd.Next(2, 6);
        // Next(2, 6) excludes its upper bound, giving 2 to 5 rolls; this tally only feeds the
        // summary, while each roll goes into the inventory one at a time.
        Dictionary<string, int> decompte_objets = new Dictionary<string, int>();

        for (int i = 0; i < nombre; i++)
        {
            string rareteTrouvee = CalculateTrashDrop();

            if (decompte_objets.ContainsKey(rareteTrouvee))
                decompte_objets[rareteTrouvee]++;
            else
                decompte_objets[rareteTrouvee] = 1;

            InventoryScript.AddItem(rareteTrouvee, 1);
        }

        // Builds a summary such as "3x Paper, 1x Rusty metal" from the tally.
        string recap = string.Join(", ", decompte_objets.Select(kv => $"{kv.Value}x {kv.Key}"));
        Notification.PostTicker("~g~Found :~w~ " + recap, false, false);

        // Duty does not end on its own; the player still has to press E at the depot.
        if (activeTrashBlips.Count == 0)
        {
            Notification.PostTicker("~g~All the trash are empty !~w~ Return the truck to the depot.", false, false);
        }
    }

    private string CalculateTrashDrop()
    {
        // Rolls 1 to 100 inclusive. The tier cut-offs (5, 30, 60, 100) match the craft unlock
        // levels. Example: at level 45 the roll gives Paper for 1-70, Rusty metal for 71-90 and
        // Cardboard for 91-100, so 70/20/10 percent.
        int chance = rnd.Next(1, 101);

        if (CurrentLevel >= 100)
        {
            if (chance <= 50) return "Paper";
            else if (chance <= 70) return "Rusty metal";
            else if (chance <= 85) return "Cardboard";
            else if (chance <= 95) return "Plastic";
            else return "Glass";
        }
        else if (CurrentLevel >= 60)
        {
            if (chance <= 60) return "Paper";
            else if (chance <= 80) return "Rusty metal";
            else if (chance <= 95) return "Cardboard";
            else return "Plastic";
        }
        else if (CurrentLevel >= 30)
        {
            if (chance <= 70) return "Paper";
            else if (chance <= 90) return "Rusty metal";
            else return "Cardboard";
        }
        else if (CurrentLevel >= 5)
        {
            if (chance <= 80) return "Paper";
            else return "Rusty metal";
        }
        else
        {
            // Below level 5, every drop is Paper.
            return "Paper";
        }
    }

    // ==========================================
    // UI Renderers
    // ==========================================
    private void DrawCraftUI()
    {
        // The panel is centred and measures 0.35 by 0.55 of the screen; the thin green bar sits
        // along its top edge.
        DrawRect(0.5f, 0.5f, 0.35f, 0.55f, blackBg);
        DrawRect(0.5f, 0.23f, 0.35f, 0.008f, darkGreen);
        DrawText("Sorting plant", 0.5f, 0.25f, 0.5f, darkGreen, true);

        string[] costs = { "5x Paper", "5x Rusty metal", "5x Cardboard", "5x Plastic", "5x Glass" };
        // These levels only decide the "(Lock)" label; CraftItemLogic checks the required level
        // again with its own values.
        int[] thresholds = { 1, 5, 30, 60, 100 };

        for (int i = 0; i < craftItems.Length; i++)
        {
            // Must stay equal to the yPos formula in HandleMenuMouseInput, or clicks land on the
            // wrong row.
            float yPos = 0.35f + (i * 0.06f);
            Color txtColor = (hoveredCraftItem == craftItems[i]) ? darkGreen : Color.White;

            string lockStr = CurrentLevel < thresholds[i] ? " ~r~(Lock)" : "";
            string itemStr = craftItems[i] + " (" + costs[i] + ")" + lockStr;
            DrawText(itemStr, 0.5f, yPos, 0.4f, txtColor, true);
        }

        DrawText("Right click to EXIT", 0.5f, 0.74f, 0.3f, Color.Gray, true);
    }

    private void DrawSellUI()
    {
        DrawRect(0.5f, 0.5f, 0.35f, 0.55f, blackBg);
        DrawRect(0.5f, 0.23f, 0.35f, 0.008f, darkGreen);
        DrawText("Recycling buyer", 0.5f, 0.25f, 0.5f, darkGreen, true);

        // Same formula as AddXP: 1000 XP at level 1, 1500 at level 2, 5500 at level 10.
        int maxXpLvl = 1000 + ((CurrentLevel - 1) * 500);
        DrawText($"Recycler level : {CurrentLevel} / 100", 0.5f, 0.31f, 0.38f, Color.White, true);

        // XP Progress bar
        float barWidth = 0.25f;
        // Once level 100 is reached AddXP stops adding, so the bar keeps whatever XP was stored.
        float progress = (float)CurrentXP / maxXpLvl;
        DrawRect(0.5f, 0.36f, barWidth, 0.015f, Color.FromArgb(100, 50, 50, 50));
        // Left-anchored fill: at 0.4 progress the width is 0.1 and the centre is 0.375 + 0.05 =
        // 0.425, so it spans 0.375 to 0.475.
        DrawRect(0.5f - (barWidth / 2) + (barWidth * progress / 2), 0.36f, barWidth * progress, 0.015f, darkGreen);
        DrawText($"{CurrentXP} / {maxXpLvl} XP", 0.5f, 0.385f, 0.28f, Color.LightGray, true);

        // Display only; SellItemLogic holds its own price for each item.
        int[] sellPrices = { 30, 80, 100, 200, 350 };
        for (int i = 0; i < sellItems.Length; i++)
        {
            float yPos = 0.44f + (i * 0.05f);
            Color txtColor = (hoveredSellItem == sellItems[i]) ? darkGreen : Color.White;
            DrawText($"{sellItems[i]} - ~g~{sellPrices[i]}$", 0.5f, yPos, 0.38f, txtColor, true);
        }

        DrawText("Right click to EXIT", 0.5f, 0.74f, 0.3f, Color.Gray, true);
    }

    private void HandleMenuMouseInput()
    {
        // Both values are normalized, on the same 0-1 screen scale the menus are drawn in, and the
        // hit tests below compare against that scale.
        float mX = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 239);
        float mY = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 240);

        bool leftClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 24)
                      || Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 237);
        bool rightClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 25);

        // Right-click closes both menus and skips hover and click handling for this frame.
        if (rightClick)
        {
            isCraftMenuOpen = false;
            isSellMenuOpen = false;
            return;
        }

        if (isCraftMenuOpen)
        {
            // Cleared each frame so the highlight disappears once the cursor leaves every row.
            hoveredCraftItem = null;
            for (int i = 0; i < craftItems.Length; i++)
            {
                float yPos = 0.35f + (i * 0.06f);
                // The hit box runs from 0.02 above to 0.03 below the row's y, because text is
                // drawn downward from that point. Example: row 0 at 0.35 covers 0.33 to 0.38. Rows
                // 0.06 apart never overlap.
                if (mX >= 0.35f && mX <= 0.65f && mY >= (yPos - 0.02f) && mY <= (yPos + 0.03f))
                {
                    hoveredCraftItem = craftItems[i];
                }
            }

            // Just-pressed input means one craft per click.
            if (leftClick && hoveredCraftItem != null)
            {
                CraftItemLogic(hoveredCraftItem);
            }
        }

        if (isSellMenuOpen)
        {
            hoveredSellItem = null;
            for (int i = 0; i < sellItems.Length; i++)
            {
                float yPos = 0.44f + (i * 0.05f);
                // Sell rows are 0.05 apart, so neighbouring boxes touch: row 0 covers 0.42-0.47
                // and row 1 covers 0.47-0.52. At exactly 0.47 both match, and the later row wins
                // because the loop keeps the last match.
                if (mX >= 0.35f && mX <= 0.65f && mY >= (yPos - 0.02f) && mY <= (yPos + 0.03f))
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

    private void CraftItemLogic(string itemName)
    {
        string requiredResource = "";
        int requiredLevel = 1;

        if (itemName == "Paper towel") { requiredResource = "Paper"; requiredLevel = 1; }
        else if (itemName == "Cutlery") { requiredResource = "Rusty metal"; requiredLevel = 5; }
        else if (itemName == "Paper cups") { requiredResource = "Cardboard"; requiredLevel = 30; }
        else if (itemName == "Child toy") { requiredResource = "Plastic"; requiredLevel = 60; }
        else if (itemName == "Collectible glass") { requiredResource = "Glass"; requiredLevel = 100; }

        // The level is checked before materials, so a locked recipe reports the level rather than
        // the missing materials.
        if (CurrentLevel < requiredLevel)
        {
            Notification.PostTicker($"~r~Insufficient level (Required : {requiredLevel}).", false, false);
            return;
        }

        // The key is checked before its count is read; every recipe costs exactly 5 of its
        // material.
        if (InventoryScript.Inventory.ContainsKey(requiredResource) && InventoryScript.Inventory[requiredResource] >= 5)
        {
            InventoryScript.RemoveItem(requiredResource, 5);
            InventoryScript.AddItem(itemName, 1);
            Notification.PostTicker("~g~Recycling succes :~w~ You have crafted 1x " + itemName + ".", false, false);
        }
        else
        {
            Notification.PostTicker("~r~Error :~w~ You need 5x " + requiredResource + ".", false, false);
        }
    }

    private void SellItemLogic(string itemName)
    {
        // Selling needs at least one unit in the inventory.
        if (!InventoryScript.Inventory.ContainsKey(itemName) || InventoryScript.Inventory[itemName] <= 0)
        {
            Notification.PostTicker("~r~You don't have this item.", false, false);
            return;
        }

        int valuePrice = 0;
        int xpGained = 0;

        // Example: Cutlery pays 80$ and 100 XP. Collectible glass pays money but no XP.
        if (itemName == "Paper towel") { valuePrice = 30; xpGained = 50; }
        else if (itemName == "Cutlery") { valuePrice = 80; xpGained = 100; }
        else if (itemName == "Paper cups") { valuePrice = 100; xpGained = 250; }
        else if (itemName == "Child toy") { valuePrice = 200; xpGained = 400; }
        else if (itemName == "Collectible glass") { valuePrice = 350; xpGained = 0; }

        InventoryScript.RemoveItem(itemName, 1);
        GTA.Game.Player.Money += valuePrice;

        // AddXP saves to disk, so a sale that grants XP persists the progress; a glass sale skips
        // both.
        if (xpGained > 0) AddXP(xpGained);

        string xpStr = (xpGained > 0) ? $"(~g~+{xpGained} XP~w~)" : "";
        Notification.PostTicker($"~g~Sold :~w~ 1x {itemName} for {valuePrice}$ {xpStr}.", false, false);
    }

    private void AddXP(int amount)
    {
        // At the level 100 cap, XP no longer accumulates at all.
        if (CurrentLevel >= 100) return;

        CurrentXP += amount;
        int maxXp = 1000 + ((CurrentLevel - 1) * 500);

        // The loop handles several level-ups from one gain. Example: at level 1 with 900 XP,
        // gaining 400 gives 1300, which is at least 1000, so the level becomes 2 with 300 XP
        // toward the next 1500.
        while (CurrentXP >= maxXp && CurrentLevel < 100)
        {
            CurrentXP -= maxXp;
            CurrentLevel++;

            maxXp = 1000 + ((CurrentLevel - 1) * 500);

            // Milestone messages fall on the same levels that open new drop tiers and recipes.
            if (CurrentLevel == 5) Notification.PostTicker("~g~Level reached !~w~\nYou unlock the ~y~Rusty metal~w~ !", true, false);
            else if (CurrentLevel == 30) Notification.PostTicker("~g~Level reached !~w~\nYou unlock the ~y~Cardboard~w~ !", true, false);
            else if (CurrentLevel == 60) Notification.PostTicker("~g~Level reached !~w~\nYou unlock the ~y~Plastic~w~ !", true, false);
            else if (CurrentLevel == 100) Notification.PostTicker("~g~Level reached !~w~\nYou unlock the ~y~glass~w~ !", true, false);
            else Notification.PostTicker($"~g~Level up !~w~ Level ~y~{CurrentLevel}~w~.", false, false);
        }

        // Saves after every XP gain, not only when the level rises.
        SaveRecycleData();
    }

    // ==========================================
    // XP Save / Load
    // ==========================================
    private static void SaveRecycleData()
    {
        try
        {
            // Writes the text LoadRecycleData splits on ':', for example "12:750"; any write error
            // is ignored, leaving the previous file in place.
            File.WriteAllText(SavePath, $"{CurrentLevel}:{CurrentXP}");
        }
        catch (Exception) { }
    }

    private void LoadRecycleData()
    {
        if (File.Exists(SavePath))
        {
            try
            {
                string[] parsedData = File.ReadAllText(SavePath).Split(':');
                // Any content that does not split into exactly two parts leaves the defaults in
                // place.
                if (parsedData.Length == 2)
                {
                    // The level is clamped to 1-100; XP is taken as written.
                    if (int.TryParse(parsedData[0], out int lvl)) CurrentLevel = Math.Min(100, Math.Max(1, lvl));
                    if (int.TryParse(parsedData[1], out int xp)) CurrentXP = xp;
                }
            }
            catch (Exception) { }
        }
    }

    // ==========================================
    // GTA V Frame Draw Wrappers
    // ==========================================
    private void DrawRect(float x, float y, float width, float height, Color color)
    {
        // DRAW_RECT places the rectangle by its centre, with sizes as screen fractions, which is
        // why callers pass centre coordinates. It draws for one frame only.
        Function.Call(Hash.DRAW_RECT, x, y, width, height, color.R, color.G, color.B, color.A);
    }

    private void DrawText(string text, float x, float y, float scale, Color color, bool centered)
    {
        // These natives set text style for the next display command, so they must come before the
        // BEGIN/ADD/END sequence. END draws the text at x, y, and tilde colour codes in the string
        // are still applied.
        Function.Call(Hash.SET_TEXT_FONT, 0);
        Function.Call(Hash.SET_TEXT_SCALE, scale, scale);
        Function.Call(Hash.SET_TEXT_COLOUR, color.R, color.G, color.B, color.A);
        Function.Call(Hash.SET_TEXT_CENTRE, centered);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
        Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y);
    }
}
