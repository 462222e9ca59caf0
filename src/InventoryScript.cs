using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Linq;
using GTA;
using GTA.Input;
using GTA.Native;
using GTA.UI;

public class InventoryScript : Script
{
    /// <summary>
    /// Shared by every caller through the static methods. Display order and save order both follow
    /// the dictionary's enumeration order.
    /// </summary>
    public static Dictionary<string, int> Inventory = new Dictionary<string, int>();
    /// <summary>
    /// A relative path, so File resolves it against the process's current directory. Each line
    /// holds one "name:count" entry.
    /// </summary>
    private static string SavePath = @"scripts\InventorySave.txt";
    private bool isInventoryOpen = false;
    /// <summary>
    /// Holds the key of the row the user clicked. While it is non-null, the USE/DELETE side menu is
    /// drawn and clickable.
    /// </summary>
    private string selectedItem = null;
    private string hoveredItem = null;
    
    /// <summary>
    /// Index of the first visible row, kept between 0 and Count minus maxVisible.
    /// </summary>
    private int scrollIndex = 0;
    /// <summary>
    /// Set when a click lands on the scrollbar thumb, and cleared as soon as neither click control
    /// is held.
    /// </summary>
    private bool isDraggingScroll = false;
    /// <summary>
    /// Rows are spaced 0.05 apart from y 0.3, so 8 rows run from 0.3 to 0.65.
    /// </summary>
    private int maxVisible = 8;

    // Couleurs
    private Color mintGreen = Color.FromArgb(255, 152, 255, 152);
    private Color hoverGreen = Color.FromArgb(255, 200, 255, 200);
    private Color blackBg = Color.FromArgb(220, 0, 0, 0);

    /// <summary>
    /// LoadInventory runs once here, so the static dictionary is filled before the first tick can
    /// draw it.
    /// </summary>
    public InventoryScript()
    {
        Tick += OnTick;
        KeyDown += OnKeyDown;
        LoadInventory();
    }

    private void OnTick(object sender, EventArgs e)
    {
        if (isInventoryOpen)
        {
            // Player controls are disabled while the panel is open, so HandleMouseInput must read
            // the cursor and clicks through the GET_DISABLED / IS_DISABLED natives.
            Controls.DisableAllControlActionsThisFrame(ControlType.Player);
            Function.Call(Hash.SET_MOUSE_CURSOR_THIS_FRAME);
            HandleMouseInput();
            DrawInventoryUI();
        }
    }

    /// <summary>
    /// Toggling in either direction clears selection, hover, scroll and drag, so reopening starts
    /// at the top with no menu shown.
    /// </summary>
    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.I) // Ouvrir/Fermer avec la touche 'I'
        {
            isInventoryOpen = !isInventoryOpen;
            selectedItem = null;
            hoveredItem = null;
            scrollIndex = 0;
            isDraggingScroll = false;
        }
    }

    /// <summary>
    /// Coordinates are screen fractions, and DRAW_RECT takes a centre and a size. The main panel
    /// spans x 0.3–0.7 and y 0.2–0.8, and the four thin rects sit on its edges.
    /// </summary>
    private void DrawInventoryUI()
    {
        // Fond Principal (Noir Transparent)
        DrawRect(0.5f, 0.5f, 0.4f, 0.6f, blackBg);

        // Bordures Vert menthe
        DrawRect(0.5f, 0.2f, 0.4f, 0.010f, mintGreen); // Haut
        DrawRect(0.5f, 0.8f, 0.4f, 0.010f, mintGreen); // Bas
        DrawRect(0.3f, 0.5f, 0.010f, 0.6f, mintGreen); // Gauche
        DrawRect(0.7f, 0.5f, 0.010f, 0.6f, mintGreen); // Droite

        // Titre
        DrawText("Inventory", 0.5f, 0.22f, 0.6f, mintGreen, true);

        // Scrollbar
        int totalItems = Inventory.Count;
        if (totalItems > maxVisible)
        {
            float scrollbarX = 0.68f;
            float scrollbarY = 0.28f; // 28% de l'écran
            float scrollbarHeight = 0.4f; // 40% de l'écran
            
            // The thumb is the visible share of the track, with a floor of 0.05. For example, 16
            // items give 0.4 × 8/16 = 0.2, while 100 items would give 0.032, which is raised to
            // 0.05.
            float thumbHeight = Math.Max(0.05f, scrollbarHeight * ((float)maxVisible / totalItems));
            float scrollableRows = totalItems - maxVisible;
            // Thumb centre = track top + half the thumb + scroll fraction × free travel. With 16
            // items and scrollIndex 4 this is 0.28 + 0.1 + (4/8) × 0.2 = 0.48.
            float thumbY = scrollbarY + (thumbHeight / 2) + (scrollIndex / scrollableRows) * (scrollbarHeight - thumbHeight);
            
            // The track is centred at 0.28 + 0.2, so it spans y 0.28 to 0.68.
            DrawRect(scrollbarX, scrollbarY + scrollbarHeight/2, 0.015f, scrollbarHeight, Color.FromArgb(100, 255, 255, 255));
            DrawRect(scrollbarX, thumbY, 0.015f, thumbHeight, mintGreen);
        }

        // Affichage des items
        var items = Inventory.ToList();
        int visibleIndex = 0;
        for (int i = scrollIndex; i < Math.Min(totalItems, scrollIndex + maxVisible); i++)
        {
            var kvp = items[i];
            float yPos = 0.3f + (visibleIndex * 0.05f);
            Color itemColor = Color.White;
            
            // Selection colour takes precedence over hover colour.
            if (selectedItem == kvp.Key) itemColor = mintGreen;
            else if (hoveredItem == kvp.Key) itemColor = hoverGreen;

            DrawText(string.Format("{0} (x{1})", kvp.Key, kvp.Value), 0.35f, yPos, 0.4f, itemColor);
            visibleIndex++;
        }

        // Menu contextuel (Utiliser / Supprimer)
        if (selectedItem != null)
        {
            // The side panel spans x 0.75–0.95 and y 0.35–0.65. The USE and DELETE hit boxes in
            // HandleMouseInput cover the text drawn at y 0.45 and 0.52.
            DrawRect(0.85f, 0.5f, 0.2f, 0.3f, blackBg);
            DrawRect(0.85f, 0.35f, 0.2f, 0.010f, mintGreen);
            DrawRect(0.85f, 0.65f, 0.2f, 0.010f, mintGreen);
            DrawRect(0.75f, 0.5f, 0.010f, 0.3f, mintGreen);
            DrawRect(0.95f, 0.5f, 0.010f, 0.3f, mintGreen);

            DrawText(selectedItem, 0.85f, 0.38f, 0.4f, mintGreen, true);
            DrawText("USE", 0.85f, 0.45f, 0.4f, Color.White, true);
            DrawText("DELETE", 0.85f, 0.52f, 0.4f, Color.White, true);
        }
    }

    /// <summary>
    /// Runs before DrawInventoryUI on each tick, so the drawing uses this frame's scroll, hover and
    /// selection. The cursor position comes back in the same 0–1 screen space as the draw calls.
    /// </summary>
    private void HandleMouseInput()
    {
        float mouseX = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 239);
        float mouseY = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 240);
        
        // clicked is true only on the frame one of the two controls is first pressed, while
        // isHolding stays true as long as either control is down.
        bool clicked = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 24) || Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 237);
        bool isHolding = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 0, 24) || Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 0, 237);

        int totalItems = Inventory.Count;
        int maxScroll = Math.Max(0, totalItems - maxVisible);
        
        // Items may have been removed since the last frame, for example by USE or DELETE, which
        // could leave scrollIndex past the end. The index is therefore clamped before the loop
        // indexes the list.
        if (scrollIndex > maxScroll) scrollIndex = maxScroll;

        if (totalItems > maxVisible)
        {
            float scrollbarY = 0.28f;
            float scrollbarHeight = 0.4f;
            float thumbHeight = Math.Max(0.05f, scrollbarHeight * ((float)maxVisible / totalItems));
            // Uses the same formula as the drawing code. Inside this branch maxScroll is at least
            // 1, so the division cannot be by zero.
            float thumbY = scrollbarY + (thumbHeight / 2) + ((float)scrollIndex / maxScroll) * (scrollbarHeight - thumbHeight);

            // Clic sur le thumb
            if (clicked && mouseX >= 0.66f && mouseX <= 0.70f && mouseY >= (thumbY - thumbHeight/2) && mouseY <= (thumbY + thumbHeight/2))
            {
                isDraggingScroll = true;
            }
            if (!isHolding) isDraggingScroll = false;

            // Drag du thumb
            if (isDraggingScroll)
            {
                // Inverts the thumb formula. With 16 items, mouseY 0.48 gives relativeY 0.1 and
                // ratio 0.5, so scrollIndex = round(0.5 × 8) = 4. A cursor beyond the track gives
                // a ratio outside 0–1, which the limits below clamp.
                float relativeY = mouseY - scrollbarY - (thumbHeight / 2);
                float ratio = relativeY / (scrollbarHeight - thumbHeight);
                scrollIndex = (int)Math.Round(ratio * maxScroll);
            }

            // Molette
            if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 241)) scrollIndex--; // Molette haut
            if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 242)) scrollIndex++; // Molette bas

            // Limites
            if (scrollIndex < 0) scrollIndex = 0;
            if (scrollIndex > maxScroll) scrollIndex = maxScroll;
        }
        else
        {
            // With every item visible there is nothing to scroll, so any earlier offset or drag is
            // dropped.
            scrollIndex = 0;
            isDraggingScroll = false;
        }

        // Hover is recomputed from scratch each frame and stays null when the cursor is on no row.
        hoveredItem = null;
        var items = Inventory.ToList();
        int visibleIndex = 0;

        for (int i = scrollIndex; i < Math.Min(totalItems, scrollIndex + maxVisible); i++)
        {
            var kvp = items[i];
            float yPos = 0.3f + (visibleIndex * 0.05f);
            
            // Each hit box reaches from 0.02 above to 0.05 below the row's y, so neighbouring
            // boxes overlap. Because the loop keeps assigning, the lower row wins in the overlap.
            if (mouseX >= 0.25f && mouseX <= 0.65f && mouseY >= (yPos - 0.02f) && mouseY <= (yPos + 0.05f))
            {
                hoveredItem = kvp.Key;
            }
            visibleIndex++;
        }

        // The list hit area (x up to 0.65) and the menu hit area (x from 0.75) do not overlap. A
        // single click can therefore either select a row or press a menu button, but not both.
        if (clicked)
        {
            // Sélection d'un item dans la liste
            if (hoveredItem != null)
            {
                selectedItem = hoveredItem;
            }

            // Interaction avec le menu contextuel
            if (selectedItem != null)
            {
                // Bouton "USE" (Y entre 0.42 et 0.50)
                if (mouseX >= 0.75f && mouseX <= 0.95f && mouseY >= 0.42f && mouseY <= 0.50f)
                {
                    // UseItem may close the panel, in which case the next tick stops drawing and
                    // reading input.
                    UseItem(selectedItem);
                    // The last unit used leaves nothing to select, as after a delete.
                    if (!Inventory.ContainsKey(selectedItem)) selectedItem = null;
                }
                // Bouton "DELETE" (Y entre 0.51 et 0.59)
                if (mouseX >= 0.75f && mouseX <= 0.95f && mouseY >= 0.51f && mouseY <= 0.59f)
                {
                    DropItemPrompt(selectedItem);
                }
            }
        }
    }

    /// <summary>
    /// Branches on the exact item name. Each consuming branch removes one unit through RemoveItem,
    /// which also saves the file.
    /// </summary>
    private void UseItem(string itemName)
    {
        Ped player = Game.Player.Character;

        if (itemName == "Tool box")
        {
            // The box is taken first: the repair routine gives it back when no vehicle is within
            // 5 units.
            RemoveItem(itemName, 1);
            // Closes the panel before the routine starts, so later ticks no longer disable
            // controls or draw the inventory.
            isInventoryOpen = false;
            ToolboxScript.StartRepairRoutine();
        }
        else if (itemName == "Jerrycan")
        {
            // The can is used up only when the tank was filled.
            if (VehiculeScript.UseJerrican())
            {
                RemoveItem(itemName, 1);
                isInventoryOpen = false;
                Notification.PostTicker("~g~Jerrycan used !", false, false);
            }
        }
        // Nourriture
        else if (itemName == "Burger" || itemName == "Tacos" || itemName == "Nuggets")
        {
            // Heals by 40, capped at MaxHealth, only when the player is below full health (170 of
            // 200 becomes 200). The food item is used up either way.
            if (player.Health < player.MaxHealth)
                player.Health = Math.Min(player.Health + 40, player.MaxHealth);
            
            RestaurantScript.Manger(35f);
            RemoveItem(itemName, 1);
            Notification.PostTicker("~g~You ate a " + itemName + ". (+ Hunger)", false, false);
        }
        // Boissons
        else if (itemName == "Cola" || itemName == "Orange Soda" || itemName == "Water")
        {
            // The drink is removed whether or not stamina or thirst needed restoring.
            Function.Call(Hash.RESTORE_PLAYER_STAMINA, Game.Player.Handle, 1.0f); // Boost
            RestaurantScript.Boire(35f);
            RemoveItem(itemName, 1);
            Notification.PostTicker("~b~You drank a " + itemName + ". (+ Thirst)", false, false);
        }
        // Items non-consommables
        else if (itemName.Contains("Ore") || itemName.Contains("ingot") || itemName == "Coal" || 
                 itemName == "Goldfish" || itemName == "Carp" || itemName == "Crab" || itemName == "Tuna" || itemName == "Moon Fish" || 
                 itemName == "Paper" || itemName == "Rusty metal" || itemName == "Cardboard" || itemName == "Plastic" || itemName == "Glass" || 
                 itemName == "Paper towel" || itemName == "Cutlery" || itemName == "Paper cups" || itemName == "Child toy" || itemName == "Collectible glass" || 
                 itemName == "Red Grape" || itemName == "White grape" || itemName == "Grape Juice" || itemName == "Grape jam" || itemName == "White wine" || itemName == "Red wine" || itemName == "Rosé" || 
                 itemName == "Strawberry" || itemName == "Orange" || itemName == "Appel" || itemName == "Milk" || itemName == "Egg" || itemName == "Wheat" || itemName == "Corn" || 
                 itemName == "Wheat flour" || itemName == "Corn flour" || itemName == "Strawberry juice" || itemName == "Orange juice" || itemName == "Appel juice")
        {
            // Both this list and the fallback only post a message, so nothing is removed.
            // Contains("Ore") and Contains("ingot") are case-sensitive substring matches.
            Notification.PostTicker("This item can't be consumed.", false, false);
        }
        else
        {
            Notification.PostTicker("This item can't be consumed.", false, false);
        }
    }

    /// <summary>
    /// The amount typed in goes straight to RemoveItem; text that is not a positive integer
    /// leaves the inventory and selection unchanged.
    /// </summary>
    private void DropItemPrompt(string itemName)
    {
        // Blocks inside GetUserInput until the keyboard closes. Text that TryParse rejects, or a
        // value of zero or less, leaves things unchanged.
        string input = GetUserInput("Quantity to remove:", "0");
        int amount;
        if (int.TryParse(input, out amount) && amount > 0)
        {
            // An amount at or above the stock removes the entry entirely. For example, holding 5
            // and typing 8 leaves -3, which RemoveItem deletes.
            RemoveItem(itemName, amount);
            selectedItem = null;
        }
    }

    // --- Méthodes publiques d'inventaire et sauvegarde ---
    public static void AddItem(string name, int amount)
    {
        // Merges into an existing entry or creates a new one, then rewrites the whole save file.
        if (Inventory.ContainsKey(name)) Inventory[name] += amount;
        else Inventory.Add(name, amount);
        SaveInventory();
    }

    public static void RemoveItem(string name, int amount)
    {
        // An unknown name changes nothing and does not touch the file.
        if (Inventory.ContainsKey(name))
        {
            Inventory[name] -= amount;
            // RemoveItem never leaves an entry at zero or below.
            if (Inventory[name] <= 0) Inventory.Remove(name);
            SaveInventory();
        }
    }

    private static void SaveInventory()
    {
        // Builds one "name:count" line per entry. WriteAllLines replaces the previous file
        // contents.
        List<string> lines = new List<string>();
        foreach (var kvp in Inventory)
            lines.Add($"{kvp.Key}:{kvp.Value}");
        File.WriteAllLines(SavePath, lines);
    }

    private void LoadInventory()
    {
        if (File.Exists(SavePath))
        {
            string[] lines = File.ReadAllLines(SavePath);
            foreach (string line in lines)
            {
                // A line must split into exactly two parts with a numeric count. A name containing
                // ':' or any malformed line is skipped.
                string[] parts = line.Split(':');
                if (parts.Length == 2 && int.TryParse(parts[1], out int amount))
                {
                    // The indexer assigns instead of adding, so a name that appears twice keeps
                    // the later count without throwing.
                    Inventory[parts[0]] = amount;
                }
            }
        }
    }

    // --- Méthodes utilitaires pour UI ---
    public static string GetUserInput(string windowTitle, string defaultText)
    {
        // The last argument caps the input length at 10 characters. The windowTitle parameter is
        // not passed to the native.
        Function.Call(Hash.DISPLAY_ONSCREEN_KEYBOARD, 1, "FMMC_KEY_TIP8", "", defaultText, "", "", "", 10);
        while (Function.Call<int>(Hash.UPDATE_ONSCREEN_KEYBOARD) == 0) Script.Yield();
        // The loop before this line calls Script.Yield until the keyboard reports a non-zero
        // state, letting the game keep running while the caller waits.
        return Function.Call<string>(Hash.GET_ONSCREEN_KEYBOARD_RESULT);
    }

    private void DrawRect(float x, float y, float width, float height, Color color)
    {
        // DRAW_RECT draws for the current frame only, so the UI has to be redrawn on every tick to
        // stay visible.
        Function.Call(Hash.DRAW_RECT, x, y, width, height, color.R, color.G, color.B, color.A);
    }

    private void DrawText(string text, float x, float y, float scale, Color color, bool centered = false)
    {
        // Font, scale, colour and centring are set before each text command, and the text is then
        // passed as one substring component under the "STRING" format.
        Function.Call(Hash.SET_TEXT_FONT, 0);
        Function.Call(Hash.SET_TEXT_SCALE, scale, scale);
        Function.Call(Hash.SET_TEXT_COLOUR, color.R, color.G, color.B, color.A);
        Function.Call(Hash.SET_TEXT_CENTRE, centered);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
        Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y);
    }
}
