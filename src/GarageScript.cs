/*
 * Runs the public car parks and the impound as mouse-driven menus and saves the player's stored
 * vehicles to a text file. Each tick, OnTick either watches for the player entering a zone or,
 * once a menu is open, draws it and passes the frame's mouse input to HandleMouseInput. Clicks
 * there store the current vehicle, spawn a saved one, delete one or buy one back from the impound.
 * All of these change the shared static MyVehicles list and then write it to disk through
 * SaveVehicles. The draw methods and HandleMouseInput must use the same list, row spacing and hit
 * boxes so that a click lands on the row that was drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using GTA.Input;

public class GarageScript : Script
{
    /// <summary>
    /// The one in-memory list that every menu reads. Its order is the order written to and read
    /// from the save file, and garage rows index straight into it.
    /// </summary>
    public static List<SavedVehicle> MyVehicles = new List<SavedVehicle>();
    /// <summary>
    /// Relative path. It holds one line per vehicle in the format that SaveVehicles builds.
    /// </summary>
    private static string SavePath = @"scripts\GarageSave.txt";

    /// <summary>
    /// Set when a menu opens, from the zone the player is standing in. A vehicle taken out from
    /// that menu later spawns at this position and heading.
    /// </summary>
    private Vector3 currentInteractPos;
    private float currentInteractHeading;

    private List<ParkingZone> garageLocations = new List<ParkingZone>();
    private Vector3 impoundLocation = new Vector3(404.401f, -1642.118f, 29.292f);
    private float impoundHeading = 227.468f;

    /// <summary>
    /// OnTick opens a menu only while both flags are false, so at most one of them is set.
    /// HandleMouseInput clears them.
    /// </summary>
    private bool isGarageOpen = false;
    private bool isImpoundOpen = false;

    /// <summary>
    /// selectedVehicle drives the side panel. hoveredVehicle and hoverStoreCurrent are reset and
    /// recomputed in HandleMouseInput, which runs after the draw calls, so the highlight drawn on a
    /// frame comes from the previous frame's cursor.
    /// </summary>
    private SavedVehicle selectedVehicle = null;
    private SavedVehicle hoveredVehicle = null;
    private bool hoverStoreCurrent = false;

    /// <summary>
    /// scrollIndex is the index of the first visible row in the current list. HandleMouseInput
    /// keeps it within 0 to max(0, count - maxVisible).
    /// </summary>
    private int scrollIndex = 0;
    private bool isDraggingScroll = false;
    private int maxVisible = 8;

    private Color mintGreen = Color.FromArgb(255, 152, 255, 152);
    private Color redImpound = Color.FromArgb(255, 231, 76, 60);
    private Color hoverGreen = Color.FromArgb(255, 200, 255, 200);
    private Color blackBg = Color.FromArgb(220, 0, 0, 0);

    public GarageScript()
    {
        // The tick handler is registered first, then the blips are created once, then the saved
        // vehicles are appended from the file.
        this.Tick += OnTick;
        SetupLocations();
        LoadVehicles();
    }

    private void SetupLocations()
    {
        garageLocations.Add(new ParkingZone(new Vector3(229.042f, -800.278f, 30.581f), 164.046f));
        garageLocations.Add(new ParkingZone(new Vector3(-316.585f, -890.289f, 31.074f), 256.805f));
        garageLocations.Add(new ParkingZone(new Vector3(-924.968f, -159.701f, 41.881f), 119.298f));
        garageLocations.Add(new ParkingZone(new Vector3(-1193.010f, -1492.148f, 4.380f), 217.549f));
        garageLocations.Add(new ParkingZone(new Vector3(903.103f, -47.896f, 78.764f), 146.900f));
        garageLocations.Add(new ParkingZone(new Vector3(759.099f, -2958.641f, 5.801f), 178.928f));
        garageLocations.Add(new ParkingZone(new Vector3(-1038.557f, -2667.83f, 13.831f), 237.291f));
        garageLocations.Add(new ParkingZone(new Vector3(-199.913f, -1979.332f, 27.62f), 178.312f));
        garageLocations.Add(new ParkingZone(new Vector3(738.765f, -2018.404f, 29.292f), 259.809f));
        garageLocations.Add(new ParkingZone(new Vector3(2576.662f, 447.41f, 108.456f), 94.208f));
        garageLocations.Add(new ParkingZone(new Vector3(2544.728f, 2619.3f, 37.945f), 289.901f));
        garageLocations.Add(new ParkingZone(new Vector3(1121.604f, 2656.299f, 37.997f), 271.328f));
        garageLocations.Add(new ParkingZone(new Vector3(1505.016f, 3748.36f, 34.108f), 305.215f));
        garageLocations.Add(new ParkingZone(new Vector3(1704.083f, 4801.657f, 41.772f), 100.484f));
        garageLocations.Add(new ParkingZone(new Vector3(141.262f, 6594.082f, 31.847f), 221.7f));
        garageLocations.Add(new ParkingZone(new Vector3(-1896.575f, 2012.083f, 141.358f), 248.062f));
        garageLocations.Add(new ParkingZone(new Vector3(-1629.267f, -881.085f, 9.169f), 235.579f));
        garageLocations.Add(new ParkingZone(new Vector3(-454.751f, -2799.387f, 6.000f), 51.048f));

        // Each zone gets a short-range blip, so it shows on the map only near the player.
        foreach (var spot in garageLocations)
        {
            var blip = World.CreateBlip(spot.Position);
            blip.Sprite = BlipSprite.Garage;
            blip.Color = BlipColor.Green;
            blip.Name = "Public Carparc";
            blip.IsShortRange = true;
        }

        var imBlip = World.CreateBlip(impoundLocation);
        imBlip.Sprite = BlipSprite.TowTruck;
        imBlip.Color = BlipColor.Red;
        imBlip.Name = "Impound";
        imBlip.IsShortRange = true;
    }

    private void OnTick(object sender, EventArgs e)
    {
        Ped player = Game.Player.Character;

        // Zones are checked only while no menu is open, so markers and prompts disappear during a
        // menu and a second menu cannot open over the first.
        if (!isGarageOpen && !isImpoundOpen)
        {
            foreach (var spot in garageLocations)
            {
                // The marker is drawn within 30 units, and the prompt and E key are handled only
                // within 2.5 units. Opening a menu resets the selection and the scrolling.
                if (player.Position.DistanceTo(spot.Position) < 30.0f)
                {
                    World.DrawMarker(MarkerType.VerticalCylinder, spot.Position - new Vector3(0, 0, 1), Vector3.Zero, Vector3.Zero, new Vector3(3.0f, 3.0f, 1.0f), Color.FromArgb(100, 152, 255, 152));
                    if (player.Position.DistanceTo(spot.Position) < 2.5f)
                    {
                        Screen.ShowSubtitle("Push ~y~E~w~ to open the carparc.", 2500);
                        if (Controls.IsDisabledControlJustPressed(ControlType.Player, ControlAction.Context))
                        {
                            currentInteractPos = spot.Position;
                            currentInteractHeading = spot.Heading;
                            isGarageOpen = true;
                            selectedVehicle = null;
                            scrollIndex = 0;
                            isDraggingScroll = false;
                        }
                    }
                }
            }

            // The impound works the same way with a tighter 1.5-unit radius and a smaller red
            // marker.
            if (player.Position.DistanceTo(impoundLocation) < 30.0f)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, impoundLocation - new Vector3(0, 0, 1), Vector3.Zero, Vector3.Zero, new Vector3(2.0f, 2.0f, 1.0f), Color.FromArgb(100, 231, 76, 60));
                if (player.Position.DistanceTo(impoundLocation) < 1.5f)
                {
                    Screen.ShowSubtitle("Push ~y~E~w~ to open the impound.", 2500);
                    if (Controls.IsDisabledControlJustPressed(ControlType.Player, ControlAction.Context))
                    {
                        currentInteractPos = impoundLocation;
                        currentInteractHeading = impoundHeading;
                        isImpoundOpen = true;
                        selectedVehicle = null;
                        scrollIndex = 0;
                        isDraggingScroll = false;
                    }
                }
            }
        }

        if (isGarageOpen || isImpoundOpen)
        {
            // Disabling controls and showing the cursor last only for one frame, so both are
            // repeated on every tick while a menu is open. Drawing comes before input, which is
            // why hover colours lag by one frame.
            Controls.DisableAllControlActionsThisFrame(ControlType.Player);
            Function.Call(Hash.SET_MOUSE_CURSOR_ACTIVE_THIS_FRAME);

            if (isGarageOpen) DrawGarageUI();
            else DrawImpoundUI();

            HandleMouseInput();
        }
    }

    private void DrawGarageUI()
    {
        DrawRect(0.5f, 0.5f, 0.4f, 0.6f, blackBg);
        DrawRect(0.5f, 0.2f, 0.4f, 0.01f, mintGreen);
        DrawRect(0.5f, 0.8f, 0.4f, 0.01f, mintGreen);
        DrawRect(0.3f, 0.5f, 0.01f, 0.6f, mintGreen);
        DrawRect(0.7f, 0.5f, 0.01f, 0.6f, mintGreen);

        DrawText("Public carparc", 0.5f, 0.22f, 0.6f, mintGreen, true);

        Color storeColor = hoverStoreCurrent ? mintGreen : Color.LightGray;
        DrawText("[ Parc the vehicle ]", 0.5f, 0.28f, 0.35f, storeColor, true);

        int totalVehs = MyVehicles.Count;
        // Example with 16 vehicles: thumbHeight = max(0.05, 0.40 * 8/16) = 0.20 and maxScroll = 8.
        // With scrollIndex 4, thumbY = 0.33 + 0.10 + (4/8) * 0.20 = 0.53. With 100 vehicles, 0.40
        // * 0.08 = 0.032 is raised to the 0.05 minimum.
        if (totalVehs > maxVisible)
        {
            float scrollBarTop = 0.33f; 
            float scrollBarHeight = 0.40f; 
            float thumbHeight = Math.Max(0.05f, scrollBarHeight * ((float)maxVisible / totalVehs));
            float maxScroll = totalVehs - maxVisible;
            float thumbY = scrollBarTop + (thumbHeight / 2f) + ((scrollIndex / maxScroll) * (scrollBarHeight - thumbHeight));

            DrawRect(0.68f, scrollBarTop + scrollBarHeight / 2f, 0.015f, scrollBarHeight, Color.FromArgb(100, 255, 255, 255));
            DrawRect(0.68f, thumbY, 0.015f, thumbHeight, mintGreen);
        }

        int visibleCount = 0;
        // Draws at most maxVisible rows starting at scrollIndex. With 12 vehicles and scrollIndex
        // 4, rows 4 to 11 are drawn at y 0.35, 0.40 and so on up to 0.70. The Math.Min bound keeps
        // the index valid even before HandleMouseInput clamps a scrollIndex left over from a
        // longer list.
        for (int i = scrollIndex; i < Math.Min(totalVehs, scrollIndex + maxVisible); i++)
        {
            SavedVehicle sv = MyVehicles[i];
            float yPos = 0.35f + (visibleCount * 0.05f);
            Color textColor = Color.White;
            if (selectedVehicle == sv) textColor = mintGreen;
            else if (hoveredVehicle == sv) textColor = hoverGreen;

            string status = sv.IsOut ? "~r~(Out)~w~" : "~g~(Available)~w~";
            
            string fuelText = "";
            // The fuel table is keyed by plate. A vehicle with no entry shows no fuel tag.
            if (VehiculeScript.VehicleFuel.ContainsKey(sv.Plate))
            {
                int fuel = (int)VehiculeScript.VehicleFuel[sv.Plate];
                fuelText = $" ~y~[Fuel: {fuel}%]~w~";
            }

            DrawText($"{sv.Name} {status}{fuelText}", 0.32f, yPos, 0.4f, textColor, false);
            DrawText($"Licence plate: {sv.Plate}", 0.61f, yPos, 0.3f, Color.Gray, true);

            visibleCount++;
        }

        // The panel labels line up with the click boxes in HandleMouseInput. Take out at y 0.45 is
        // clicked within 0.42 to 0.48, and Delete at 0.52 within 0.49 to 0.55.
        if (selectedVehicle != null)
        {
            DrawRect(0.85f, 0.5f, 0.2f, 0.3f, blackBg);
            DrawRect(0.85f, 0.35f, 0.2f, 0.01f, mintGreen);
            DrawRect(0.85f, 0.65f, 0.2f, 0.01f, mintGreen);
            DrawRect(0.75f, 0.5f, 0.01f, 0.3f, mintGreen);
            DrawRect(0.95f, 0.5f, 0.01f, 0.3f, mintGreen);

            DrawText(selectedVehicle.Name, 0.85f, 0.38f, 0.4f, mintGreen, true);

            // A vehicle already out gets a grey label. HandleMouseInput refuses to spawn it as
            // well.
            if (!selectedVehicle.IsOut)
                DrawText("Take out", 0.85f, 0.45f, 0.4f, Color.White, true);
            else
                DrawText("Take out (Not available)", 0.85f, 0.45f, 0.35f, Color.Gray, true);

            DrawText("Delete", 0.85f, 0.52f, 0.4f, Color.White, true);
        }

        DrawText("Right click to EXIT", 0.5f, 0.82f, 0.3f, Color.Gray, true);
    }

    private void DrawImpoundUI()
    {
        DrawRect(0.5f, 0.5f, 0.4f, 0.6f, blackBg);
        DrawRect(0.5f, 0.2f, 0.4f, 0.01f, redImpound);
        DrawRect(0.5f, 0.8f, 0.4f, 0.01f, redImpound);
        DrawRect(0.3f, 0.5f, 0.01f, 0.6f, redImpound);
        DrawRect(0.7f, 0.5f, 0.01f, 0.6f, redImpound);

        DrawText("Impound", 0.5f, 0.22f, 0.6f, redImpound, true);

        // The impound lists only vehicles marked IsOut, and the list is rebuilt every frame. Here
        // scrollIndex and row positions refer to this filtered list, not to MyVehicles.
        var impoundedVehs = MyVehicles.Where(v => v.IsOut).ToList();
        int totalVehs = impoundedVehs.Count;

        if (totalVehs == 0)
        {
            DrawText("No vehicle in the impound.", 0.5f, 0.4f, 0.4f, Color.Gray, true);
        }
        else
        {
            if (totalVehs > maxVisible)
            {
                float scrollBarTop = 0.33f;
                float scrollBarHeight = 0.40f;
                float thumbHeight = Math.Max(0.05f, scrollBarHeight * ((float)maxVisible / totalVehs));
                float maxScroll = totalVehs - maxVisible;
                float thumbY = scrollBarTop + (thumbHeight / 2f) + ((scrollIndex / maxScroll) * (scrollBarHeight - thumbHeight));

                DrawRect(0.68f, scrollBarTop + scrollBarHeight / 2f, 0.015f, scrollBarHeight, Color.FromArgb(100, 255, 255, 255));
                DrawRect(0.68f, thumbY, 0.015f, thumbHeight, redImpound);
            }

            int visibleCount = 0;
            for (int i = scrollIndex; i < Math.Min(totalVehs, scrollIndex + maxVisible); i++)
            {
                SavedVehicle sv = impoundedVehs[i];
                float yPos = 0.35f + (visibleCount * 0.05f);
                Color textColor = (selectedVehicle == sv) ? redImpound : ((hoveredVehicle == sv) ? Color.LightCoral : Color.White);

                string fuelText = "";
                if (VehiculeScript.VehicleFuel.ContainsKey(sv.Plate))
                {
                    int fuel = (int)VehiculeScript.VehicleFuel[sv.Plate];
                    fuelText = $" ~y~[Fuel: {fuel}%]~w~";
                }

                DrawText($"{sv.Name}{fuelText}", 0.32f, yPos, 0.4f, textColor, false);
                DrawText($"Licence plate: {sv.Plate}", 0.61f, yPos, 0.3f, Color.Gray, true);

                visibleCount++;
            }

            if (selectedVehicle != null)
            {
                DrawRect(0.85f, 0.5f, 0.2f, 0.2f, blackBg);
                DrawRect(0.85f, 0.4f, 0.2f, 0.01f, redImpound);
                DrawRect(0.85f, 0.6f, 0.2f, 0.01f, redImpound);
                DrawRect(0.75f, 0.5f, 0.01f, 0.2f, redImpound);
                DrawRect(0.95f, 0.5f, 0.01f, 0.2f, redImpound);

                DrawText(selectedVehicle.Name, 0.85f, 0.43f, 0.4f, redImpound, true);
                // The label at y 0.5 matches the click box of 0.47 to 0.53 used in
                // HandleMouseInput.
                DrawText("Pick up (1000$)", 0.85f, 0.5f, 0.4f, Color.White, true);
            }
        }

        DrawText("Right click to EXIT", 0.5f, 0.82f, 0.3f, Color.Gray, true);
    }

    private void HandleMouseInput()
    {
        // The cursor is read as screen fractions from 0 to 1, the same space that DrawRect and
        // DrawText use, so hit boxes compare directly with draw positions. The disabled-control
        // variants are read because OnTick disabled every player control this frame.
        float mouseX = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 239);
        float mouseY = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 240);

        // leftClick is true only on the frame of the press, while isLeftClickHeld stays true for
        // as long as the button is down. Each of them combines two controls.
        bool leftClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 24) || Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 237);
        bool isLeftClickHeld = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 0, 24) || Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 0, 237);
        bool rightClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 25);

        // A right click closes whichever menu is open and returns before any hover or click
        // handling runs.
        if (rightClick)
        {
            isGarageOpen = false;
            isImpoundOpen = false;
            selectedVehicle = null;
            return;
        }

        hoveredVehicle = null;
        hoverStoreCurrent = false;

        // This is the same list the current menu drew, so index i here is the row drawn at
        // position i.
        List<SavedVehicle> currentList = isImpoundOpen ? MyVehicles.Where(v => v.IsOut).ToList() : MyVehicles;
        int totalVehs = currentList.Count;
        int maxScroll = Math.Max(0, totalVehs - maxVisible);

        // The list can shrink between frames, for example after a delete or a pickup, so
        // scrollIndex is clamped before the thumb position is computed.
        if (scrollIndex > maxScroll) scrollIndex = maxScroll;

        if (totalVehs > maxVisible)
        {
            float scrollBarTop = 0.33f;
            float scrollBarHeight = 0.40f;
            float thumbHeight = Math.Max(0.05f, scrollBarHeight * ((float)maxVisible / totalVehs));
            // Both operands are ints here, so the cast is needed. Without it, 4 / 8 would give 0
            // and the thumb would stay at the top.
            float thumbY = scrollBarTop + (thumbHeight / 2f) + (((float)scrollIndex / maxScroll) * (scrollBarHeight - thumbHeight));

            // A drag starts only when the click lands inside the thumb, within x 0.66 to 0.70
            // around the bar's centre at 0.68.
            if (leftClick && mouseX >= 0.66f && mouseX <= 0.70f && mouseY >= thumbY - (thumbHeight / 2f) && mouseY <= thumbY + (thumbHeight / 2f))
            {
                isDraggingScroll = true;
            }

            // Releasing the button ends the drag on that same frame.
            if (!isLeftClickHeld) isDraggingScroll = false;

            if (isDraggingScroll)
            {
                // This reverses the thumb formula. For 16 vehicles, mouseY 0.53 gives relativeY =
                // 0.53 - 0.33 - 0.10 = 0.10 and perc = 0.10 / 0.20 = 0.5, so scrollIndex =
                // round(0.5 * 8) = 4. Dragging above or below the bar gives a value out of range,
                // which the clamps below correct.
                float relativeY = mouseY - scrollBarTop - (thumbHeight / 2f);
                float perc = relativeY / (scrollBarHeight - thumbHeight);
                scrollIndex = (int)Math.Round(perc * maxScroll);
            }

            // These two controls each step the list by one row. The clamps that follow keep both
            // stepping and dragging within 0 to maxScroll.
            if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 241)) scrollIndex--;
            if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 242)) scrollIndex++;

            if (scrollIndex < 0) scrollIndex = 0;
            if (scrollIndex > maxScroll) scrollIndex = maxScroll;
        }
        else
        {
            // A list that fits on screen never scrolls, so any drag state left over is cleared.
            scrollIndex = 0;
            isDraggingScroll = false;
        }

        // The store button exists only in the garage. Its box surrounds the label drawn at y 0.28.
        if (isGarageOpen && mouseX >= 0.40f && mouseX <= 0.60f && mouseY >= 0.26f && mouseY <= 0.30f)
        {
            hoverStoreCurrent = true;
            if (leftClick) StoreCurrentVehicle();
        }

        int visibleCount = 0;
        for (int i = scrollIndex; i < Math.Min(totalVehs, scrollIndex + maxVisible); i++)
        {
            SavedVehicle sv = currentList[i];
            float yPos = 0.35f + (visibleCount * 0.05f);

            // Each row's box runs from yPos - 0.02 to yPos + 0.03, which is 0.05 tall, the same as
            // the row spacing, so neighbouring rows meet only at their edges. The x range stops at
            // 0.66, before the scrollbar.
            if (mouseX >= 0.32f && mouseX <= 0.66f && mouseY >= yPos - 0.02f && mouseY <= yPos + 0.03f)
            {
                hoveredVehicle = sv;
            }
            visibleCount++;
        }

        if (leftClick)
        {
            // Clicking a row selects it. Clicking anywhere else keeps the current selection, so
            // the panel buttons can use it. The panel boxes start at x 0.75, which no row covers,
            // so a row click cannot also press a button.
            if (hoveredVehicle != null) selectedVehicle = hoveredVehicle;

            if (selectedVehicle != null)
            {
                if (isGarageOpen)
                {
                    // A vehicle already out cannot be taken out again. A successful take-out
                    // spawns the vehicle at the zone the menu was opened from and closes the menu.
                    if (!selectedVehicle.IsOut && mouseX >= 0.75f && mouseX <= 0.95f && mouseY >= 0.42f && mouseY <= 0.48f)
                    {
                        SpawnVehicle(selectedVehicle, currentInteractPos, currentInteractHeading);
                        isGarageOpen = false;
                    }
                    // Delete does not check IsOut, so any selected vehicle can be removed. The
                    // file is rewritten straight away.
                    if (mouseX >= 0.75f && mouseX <= 0.95f && mouseY >= 0.49f && mouseY <= 0.55f)
                    {
                        MyVehicles.Remove(selectedVehicle);
                        SaveVehicles();
                        selectedVehicle = null;
                        Notification.PostTicker("Vehicle ~r~deleted~w~.", false, false);
                    }
                }
                else if (isImpoundOpen)
                {
                    // The 1000 is taken from the player before the vehicle spawns at the impound,
                    // and then the menu closes. With less money nothing changes.
                    if (mouseX >= 0.75f && mouseX <= 0.95f && mouseY >= 0.47f && mouseY <= 0.53f)
                    {
                        if (Game.Player.Money >= 1000)
                        {
                            Game.Player.Money -= 1000;
                            SpawnVehicle(selectedVehicle, currentInteractPos, currentInteractHeading);
                            isImpoundOpen = false;
                            Notification.PostTicker("Vehicle ~g~picked up~w~ from the impound (-1000$).", false, false);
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

    private void StoreCurrentVehicle()
    {
        Ped player = Game.Player.Character;
        // Storing needs the player to be in a vehicle. Otherwise it only shows a notice.
        if (!player.IsInVehicle())
        {
            Notification.PostTicker("~r~You must be in a vehicle.", false, false);
            return;
        }

        Vehicle veh = player.CurrentVehicle;
        // The plate is trimmed so that padded plates from the game match the stored key.
        string plate = veh.Mods.LicensePlate.Trim();

        // The trimmed plate is the key, so parking a vehicle with a plate already in the list
        // overwrites that entry, model included, rather than adding another.
        var existing = MyVehicles.FirstOrDefault(v => v.Plate == plate);
        if (existing == null)
        {
            existing = new SavedVehicle
            {
                Name = Game.GetLocalizedString(veh.DisplayName),
                Plate = plate,
                Hash = veh.Model.Hash
            };
            MyVehicles.Add(existing);
        }
        else if (existing.Hash != veh.Model.Hash)
        {
            existing.Name = Game.GetLocalizedString(veh.DisplayName);
            existing.Hash = veh.Model.Hash;
        }

        // The mod kit is installed before the mod slots are read.
        veh.Mods.InstallModKit();
        existing.Color1 = (int)veh.Mods.PrimaryColor;
        existing.Color2 = (int)veh.Mods.SecondaryColor;

        List<string> mods = new List<string>();
        // Every mod type is read, and slots at index -1 are skipped. Each remaining slot becomes
        // "type:index", joined by commas, for example "11:2,12:1".
        foreach (VehicleModType modType in Enum.GetValues(typeof(VehicleModType)))
        {
            int modIndex = veh.Mods[modType].Index;
            if (modIndex != -1)
            {
                mods.Add($"{(int)modType}:{modIndex}");
            }
        }
        string modsStr = string.Join(",", mods);

        int windowTint = (int)veh.Mods.WindowTint;
        int wheelType = (int)veh.Mods.WheelType;
        int pearlColor = (int)veh.Mods.PearlescentColor;
        int rimColor = (int)veh.Mods.RimColor;

        bool turbo = veh.Mods[VehicleToggleModType.Turbo].IsInstalled;
        bool xenon = veh.Mods[VehicleToggleModType.XenonHeadlights].IsInstalled;
        bool customTires = false;
        // Reading the wheel variation can throw. In that case customTires stays false.
        try { customTires = veh.Mods[VehicleModType.FrontWheel].Variation; } catch { }

        // There are eight fields separated by semicolons, in the order that SpawnVehicle reads
        // back, for example "11:2;1;0;5;0;True;False;False". The bools are written as True or
        // False, which bool.TryParse accepts.
        existing.ModsData = $"{modsStr};{windowTint};{wheelType};{pearlColor};{rimColor};{turbo};{xenon};{customTires}";

        // The entry is marked as parked and saved before the world vehicle is deleted.
        existing.IsOut = false;
        SaveVehicles();

        veh.Delete();
        Notification.PostTicker("~g~Vehicle parked !", false, false);
    }

    /// <summary>
    /// Recreates a saved vehicle at the given spot and seats the player in it. IsOut is set and
    /// saved only when the model loads.
    /// </summary>
    private void SpawnVehicle(SavedVehicle savedVeh, Vector3 spawnLocation, float heading)
    {
        Model model = new Model(savedVeh.Hash);
        // Waits up to 1000 ms for the model. IsLoaded then decides between spawning and a "Model
        // not found" notice.
        model.Request(1000);

        if (model.IsLoaded)
        {
            Vehicle veh = World.CreateVehicle(model, spawnLocation, heading);
            veh.Mods.LicensePlate = savedVeh.Plate;
            // The mod kit must be installed before the colours and mods below are set.
            veh.Mods.InstallModKit();
            veh.Mods.PrimaryColor = (VehicleColor)savedVeh.Color1;
            veh.Mods.SecondaryColor = (VehicleColor)savedVeh.Color2;

            if (!string.IsNullOrEmpty(savedVeh.ModsData))
            {
                string[] parts = savedVeh.ModsData.Split(';');
                // Data with fewer than eight fields is ignored, so the vehicle keeps only its
                // plate and colours. Each field that fails to parse is skipped on its own.
                if (parts.Length >= 8)
                {
                    // The wheel type is set before the mod indexes, so the wheel indexes are
                    // applied under the wheel type they were saved with.
                    if (int.TryParse(parts[2], out int wheelType))
                        veh.Mods.WheelType = (VehicleWheelType)wheelType;

                    // An empty first field means the vehicle had no modified slots. For "11:2" the
                    // slot of type 11 is set to index 2.
                    if (!string.IsNullOrEmpty(parts[0]))
                    {
                        string[] mods = parts[0].Split(',');
                        foreach (var modPart in mods)
                        {
                            string[] modDetails = modPart.Split(':');
                            if (modDetails.Length == 2)
                            {
                                if (Enum.TryParse(modDetails[0], out VehicleModType modType))
                                {
                                    // A bad index is skipped, so the rest of the restore and the
                                    // IsOut update below still run.
                                    if (int.TryParse(modDetails[1], out int modIndex))
                                        veh.Mods[modType].Index = modIndex;
                                }
                            }
                        }
                    }

                    if (int.TryParse(parts[1], out int windowTint))
                        veh.Mods.WindowTint = (VehicleWindowTint)windowTint;

                    if (int.TryParse(parts[3], out int pearlColor))
                        veh.Mods.PearlescentColor = (VehicleColor)pearlColor;

                    if (int.TryParse(parts[4], out int rimColor))
                        veh.Mods.RimColor = (VehicleColor)rimColor;

                    if (bool.TryParse(parts[5], out bool turbo))
                        veh.Mods[VehicleToggleModType.Turbo].IsInstalled = turbo;

                    if (bool.TryParse(parts[6], out bool xenon))
                        veh.Mods[VehicleToggleModType.XenonHeadlights].IsInstalled = xenon;

                    // The same variation flag is applied to both wheels. The rear wheel is wrapped
                    // in try so that a failure there does not stop the spawn.
                    if (bool.TryParse(parts[7], out bool customTires))
                    {
                        veh.Mods[VehicleModType.FrontWheel].Variation = customTires;
                        try
                        {
                            veh.Mods[VehicleModType.RearWheel].Variation = customTires;
                        }
                        catch { }
                    }
                }
            }

            // The player is put straight into the driver's seat. The save that follows records the
            // vehicle as out, which is what places it on the impound list.
            Game.Player.Character.SetIntoVehicle(veh, VehicleSeat.Driver);

            savedVeh.IsOut = true;
            SaveVehicles();
        }
        else
        {
            Notification.PostTicker("~r~Model not found.", false, false);
        }
    }

    /// <summary>
    /// Rewrites the whole file from MyVehicles on every call. Any exception is ignored, so the
    /// in-memory list keeps the change even if the write fails.
    /// </summary>
    private static void SaveVehicles()
    {
        try
        {
            List<string> lines = new List<string>();
            foreach (var v in MyVehicles)
            {
                // Example line: "ABC123|1234|0|0|False|Name|11:2;1;0;5;0;True;False;False". Name
                // comes before ModsData, and LoadVehicles reads the fields by position in this
                // order.
                lines.Add($"{v.Plate}|{v.Hash}|{v.Color1}|{v.Color2}|{v.IsOut}|{v.Name}|{v.ModsData}");
            }
            File.WriteAllLines(SavePath, lines);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Appends each parsed line to the static MyVehicles list. If the file is missing, nothing is
    /// loaded.
    /// </summary>
    private void LoadVehicles()
    {
        if (File.Exists(SavePath))
        {
            // A line that does not parse is skipped, and the lines after it still load.
            try
            {
                string[] lines = File.ReadAllLines(SavePath);
                foreach (string line in lines)
                {
                    string[] parts = line.Split('|');
                    // A line needs at least six fields with a numeric hash and colours and a bool
                    // for IsOut. A six-field line loads with empty ModsData. Plate and name are
                    // taken as they are.
                    if (parts.Length >= 6 && int.TryParse(parts[1], out int hash) && int.TryParse(parts[2], out int color1)
                        && int.TryParse(parts[3], out int color2) && bool.TryParse(parts[4], out bool isOut))
                    {
                        MyVehicles.Add(new SavedVehicle()
                        {
                            Plate = parts[0],
                            Hash = hash,
                            Color1 = color1,
                            Color2 = color2,
                            IsOut = isOut,
                            Name = parts[5],
                            ModsData = parts.Length >= 7 ? parts[6] : ""
                        });
                    }
                }
            }
            catch (Exception) { }
        }
    }

    private void DrawRect(float x, float y, float width, float height, Color color)
    {
        // Coordinates are the rectangle's centre and size as screen fractions. The colour's alpha
        // is passed as well, so blackBg at 220 is see-through.
        Function.Call(Hash.DRAW_RECT, x, y, width, height, color.R, color.G, color.B, color.A);
    }

    private void DrawText(string text, float x, float y, float scale, Color color, bool centered)
    {
        // Font, scale, colour and centring apply to the next text drawn, so they are set again
        // before each display command. When centered is true, x is the middle of the text. Tilde
        // codes such as ~y~ in the text change colour part way through.
        Function.Call(Hash.SET_TEXT_FONT, 0);
        Function.Call(Hash.SET_TEXT_SCALE, scale, scale);
        Function.Call(Hash.SET_TEXT_COLOUR, color.R, color.G, color.B, color.A);
        Function.Call(Hash.SET_TEXT_CENTRE, centered);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
        Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y);
    }
}
