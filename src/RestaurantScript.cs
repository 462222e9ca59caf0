/*
 * Keeps two hunger and thirst meters (Faim, Soif) that drop by one point each per minute of game
 * timer, saves them to a text file beside the assembly, and draws them as bars with pixel-art
 * icons at the bottom right. It also marks a fast food stand where the player can open a
 * mouse-driven menu and buy items at a flat price, which are added through InventoryScript. The
 * constructor hooks OnTick and loads the saved meters. Each tick then decays and draws the meters
 * before handling the stand. While the menu is open, DrawRestaurantUI reads hoveredItem before
 * HandleMouseInput updates it, so the highlight follows the cursor one frame behind.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using GTA.Input;

public class RestaurantScript : Script
{
    // --- NOUVELLES VARIABLES DE BESOINS (STATIQUES POUR NEQUIPER) ---
    public static float Faim = 100.0f;
    public static float Soif = 100.0f;

    // Chemin de sauvegarde
    private static string SavePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "NeedsSave.txt");

    // --- VARIABLES DU RESTAURANT ---
    private int lastMinuteTime;
    private Blip restBlip;
    /// <summary>
    /// Maps each pixel-art character to a colour. Characters missing from a palette, such as
    /// spaces, are not drawn. 'B' is brown-white here but blue in eauPalette.
    /// </summary>
    private Dictionary<char, Color> pouletPalette;
    private Dictionary<char, Color> eauPalette;

    private Vector3 restLocation = new Vector3(97.703f, 283.916f, 109.976f);
    private bool isMenuOpen = false;
    private string hoveredItem = null;

    // Listes logiques et palettes de couleurs
    private string[] menuItems = { "Burger", "Tacos", "Nuggets", "Cola", "Orange Soda", "Water" }; // Tu peux renommer les items ici
    /// <summary>
    /// Same price for every item. Three of anything cost 3 * 200 = 600.
    /// </summary>
    private int itemPrice = 200;

    private Color orange = Color.FromArgb(255, 200, 100, 0);
    private Color blue = Color.FromArgb(255, 0, 150, 255);
    private Color blackBg = Color.FromArgb(220, 0, 0, 0);

    public RestaurantScript()
    {
        Tick += OnTick;
        lastMinuteTime = Game.GameTime;
        SetupBlip();
        SetupPalettes();
        LoadNeeds();
    }
    


    private void SetupBlip()
    {
        restBlip = World.CreateBlip(restLocation);
        restBlip.Sprite = BlipSprite.Store;
        restBlip.Color = BlipColor.Orange;
        restBlip.Name = "Fast Food";
        restBlip.IsShortRange = true;
    }

    private void SetupPalettes()
    {
        // Palette pour le Poulet Frites
        pouletPalette = new Dictionary<char, Color>
    {
        { 'M', Color.FromArgb(255,180,100,30) }, // Marron
        { 'B', Color.FromArgb(255,240,240,240) }  // Blanc
    };

        // Palette pour la Boisson
        eauPalette = new Dictionary<char, Color>
    {
        { 'C', Color.FromArgb(255,150,150,150) }, // Gris
        { 'B', Color.FromArgb(255,50,180,255) },  // Bleu
        { 'W', Color.FromArgb(255,220,240,255) }  // Glace (Blanc)
    };
    }

    private void OnTick(object sender, EventArgs e)
    {
        // 1. DURÉE DE VIE DES BESOINS (1 point par minute)
        UpdateNeeds();

        // 2. DESSINER LE HUD
        DrawHUD();

        Ped player = Game.Player.Character;

        // 3. Logique des markers
        if (!isMenuOpen && player.Position.DistanceTo(restLocation) < 20.0f)
        {
            // Shown only within 20 m and while the menu is closed. The order prompt appears only
            // within 1.5 m.
            World.DrawMarker(MarkerType.VerticalCylinder, restLocation - new Vector3(0f, 0f, 1.0f),
                Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1.0f), Color.FromArgb(150, 255, 165, 0));

            if (player.Position.DistanceTo(restLocation) < 1.5f)
            {
                Screen.ShowSubtitle("Push ~y~E~w~ to order.", 2500);
                if (Controls.IsDisabledControlJustPressed(ControlType.Player, ControlAction.Context)) // Code 51 = Touche E
                {
                    isMenuOpen = true;

                }
            }
        }

        // 4. Dessiner le menu si ouvert
        if (isMenuOpen)
        {
            // Has to be repeated every frame while the menu is open. It stops clicks and keys from
            // moving or shooting the player.
            Controls.DisableAllControlActionsThisFrame(ControlType.Player);
            Function.Call(Hash.SET_MOUSE_CURSOR_THIS_FRAME);
            DrawRestaurantUI();
            HandleMouseInput();
        }
    }

    // --- LOGIQUE DES BESOINS ---
    private void UpdateNeeds()
    {
        if (Game.GameTime - lastMinuteTime >= 60000)
        {
            // Clamped at 0, so a meter stays at zero once empty. After each drop the new values
            // are written to disk.
            Faim = Math.Max(0.0f, Faim - 1.0f);
            Soif = Math.Max(0.0f, Soif - 1.0f);
            lastMinuteTime = Game.GameTime;
            SaveNeeds();
        }
    }
    /// <summary>
    /// Capped at 100 and saved at once, e.g. Faim 95 + 10 gives 100.
    /// </summary>
    public static void Manger(float quantite) { Faim = Math.Min(100.0f, Faim + quantite); SaveNeeds(); }
    public static void Boire(float quantite) { Soif = Math.Min(100.0f, Soif + quantite); SaveNeeds(); }

    private static void SaveNeeds()
    {
        // Writes "Faim:Soif" in invariant culture, e.g. "87:42", so LoadNeeds can split on ':'
        // whatever the system locale. Write errors are ignored.
        try { File.WriteAllText(SavePath, Faim.ToString(System.Globalization.CultureInfo.InvariantCulture) + ":" + Soif.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        catch (Exception) { }
    }
    private void LoadNeeds()
    {
        if (File.Exists(SavePath))
        {
            try
            {
                string c = File.ReadAllText(SavePath);
                string[] p = c.Split(':');
                // Each half is parsed on its own. A half that fails to parse leaves that meter at
                // its current value.
                if (p.Length == 2)
                {
                    float f, s;
                    if (float.TryParse(p[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f)) Faim = f;
                    if (float.TryParse(p[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out s)) Soif = s;
                }
            }
            catch (Exception) { Faim = 100f; Soif = 100f; }
        }
    }
    // --- RENDU DES BARRES HUD (En Bas à Droite) ---
    private void DrawHUD()
    {
        string[] pouletPixels = {
        "  MMM ",
        " MMMM ",
        " MMMM ",
        "  MM  ",
        "  BB  ",
        " BB   "
    };

        // GLACE (6x6)
        string[] eauPixels = {
        "  CC  ",
        " BBBB ",
        " BWWB ",
        " BWWB ",
        " BBBB ",
        " BBBB "
    };

        // Dessin du Poulet Frites en haut
        DrawPixelArt(0.81f, 0.880f, pouletPixels, pouletPalette);

        // Barre de Faim (Orange)
        DrawRect(0.89f, 0.887f, 0.10f, 0.015f, Color.FromArgb(100, 0, 0, 0)); // Fond gris transparent
        // The fill keeps its left edge at 0.84, the left edge of the background. For Faim 50 the
        // width is 0.05 and the centre is 0.865, so it spans 0.84 to 0.89.
        DrawRect(0.84f + (0.05f * (Faim / 100f)), 0.887f, 0.10f * (Faim / 100f), 0.015f, orange);
        // The cast truncates, so 99.6 shows as 99%.
        DrawText($"{(int)Faim}%", 0.96f, 0.875f, 0.30f, Color.White);


        // Dessin de la Glace à partager (Boisson) en haut, en dessous
        DrawPixelArt(0.81f, 0.910f, eauPixels, eauPalette);

        // Barre de Soif (Bleu)
        DrawRect(0.89f, 0.917f, 0.10f, 0.015f, Color.FromArgb(100, 0, 0, 0)); // Fond gris transparent
        DrawRect(0.84f + (0.05f * (Soif / 100f)), 0.917f, 0.10f * (Soif / 100f), 0.015f, blue);
        DrawText($"{(int)Soif}%", 0.96f, 0.905f, 0.30f, Color.White);
    }
    private void DrawPixelArt(float startX, float startY, string[] pixels, Dictionary<char, Color> palette)
    {
        // The size of one cell as a screen fraction. A 6x6 grid covers 0.012 by 0.021.
        float pW = 0.002f;
        float pH = 0.0035f;

        for (int i = 0; i < pixels.Length; i++)
        {
            for (int j = 0; j < pixels[i].Length; j++)
            {
                char c = pixels[i][j];
                if (palette.ContainsKey(c))
                {
                    Color col = palette[c];
                    // DRAW_RECT takes a centre point, so startX and startY are the centre of the
                    // top-left cell. Column j moves right and row i moves down.
                    Function.Call(Hash.DRAW_RECT, startX + (j * pW), startY + (i * pH), pW, pH, col.R, col.G, col.B, col.A);
                }
            }
        }
    }

    private void DrawRestaurantUI()
    {
        // The panel spans 0.35 to 0.65 across, which matches the hit box width in
        // HandleMouseInput, and 0.25 to 0.75 down. The orange strip sits on its top edge.
        DrawRect(0.5f, 0.5f, 0.3f, 0.5f, blackBg);
        DrawRect(0.5f, 0.25f, 0.3f, 0.01f, orange);
        DrawText("Fast food", 0.5f, 0.28f, 0.6f, orange, true);

        for (int i = 0; i < menuItems.Length; i++)
        {
            // Must stay in step with the same formula in HandleMouseInput, or the clicks will miss
            // the drawn rows.
            float startY = 0.40f + (i * 0.05f);
            Color col = (hoveredItem == menuItems[i]) ? orange : Color.White;
            DrawText($"{menuItems[i]} - {itemPrice}$", 0.5f, startY, 0.4f, col, true);
        }
        DrawText("Right click to EXIT", 0.5f, 0.70f, 0.3f, Color.Gray, true);
    }

    // --- INPUTS GÉRANT LA SOURIS ET LE CLAVIER ---
    private void HandleMouseInput()
    {
        float cursorX = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 239);
        float cursorY = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 240);

        hoveredItem = null;
        for (int i = 0; i < menuItems.Length; i++)
        {
            float startY = 0.40f + (i * 0.05f);
            // Hitbox Largeur (0.35f à 0.65f)
            if (cursorX >= 0.35f && cursorX <= 0.65f && cursorY >= (startY - 0.02f) && cursorY <= (startY + 0.03f))
            {
                hoveredItem = menuItems[i];
            }
        }

        // Clic gauche (Code 24 = LMB, Code 237 = K_LBTN)
        bool clicGauche = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 24) ||
                          Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 237);

        // Clic droit pour fermer (Code 25)
        bool clicDroit = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 25);

        // Right click is checked first, so it closes the menu even if a left click lands in the
        // same frame.
        if (clicDroit)
        {
            isMenuOpen = false;
        }
        else if (clicGauche && hoveredItem != null)
        {
            // C'est ici qu'on appelle le code de ton coéquipier !
            BuyPrompt(hoveredItem);
        }
    }

    private void BuyPrompt(string itemName)
    {
        // Appel de la saisie clavier de l'inventaire
        string res = InventoryScript.GetUserInput("How many ?", "1");

        int qty;
        // An empty, non-numeric or zero-or-less answer cancels the purchase silently. The total
        // is worked out in long, so a very large quantity cannot wrap around.
        if (int.TryParse(res, out qty) && qty > 0)
        {
            long total = (long)qty * itemPrice;
            // (int)total cannot overflow here, because total is at most Money, which is an int.
            // The menu stays open after a purchase.
            if (Game.Player.Money >= total)
            {
                Game.Player.Money -= (int)total;
                InventoryScript.AddItem(itemName, qty);
                GTA.UI.Notification.PostTicker($"~g~Succes:~w~You bought {qty}x {itemName}.", false, false);
            }
            else
            {
                GTA.UI.Notification.PostTicker("~r~You don't have enough money.", false, false);
            }
        }
    }

    // --- HELPERS DE RENDU ---
    private void DrawRect(float x, float y, float width, float height, Color color)
    {
        Function.Call(Hash.DRAW_RECT, x, y, width, height, color.R, color.G, color.B, color.A);
    }

    // --- HELPERS DE RENDU ---
    private void DrawText(string text, float x, float y, float scale, Color color, bool centered = false)
    {
        // The style calls must come before BEGIN_TEXT_COMMAND_DISPLAY_TEXT and apply only to this
        // one draw. When centered is true, x is the centre of the text.
        Function.Call(Hash.SET_TEXT_FONT, 0);
        Function.Call(Hash.SET_TEXT_SCALE, scale, scale);
        Function.Call(Hash.SET_TEXT_COLOUR, color.R, color.G, color.B, color.A);
        Function.Call(Hash.SET_TEXT_CENTRE, centered);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
        Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y);
    }
}
