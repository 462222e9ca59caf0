/*
 * Runs a per-vehicle fuel system inside the game's script loop. Fuel is kept per trimmed license
 * plate in the static VehicleFuel dictionary, in the range 0 to 100. OnTick drains it while the
 * current vehicle moves and draws a speed readout and fuel gauge. It also lets the player fill the
 * tank for money at gas stations, or buy jerrycans at separate points. The dictionary is written
 * to a text file by SaveFuelData and read back once at construction; the static UseJerrican
 * refills a vehicle from outside this class through the same dictionary and save.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using GTA.Input;

/// <summary>
/// OnTick does all per-frame work; the fuel table, save path, save method and UseJerrican are
/// static so other scripts can reach them without an instance.
/// </summary>
public class VehiculeScript : Script
{
    // Base de données popur les véhicules compatible Rainbomizer
    public static Dictionary<string, float> VehicleFuel = new Dictionary<string, float>();
    /// <summary>
    /// Relative path; each line of the file has the form "plate:fuel".
    /// </summary>
    private static string SavePath = @"scripts\VehicleFuelSave.txt";

    /// <summary>
    /// Maps the characters of the pixel-art rows to colours; characters not in the map, such as
    /// spaces, are left undrawn.
    /// </summary>
    private Dictionary<char, Color> jerricanPalette;
    /// <summary>
    /// Game time in milliseconds of the last periodic save made while driving.
    /// </summary>
    private int lastSaveTime = 0;
    /// <summary>
    /// Both lists are filled once in SetupLocations and scanned every tick against the player's
    /// position.
    /// </summary>
    private List<Vector3> refuelLocations = new List<Vector3>();
    private List<Vector3> jerricanLocations = new List<Vector3>();

    /// <summary>
    /// Colour of the speed text.
    /// </summary>
    private Color mintGreen = Color.FromArgb(255, 152, 255, 152);
    /// <summary>
    /// Colour of the filled part of the fuel gauge.
    /// </summary>
    private Color fuelRed = Color.FromArgb(255, 231, 76, 60);

    public VehiculeScript()
    {
        // LoadFuelData runs last; any plate found in the file replaces an entry already in the
        // dictionary.
        Tick += OnTick;
        SetupLocations();
        SetupPalette();
        LoadFuelData();
    }

    private void SetupPalette()
    {
        // 'E' is the body of the can and 'C' is its cap.
        jerricanPalette = new Dictionary<char, Color>
        {
            { 'E', Color.FromArgb(255, 230, 100, 0) },  // Orange
            { 'C', Color.FromArgb(255, 180, 180, 180) } // Gris
        };
    }

    /// <summary>
    /// Only the gas stations get map blips; jerrycan points show up only as markers once the player
    /// is within 30 m.
    /// </summary>
    private void SetupLocations()
    {
        // Stations-services (Qté: 26)
        refuelLocations.Add(new Vector3(170.577f, -1563.202f, 29.271f));
        refuelLocations.Add(new Vector3(-67.285f, -1759.339f, 29.352f));
        refuelLocations.Add(new Vector3(267.161f, -1261.354f, 29.143f));
        refuelLocations.Add(new Vector3(-528.600f, -1211.924f, 18.185f));
        refuelLocations.Add(new Vector3(-316.495f, -1464.244f, 30.545f));
        refuelLocations.Add(new Vector3(-721.797f, -933.066f, 19.017f));
        refuelLocations.Add(new Vector3(-1430.882f, -280.867f, 46.208f));
        refuelLocations.Add(new Vector3(-2094.302f, -320.121f, 13.026f));
        refuelLocations.Add(new Vector3(622.833f, 263.769f, 103.089f));
        refuelLocations.Add(new Vector3(1208.688f, -1405.842f, 35.224f));
        refuelLocations.Add(new Vector3(1184.539f, -326.951f, 69.174f));
        refuelLocations.Add(new Vector3(821.357f, -1031.560f, 26.285f));
        refuelLocations.Add(new Vector3(-2557.931f, 2323.761f, 33.060f));
        refuelLocations.Add(new Vector3(262.471f, 2608.976f, 44.894f));
        refuelLocations.Add(new Vector3(52.528f, 2780.310f, 57.884f));
        refuelLocations.Add(new Vector3(2010.142f, 3774.172f, 32.181f));
        refuelLocations.Add(new Vector3(1786.996f, 3332.880f, 41.193f));
        refuelLocations.Add(new Vector3(1207.576f, 2663.919f, 37.810f));
        refuelLocations.Add(new Vector3(1043.079f, 2672.027f, 39.551f));
        refuelLocations.Add(new Vector3(2536.917f, 2594.053f, 37.945f));
        refuelLocations.Add(new Vector3(2583.504f, 358.579f, 108.457f));
        refuelLocations.Add(new Vector3(2678.966f, 3267.618f, 55.241f));
        refuelLocations.Add(new Vector3(1686.667f, 4930.297f, 42.079f));
        refuelLocations.Add(new Vector3(1707.347f, 6416.622f, 32.638f));
        refuelLocations.Add(new Vector3(182.031f, 6604.960f, 31.848f));
        refuelLocations.Add(new Vector3(-92.783f, 6424.080f, 31.486f));

        // Points pour acheter les jerrycans (Qté: 26)
        jerricanLocations.Add(new Vector3(169.893f, -1552.173f, 29.262f));
        jerricanLocations.Add(new Vector3(-51.963f, -1759.622f, 29.177f));
        jerricanLocations.Add(new Vector3(288.074f, -1261.948f, 29.441f));
        jerricanLocations.Add(new Vector3(-509.436f, -1216.017f, 18.479f));
        jerricanLocations.Add(new Vector3(-341.177f, -1483.707f, 30.663f));
        jerricanLocations.Add(new Vector3(-708.702f, -918.707f, 19.014f));
        jerricanLocations.Add(new Vector3(-1428.771f, -269.215f, 46.208f));
        jerricanLocations.Add(new Vector3(-2074.782f, -329.766f, 13.316f));
        jerricanLocations.Add(new Vector3(642.698f, 263.317f, 103.296f));
        jerricanLocations.Add(new Vector3(1167.947f, -323.383f, 69.286f));
        jerricanLocations.Add(new Vector3(1211.338f, -1389.711f, 35.377f));
        jerricanLocations.Add(new Vector3(818.049f, -1039.659f, 26.751f));
        jerricanLocations.Add(new Vector3(-2544.150f, 2316.945f, 33.216f));
        jerricanLocations.Add(new Vector3(249.012f, 2598.477f, 44.999f));
        jerricanLocations.Add(new Vector3(45.416f, 2787.992f, 57.878f));
        jerricanLocations.Add(new Vector3(2001.924f, 3779.288f, 32.181f));
        jerricanLocations.Add(new Vector3(1777.090f, 3327.811f, 41.433f));
        jerricanLocations.Add(new Vector3(1203.220f, 2655.400f, 37.852f));
        jerricanLocations.Add(new Vector3(1039.385f, 2665.215f, 39.551f));
        jerricanLocations.Add(new Vector3(2546.313f, 2583.098f, 37.945f));
        jerricanLocations.Add(new Vector3(2560.611f, 373.755f, 108.621f));
        jerricanLocations.Add(new Vector3(2674.670f, 3266.556f, 55.241f));
        jerricanLocations.Add(new Vector3(1696.223f, 4927.973f, 42.078f));
        jerricanLocations.Add(new Vector3(1683.802f, 6419.533f, 32.229f));
        jerricanLocations.Add(new Vector3(160.958f, 6635.658f, 31.596f));
        jerricanLocations.Add(new Vector3(-93.436f, 6410.599f, 31.640f));

        // Blip pour les stations-services
        foreach (var loc in refuelLocations)
        {
            // Short-range blips appear on the minimap only when the player is near them.
            Blip blip = World.CreateBlip(loc);
            blip.Sprite = BlipSprite.JerryCan;
            blip.Color = BlipColor.Red;
            blip.Name = "Gas station";
            blip.IsShortRange = true;
        }
    }

    /// <summary>
    /// Three independent steps each tick: consumption and HUD for the current vehicle, then the
    /// gas-station prompts, then the jerrycan-shop prompts.
    /// </summary>
    private void OnTick(object sender, EventArgs e)
    {
        Ped player = Game.Player.Character;

        // 📊 AFFICHAGE HUD & CONSOMMATION
        if (player.IsInVehicle())
        {
            Vehicle v = player.CurrentVehicle;
            // Bicycles get neither consumption nor the HUD.
            if (!v.Model.IsBicycle) // Pas d'essence pour les vélos
            {
                // Formatage de la plaque Rainbomizer
                string plate = v.Mods.LicensePlate.Trim();

                // Création du réservoir si la plaque est nouvelle
                if (!VehicleFuel.ContainsKey(plate))
                {
                    // A plate seen for the first time starts with a whole number from 40 to 99,
                    // since the upper bound of Next is exclusive, and is saved at once so the
                    // value survives even if the vehicle never moves.
                    VehicleFuel[plate] = new Random().Next(40, 100);
                    SaveFuelData();
                }

                float currentFuel = VehicleFuel[plate];
                // Speed is in metres per second.
                float currentSpeedMs = v.Speed;

                // Consommation réaliste dans le temps
                if (currentSpeedMs > 0.1f && v.IsEngineRunning)
                {
                    // For example, 20 m/s (72 km/h) over a 0.016 s frame is 0.32 m, or 0.00032 L,
                    // so a full tank of 100 lasts 100 km.
                    float distanceThisFrame = currentSpeedMs * Game.LastFrameTime; // Mètres parcourus ce tick
                    float litresConsumedThisFrame = (distanceThisFrame / 1000f) * 1f; // Calcul : 1L par km

                    currentFuel -= litresConsumedThisFrame;

                    // Moteur qui coupe à vide
                    if (currentFuel <= 0)
                    {
                        currentFuel = 0;
                        // Consumption only runs while the engine is on, so once the tank is empty
                        // the value stays at 0.
                        v.IsEngineRunning = false;
                    }

                    // Written back only while moving; a stopped vehicle keeps its stored value.
                    VehicleFuel[plate] = currentFuel;

                    // Sauvegarde régulière au lieu de chaque tick pour économiser le disque dur
                    if (Game.GameTime - lastSaveTime > 3000)
                    {
                        SaveFuelData();
                        lastSaveTime = Game.GameTime;
                    }
                }

                // Drawn every tick in a motorised vehicle, even when it is stopped.
                DrawHUD(currentSpeedMs, currentFuel);
            }
        }

        // ⛽ INTERACTION STATIONS-SERVICES
        foreach (var loc in refuelLocations)
        {
            // Markers appear within 30 m; the fill prompt needs the player within 2 m.
            if (player.Position.DistanceTo(loc) < 30f)
            {
                // The marker is lowered by 1 so it sits near the ground rather than at the point's
                // height.
                World.DrawMarker(MarkerType.VerticalCylinder, loc - new Vector3(0, 0, 1), Vector3.Zero, Vector3.Zero, new Vector3(2f, 2f, 1f), Color.FromArgb(100, 255, 0, 0));

                if (player.Position.DistanceTo(loc) < 2f)
                {
                    if (player.IsInVehicle())
                    {
                        string plate = player.CurrentVehicle.Mods.LicensePlate.Trim();
                        // An unknown plate counts as full, so no fill is offered for it.
                        float fuel = VehicleFuel.ContainsKey(plate) ? VehicleFuel[plate] : 100f;
                        // The cast truncates: fuel 37.6 gives 100 - 37 = 63 needed and a cost of
                        // 126$; fuel 99.5 still needs 1 and costs 2$.
                        int fuelNeeded = 100 - (int)fuel;

                        if (fuelNeeded > 0)
                        {
                            int cost = fuelNeeded * 2;
                            Screen.ShowSubtitle($"Push ~y~E~w~ to refuel (~g~{cost}$~w~)");

                            // The press is read every tick while in range, and "just pressed"
                            // makes one press trigger one fill.
                            if (Controls.IsDisabledControlJustPressed(ControlType.PlayerControl, ControlAction.Context)) // Touche E
                            {
                                if (Game.Player.Money >= cost)
                                {
                                    Game.Player.Money -= cost;
                                    // The tank is set to exactly 100 whatever fraction was left.
                                    VehicleFuel[plate] = 100f;
                                    SaveFuelData();
                                    Notification.PostTicker($"~g~Full tank of gas for {cost}$.", false, false);
                                }
                                else
                                {
                                    Notification.PostTicker("~r~You don't have enough money.", false, false);
                                }
                            }
                        }
                        else
                        {
                            Screen.ShowSubtitle("~g~Your tank is already full.");
                        }
                    }
                    else
                    {
                        // The prompt only tells the player to get in; nothing else happens on
                        // foot.
                        Screen.ShowSubtitle("You must be in a vehicle to refuel.");
                    }
                }
            }
        }

        // 🛍️ INTERACTION LIEUX DE VENTE DE JERRYCANS (Carte)
        foreach (var loc in jerricanLocations)
        {
            // Shops work on foot, with markers within 30 m and the buy prompt within 1.5 m; the
            // price is a fixed 500$.
            if (player.Position.DistanceTo(loc) < 30f)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, loc - new Vector3(0, 0, 1), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1f), Color.FromArgb(100, 255, 150, 0));

                if (player.Position.DistanceTo(loc) < 1.5f)
                {
                    Screen.ShowSubtitle("Push ~y~E~w~ To buy a jerrycan (~g~500$~w~)");

                    if (Controls.IsDisabledControlJustPressed(ControlType.PlayerControl, ControlAction.Context))
                    {
                        if (Game.Player.Money >= 500)
                        {
                            Game.Player.Money -= 500;
                            // Adds one Jerrycan through InventoryScript; its use later goes
                            // through UseJerrican.
                            InventoryScript.AddItem("Jerrycan", 1);
                            Notification.PostTicker("~g~Jerrycan bought !", false, false);
                        }
                        else
                        {
                            Notification.PostTicker("~r~You don't have enough money.", false, false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Positions and sizes are screen fractions from 0 to 1, and DRAW_RECT takes a rectangle's
    /// centre, width and height.
    /// </summary>
    private void DrawHUD(float speedMs, float currentFuel)
    {
        // Affichage de la vitesse en KMH
        int kmh = (int)(speedMs * 3.6f);
        DrawText($"{kmh} KM/H", 0.5f, 0.92f, 0.45f, mintGreen, true);

        // ⬛ JAUGE D'ESSENCE PARFAITEMENT SYNCHRONISÉE AVEC L'INVENTAIRE
        float barWidth = 0.090f;
        // The gauge is centred at (0.5, 0.965), spanning x 0.455 to 0.545.
        float barHeight = 0.008f;

        // Synchronisation parfaite sur les mêmes coordonnées X et Y que ton inventaire
        float centerX = 0.5f;
        float centerY = 0.965f;

        // 1. Pixel Art de la Jerrycan HD identique à ton inventaire (CC en haut + EEEE en bas)
        string[] jerricanPixels = {
            "  CC  ",
            " EEEE ",
            " E  E ",
            "EEEEEE",
            "E EE E",
            "EEEEEE"
        };

        // Calcul mathématique exact des pixels pour rester net
        float pixelHeight = barHeight / 6f;
        // Six rows fill the bar's height, so each pixel is about 0.00133 high and 0.00075 wide,
        // making the six-column icon about 0.0045 wide.
        float pixelWidth = pixelHeight / 1.77f;

        // On place l'image pixel-art juste à gauche de la jauge
        float startX = centerX - (barWidth / 2f) - 0.012f;
        // The icon's top lines up with the bar's top at 0.961, and its six rows end at the bar's
        // bottom.
        float startY = centerY - (barHeight / 2f);

        // Affichage des pixels HD de la jerrycan
        DrawPixelArt(startX, startY, jerricanPixels, jerricanPalette, pixelWidth, pixelHeight);

        // 2. Fond de la jauge d'essence (gris transparent)
        Function.Call(Hash.DRAW_RECT, centerX, centerY, barWidth, barHeight, 50, 50, 50, 200);

        // 3. Remplissage de l'essence accordéon sur la droite
        float fuelPercentage = currentFuel / 100f;
        // Fuel is read as a value from 0 to 100: at 50 the fill is 0.045 wide.
        float fuelWidth = barWidth * fuelPercentage;

        // Calcul du centrage horizontal du remplissage rouge pour partir de la gauche
        float fuelCenterX = centerX - (barWidth / 2f) + (fuelWidth / 2f);

        // Drawn after the grey background so it appears on top; with a 0.045 width its centre is
        // 0.5 - 0.045 + 0.0225 = 0.4775, which keeps its left edge at 0.455.
        Function.Call(Hash.DRAW_RECT, fuelCenterX, centerY, fuelWidth, barHeight, fuelRed.R, fuelRed.G, fuelRed.B, 255);

        // Texte des pourcentages d'essence toujours affiché à droite
        DrawText($"{(int)currentFuel}%", centerX + (barWidth / 2f) + 0.005f, centerY - 0.012f, 0.22f, Color.White, false);
    }

    /// <summary>
    /// Draws each palette character as one rectangle, going row by row from the top and column by
    /// column from the left.
    /// </summary>
    private void DrawPixelArt(float startX, float startY, string[] pixels, Dictionary<char, Color> palette, float pW, float pH)
    {
        for (int y = 0; y < pixels.Length; y++)
        {
            for (int x = 0; x < pixels[y].Length; x++)
            {
                char colorChar = pixels[y][x];

                if (palette.ContainsKey(colorChar))
                {
                    Color c = palette[colorChar];
                    // Adds half a pixel because DRAW_RECT places a rectangle by its centre.
                    float centerX = startX + (x * pW) + (pW / 2f);
                    float centerY = startY + (y * pH) + (pH / 2f);
                    Function.Call(Hash.DRAW_RECT, centerX, centerY, pW, pH, c.R, c.G, c.B, c.A);
                }
            }
        }
    }
    /// <summary>
    /// Rewrites the whole file from the dictionary each time; any exception is swallowed, so a
    /// failed write skips only that save.
    /// </summary>
    private static void SaveFuelData()
    {
        try
        {
            List<string> lines = new List<string>();
            // Values are formatted with the current culture, and LoadFuelData parses them with the
            // same culture.
            foreach (var kvp in VehicleFuel) lines.Add($"{kvp.Key}:{kvp.Value}");
            File.WriteAllLines(SavePath, lines);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Called once from the constructor; a missing file leaves the dictionary as it is, and read
    /// errors are swallowed.
    /// </summary>
    private void LoadFuelData()
    {
        if (File.Exists(SavePath))
        {
            try
            {
                var lines = File.ReadAllLines(SavePath);
                foreach (var line in lines)
                {
                    // Only lines that split into exactly two parts are used, so a plate containing
                    // ':' is not read back; lines with values that do not parse are skipped.
                    var parts = line.Split(':');
                    if (parts.Length == 2 && float.TryParse(parts[1], out float f)) VehicleFuel[parts[0]] = f;
                }
            }
            catch (Exception) { }
        }
    }

    // 🔋 RECHARGE VIA LE JERRYCAN DEPUIS L'INVENTAIRE
    public static bool UseJerrican()
    {
        // Returns true only when a tank was refilled, so the caller can tell a use apart from a
        // refusal.
        Ped player = Game.Player.Character;
        // Uses the player's own vehicle, otherwise the closest vehicle within 5 m.
        Vehicle v = player.IsInVehicle() ? player.CurrentVehicle : World.GetClosestVehicle(player.Position, 5f);

        if (v != null)
        {
            string plate = v.Mods.LicensePlate.Trim();
            // A plate not in the dictionary counts as empty, so the refill always goes ahead for
            // it.
            float current = VehicleFuel.ContainsKey(plate) ? VehicleFuel[plate] : 0;
            if (current >= 100f)
            {
                Notification.PostTicker("~y~The tank is already full.", false, false);
                return false;
            }
            VehicleFuel[plate] = 100f;
            SaveFuelData();
            Notification.PostTicker("~g~The tank was refilled with the jerrycan !", false, false);
            return true;
        }
        else
        {
            Notification.PostTicker("~r~No vehicles nearby.", false, false);
            return false;
        }
    }

    /// <summary>
    /// The font, scale, colour and centring settings must come before the BEGIN/END text commands,
    /// which draw the string at (x, y); with centred set, x is the middle of the text.
    /// </summary>
    private void DrawText(string text, float x, float y, float scale, Color color, bool centered)
    {
        Function.Call(Hash.SET_TEXT_FONT, 4);
        Function.Call(Hash.SET_TEXT_SCALE, scale, scale);
        Function.Call(Hash.SET_TEXT_COLOUR, color.R, color.G, color.B, color.A);
        Function.Call(Hash.SET_TEXT_CENTRE, centered);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
        Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y);
    }
}
