/*
 * Runs a property-buying script in the game. Each tick, OnTick checks three flags in turn: placing
 * a door, inside a house, and menu open. Standing at the agency marker and pressing E opens a
 * mouse-driven tier menu. Clicking a tier starts placement mode, where pressing E buys a house at
 * the player's current position. The house is then saved to a text file and reloaded with a blip
 * at startup. At an owned door, E teleports the player to that tier's interior, and the interior's
 * exit marker teleports them back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

/// <summary>
/// A bought property. TierIndex selects entries in the script's tier arrays. HouseBlip is rebuilt
/// on purchase or load and is not written to the save file.
/// </summary>
public class OwnedHouse 
{ 
    public Vector3 DoorPosition { get; set; } 
    public int TierIndex { get; set; }
    public Blip HouseBlip { get; set; }
}

public class ImmobilierScript : Script
{
    /// <summary>
    /// Relative path to the save file, which holds one line per owned house.
    /// </summary>
    static string SavePath = "scripts\\ImmobilierSave.txt";
    /// <summary>
    /// The marker is drawn one unit below this point, and the menu prompt appears within 1.5 units
    /// of it.
    /// </summary>
    private Vector3 agencyLocation = new Vector3(-261.527f, -972.414f, 31.220f);
    private List<OwnedHouse> myHouses = new List<OwnedHouse>();
    
    private bool isMenuOpen = false;
    /// <summary>
    /// Set to -1 when no menu row is under the cursor; HandleMenuMouseInput recomputes it every
    /// frame the menu is open.
    /// </summary>
    private int hoveredTierIndex = -1;

    private bool isPlacingDoor = false;
    /// <summary>
    /// Holds a valid tier only while isPlacingDoor is true; it is reset to -1 on cancel or
    /// purchase.
    /// </summary>
    private int pendingTierIndex = -1;

    private bool isInsideHouse = false;
    /// <summary>
    /// The door position of the house entered last, used as the return point by ExitHouse.
    /// </summary>
    private Vector3 lastOutsidePosition = Vector3.Zero;
    /// <summary>
    /// Both the teleport destination on entry and the centre of the exit marker, so the player
    /// arrives already standing on the exit prompt.
    /// </summary>
    private Vector3 currentInteriorExit = Vector3.Zero;

    /// <summary>
    /// These arrays are parallel and indexed by tier: the menu loops over tierNames.Length and
    /// reads tierPrices with the same index, and interiorCoords is read with each house's
    /// TierIndex.
    /// </summary>
    private string[] tierNames = { "Low end", "Mid-range", "High end", "Luxury" };
    private int[] tierPrices = { 80000, 150000, 250000, 500000 };
    private Vector3[] interiorCoords = {
        new Vector3(266.14f, -1007.61f, -101.0f),
        new Vector3(346.6f, -1003.2f, -99.19f),
        new Vector3(-786.86f, 315.76f, 217.63f),
        new Vector3(373.6f, 423.5f, 145.9f)
    };

    Color yellowTheme = Color.FromArgb(255, 241, 196, 15);
    Color blackBg = Color.FromArgb(220, 0, 0, 0);

    /// <summary>
    /// Registers the per-frame handler, places the agency blip, then restores saved houses along
    /// with their blips.
    /// </summary>
    public ImmobilierScript()
    {
        Tick += OnTick;
        SetupAgencyBlip();
        LoadHouses();
    }

    private void SetupAgencyBlip()
    {
        Blip agencyBlip = World.CreateBlip(agencyLocation);
        agencyBlip.Sprite = BlipSprite.PropertyForSale;
        agencyBlip.Color = BlipColor.Yellow;
        agencyBlip.Name = "Real Estate Agent";
        agencyBlip.IsShortRange = true;
    }

    /// <summary>
    /// Placement mode takes priority and suppresses every other prompt. Otherwise the inside and
    /// outside branches are exclusive, and the menu is drawn last, only when it is open.
    /// </summary>
    private void OnTick(object sender, EventArgs e)
    {
        Ped player = Game.Player.Character;

        if (isPlacingDoor)
        {
            // The subtitle lasts 100 ms, so it stays visible only because it is re-posted every
            // tick.
            GTA.UI.Screen.ShowSubtitle($"~y~Purchasing Mode :~w~ Push ~g~E~w~ to choose this door ({tierPrices[pendingTierIndex]}$) or ~r~X~w~ to cancel.", 100);
            
            // Cancel is checked before confirm, so pressing both in the same frame cancels. The X
            // key is read as held, not just-pressed.
            if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.VehicleDuck) || Game.IsKeyPressed(Keys.X))
            {
                isPlacingDoor = false;
                pendingTierIndex = -1;
                GTA.UI.Notification.PostTicker("~r~Purchase canceled.", false, false);
            }
            else if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.Context))
            {
                // The door is wherever the player stands when E is pressed. If money is short, the
                // flags are left unchanged, so placement mode stays active for a retry or cancel.
                int price = tierPrices[pendingTierIndex];
                if (Game.Player.Money >= price)
                {
                    Game.Player.Money -= price;
                    Vector3 doorPos = player.Position; 
                    
                    OwnedHouse newHouse = new OwnedHouse { DoorPosition = doorPos, TierIndex = pendingTierIndex };
                    CreateHouseBlip(newHouse);
                    myHouses.Add(newHouse);
                    // The whole list is rewritten after each purchase.
                    SaveHouses();
                    
                    isPlacingDoor = false;
                    pendingTierIndex = -1;
                    GTA.UI.Notification.PostTicker("~g~Congratulations !~w~ You own a property " + tierNames[newHouse.TierIndex] + ".", false, false);
                }
                else
                {
                    GTA.UI.Notification.PostTicker("~r~You don't have enough money.", false, false);
                }
            }
        }
        else
        {
            if (!isInsideHouse)
            {
                // The agency marker and prompt are hidden while the menu is open.
                if (!isMenuOpen && player.Position.DistanceTo(agencyLocation) < 15f)
                {
                    World.DrawMarker(MarkerType.VerticalCylinder, agencyLocation - new Vector3(0,0,1), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1.0f), Color.FromArgb(120, 241, 196, 15));
                    
                    if (player.Position.DistanceTo(agencyLocation) < 1.5f)
                    {
                        GTA.UI.Screen.ShowSubtitle("Push ~y~E~w~ to view real estate listings.", 2500);
                        
                        if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.Context))
                        {
                            isMenuOpen = true;
                        }
                    }
                }

                if (!isMenuOpen)
                {
                    foreach (OwnedHouse house in myHouses)
                    {
                        if (player.Position.DistanceTo(house.DoorPosition) < 15f)
                        {
                            World.DrawMarker(MarkerType.VerticalCylinder, house.DoorPosition - new Vector3(0,0,1), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1.0f), Color.FromArgb(120, 46, 204, 113));
                            
                            if (player.Position.DistanceTo(house.DoorPosition) < 1.5f)
                            {
                                GTA.UI.Screen.ShowSubtitle("Push ~g~E~w~ to enter your home.", 2500);
                                if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.Context))
                                {
                                    EnterHouse(house);
                                    // Stops the loop so that a second nearby door can't also react
                                    // to the same press after the teleport.
                                    break; 
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                World.DrawMarker(MarkerType.VerticalCylinder, currentInteriorExit - new Vector3(0,0,1), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1.0f), Color.FromArgb(120, 231, 76, 60));
                
                if (player.Position.DistanceTo(currentInteriorExit) < 1.5f)
                {
                    GTA.UI.Screen.ShowSubtitle("Push ~r~E~w~ to go out.", 2500);
                    if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.Context))
                    {
                        ExitHouse();
                    }
                }
            }
            
            if (isMenuOpen)
            {
                // Player controls are disabled every frame while the menu is open, which is why
                // all input here is read through the disabled-control natives.
                GTA.Input.Controls.DisableAllControlActionsThisFrame(GTA.Input.ControlType.Player);
                Function.Call(Hash.SET_MOUSE_CURSOR_THIS_FRAME);

                DrawAgencyUI();
                HandleMenuMouseInput();
            }
        }
    }

    /// <summary>
    /// Precondition: house.TierIndex must index interiorCoords (0–3). Collision is requested at the
    /// destination before teleporting so the interior floor can load under the player.
    /// </summary>
    private void EnterHouse(OwnedHouse house)
    {
        Ped player = Game.Player.Character;
        lastOutsidePosition = house.DoorPosition;
        
        currentInteriorExit = interiorCoords[house.TierIndex];
        Function.Call(Hash.REQUEST_COLLISION_AT_COORD, currentInteriorExit.X, currentInteriorExit.Y, currentInteriorExit.Z);
        
        Function.Call(Hash.SET_ENTITY_COORDS_NO_OFFSET, player.Handle, currentInteriorExit.X, currentInteriorExit.Y, currentInteriorExit.Z, false, false, false);
        
        isInsideHouse = true;
        GTA.UI.Notification.PostTicker("~g~Welcome home !", false, false);
    }

    /// <summary>
    /// Returns the player to the stored door position; heading is not restored.
    /// </summary>
    private void ExitHouse()
    {
        Ped player = Game.Player.Character;
        
        Function.Call(Hash.REQUEST_COLLISION_AT_COORD, lastOutsidePosition.X, lastOutsidePosition.Y, lastOutsidePosition.Z);
        
        Function.Call(Hash.SET_ENTITY_COORDS_NO_OFFSET, player.Handle, lastOutsidePosition.X, lastOutsidePosition.Y, lastOutsidePosition.Z, false, false, false);
        
        isInsideHouse = false;
    }
    
    /// <summary>
    /// Coordinates are screen fractions from 0 to 1. The panel is centred at (0.5, 0.5) and spans x
    /// 0.325–0.675. Rows sit at y = 0.40, 0.46, 0.52 and 0.58, a formula HandleMenuMouseInput
    /// repeats for hit-testing.
    /// </summary>
    private void DrawAgencyUI()
    {
        DrawRect(0.5f, 0.5f, 0.35f, 0.5f, blackBg);
        DrawRect(0.5f, 0.25f, 0.35f, 0.008f, yellowTheme);
        DrawText("Real Estate Agent", 0.5f, 0.27f, 0.5f, yellowTheme, true);

        for (int i = 0; i < tierNames.Length; i++)
        {
            float yPos = 0.4f + (i * 0.06f);
            Color textColor = (hoveredTierIndex == i) ? yellowTheme : Color.White;
            DrawText($"{tierNames[i]} - ~g~{tierPrices[i]}$", 0.5f, yPos, 0.4f, textColor, true);
        }
        
        DrawText("Right click to EXIT", 0.5f, 0.68f, 0.3f, Color.Gray, true);
    }

    /// <summary>
    /// The cursor position is read as a 0–1 fraction of the screen. A right click closes the menu
    /// before any hover is computed. A row is hit for x in 0.35–0.65 and y from yPos−0.02 to
    /// yPos+0.03; for example, row 1 (yPos 0.46) covers 0.44–0.49. The 0.01 gaps between rows leave
    /// hoveredTierIndex at -1.
    /// </summary>
    private void HandleMenuMouseInput()
    {
        float mx = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, (int)GTA.Control.CursorX);
        float my = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, (int)GTA.Control.CursorY);

        bool leftClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.Attack) ||
                         Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.CursorAccept); 
        
        bool rightClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, (int)GTA.Control.Aim);   

        if (rightClick) 
        {
            isMenuOpen = false;
            return;
        }

        hoveredTierIndex = -1;
        for (int i = 0; i < tierNames.Length; i++)
        {
            float yPos = 0.4f + (i * 0.06f);
            if (mx >= 0.35f && mx <= 0.65f && my >= yPos - 0.02f && my <= yPos + 0.03f)
                hoveredTierIndex = i;
        }

        // Choosing a tier only enters placement mode; money is checked and taken later, when E is
        // pressed at the door.
        if (leftClick && hoveredTierIndex != -1)
        {
            isMenuOpen = false;
            pendingTierIndex = hoveredTierIndex;
            isPlacingDoor = true;
            GTA.UI.Notification.PostTicker("Go to the door of your future " + tierNames[pendingTierIndex] + " and confirm with E.", false, false);
        }
    }
    
    /// <summary>
    /// Used for both new and restored houses and stores the blip on the house.
    /// </summary>
    private void CreateHouseBlip(OwnedHouse house)
    {
        Blip targetBlip = World.CreateBlip(house.DoorPosition);
        targetBlip.Sprite = BlipSprite.Safehouse; 
        targetBlip.Color = BlipColor.Franklin;
        targetBlip.Name = "My property"; 
        targetBlip.IsShortRange = true; 
        house.HouseBlip = targetBlip; 
    }

    /// <summary>
    /// Writes one X|Y|Z|Tier line per house. Exceptions are caught and discarded, so a failed write
    /// shows no message.
    /// </summary>
    private void SaveHouses()
    {
        try
        {
            List<string> linesToSave = new List<string>();
            foreach (OwnedHouse house in myHouses)
            {
                // Floats are formatted with the current culture, and LoadHouses parses them the
                // same way. The '|' separator keeps a decimal comma from splitting fields.
                linesToSave.Add($"{house.DoorPosition.X}|{house.DoorPosition.Y}|{house.DoorPosition.Z}|{house.TierIndex}");
            }
            File.WriteAllLines(SavePath, linesToSave);
        }
        catch (Exception ex) { }
    }

    /// <summary>
    /// Appends to myHouses and is called once, from the constructor. Lines without exactly four
    /// fields, or with any field that fails to parse, are skipped.
    /// </summary>
    private void LoadHouses()
    {
        if (File.Exists(SavePath))
        {
            try
            {
                string[] lines = File.ReadAllLines(SavePath);
                foreach (string line in lines)
                {
                    string[] parts = line.Split('|');
                    if (parts.Length == 4)
                    {
                        float x, y, z;
                        int tierIndex;

                        bool parseX = float.TryParse(parts[0], out x);
                        bool parseY = float.TryParse(parts[1], out y);
                        bool parseZ = float.TryParse(parts[2], out z);
                        bool parseTier = int.TryParse(parts[3], out tierIndex);

                        if (parseX && parseY && parseZ && parseTier)
                        {
                            Vector3 doorPos = new Vector3(x, y, z);
                            OwnedHouse restoredHouse = new OwnedHouse { DoorPosition = doorPos, TierIndex = tierIndex };
                            CreateHouseBlip(restoredHouse);
                            myHouses.Add(restoredHouse);
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }
    }

    /// <summary>
    /// DRAW_RECT takes the centre point plus width and height, all as screen fractions.
    /// </summary>
    private void DrawRect(float x, float y, float width, float height, Color color)
    {
        Function.Call(Hash.DRAW_RECT, x, y, width, height, color.R, color.G, color.B, color.A);
    }

    /// <summary>
    /// The style natives affect only the next text command, so they are set again before every
    /// BEGIN/END pair. The "STRING" format with one substring component displays the given text
    /// as-is.
    /// </summary>
    private void DrawText(string text, float x, float y, float scale, Color color, bool centered)
    {
        Function.Call(Hash.SET_TEXT_FONT, 0);
        Function.Call(Hash.SET_TEXT_SCALE, scale, scale);
        Function.Call(Hash.SET_TEXT_COLOUR, color.R, color.G, color.B, color.A);
        Function.Call(Hash.SET_TEXT_CENTRE, centered);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
        Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y);
    }
}
