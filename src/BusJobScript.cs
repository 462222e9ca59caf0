/*
 * Runs a bus-driver job as a per-frame state machine in OnTick. Near a fixed depot the player
 * opens a mouse-driven menu of lines. Picking an unlocked line spawns a bus at the line's first
 * stop and seats the player as driver. At each stop the player halts, presses the context key and
 * waits through a timed boarding phase. AdvanceToNextStop then moves the route blip on or, at the
 * last stop, EndMission pays money and XP. Level and XP live in static fields, loaded in the
 * constructor and written to a text file by AddXP.
 */
using System;
using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System.Drawing;
using GTA.Input;

/// <summary>
/// The flags isBoarding, isMenuOpen and isOnMission decide which part of OnTick runs each frame;
/// boarding is checked first and returns early, so it suspends the menu and stop handling.
/// </summary>
public class BusJobScript : Script
{
    /// <summary>
    /// The depot blip, the ground marker and the 1.5-unit menu trigger all use this position.
    /// </summary>
    private Vector3 jobLocation = new Vector3(453.386f, -614.964f, 28.559f);
    /// <summary>
    /// Filled once by SetupMissions; list positions are the indices used by the menu rows,
    /// StartMission and currentMissionIndex.
    /// </summary>
    private List<BusMission> missions = new List<BusMission>();

    private bool isOnMission = false;
    /// <summary>
    /// Index into missions; -1 once a service has ended.
    /// </summary>
    private int currentMissionIndex = -1;
    /// <summary>
    /// Index into the running line's Stops; a service starts at 1 because the bus spawns at stop 0.
    /// </summary>
    private int currentStopIndex = -1;
    
    // Variables propentes au bus simplifiées (joueur conducteur)
    private Vehicle activeBus = null;
    /// <summary>
    /// Only one stop blip exists at a time; UpdateStopBlip and the end paths delete it before
    /// replacing it or finishing.
    /// </summary>
    private Blip activeStopBlip = null;
    
    // Variables d'arrêt et de gestion des portes
    private bool isBoarding = false;
    private int boardingStartTime = 0;
    private int boardingDuration = 4000; // 4 secondes d'attente d'embarquement/débarquement

    private bool isMenuOpen = false;
    /// <summary>
    /// Row under the cursor, recomputed every menu frame by HandleMenuInput; -1 when the cursor is
    /// over no row.
    /// </summary>
    private int hoveredMissionIndex = -1;

    private Color yellowTheme = Color.FromArgb(255, 241, 196, 15);
    private Color blackBg = Color.FromArgb(220, 0, 0, 0);

    /// <summary>
    /// Runs once when the script is created: subscribes the per-frame handler, places the depot
    /// blip, builds the line list and restores the saved level and XP.
    /// </summary>
    public BusJobScript()
    {
        Tick += OnTick;
        SetupBlips();
        SetupMissions();
        LoadJobData();
    }

    private void SetupBlips()
    {
        Blip jobBlip = World.CreateBlip(jobLocation);
        jobBlip.Sprite = BlipSprite.Bus; // Icône de bus
        jobBlip.Color = (BlipColor)66;
        jobBlip.Name = "Bus Job";
        jobBlip.IsShortRange = true;
    }

    /// <summary>
    /// Every line starts and ends at the same depot point, so stop 0 is the spawn point and the
    /// last stop is the terminus where the service is paid.
    /// </summary>
    private void SetupMissions()
    {
        // Mission 1 de 150$ à 300XP
        missions.Add(new BusMission {
            Name = "Line 1 : [Sandy Shores]", RequiredLevel = 1, XPReward = 300, MoneyReward = 150, SpawnHeading = 171.009f,
            Stops = new List<Vector3> { new Vector3(464.461f, -620.206f, 28.499f), new Vector3(1838.892f, 3649.162f, 34.272f), new Vector3(464.461f, -620.206f, 28.499f) }
        });

        // Mission 2 de 300$ à 600XP
        missions.Add(new BusMission {
            Name = "Line 2 : [Sandy Shores - Paleto]", RequiredLevel = 5, XPReward = 600, MoneyReward = 300, SpawnHeading = 171.009f,
            Stops = new List<Vector3> { new Vector3(464.461f, -620.206f, 28.499f), new Vector3(1838.892f, 3649.162f, 34.272f), new Vector3(-215.56f, 6173.415f, 31.228f), new Vector3(464.461f, -620.206f, 28.499f) }
        });

        // Mission 3 de 450$ à 600XP
        missions.Add(new BusMission {
            Name = "Line 3 : [City Center]", RequiredLevel = 30, XPReward = 600, MoneyReward = 450, SpawnHeading = 171.009f,
            Stops = new List<Vector3> { new Vector3(464.461f, -620.206f, 28.499f), new Vector3(307.153f, -764.057f, 29.199f), new Vector3(115.017f, -784.511f, 31.312f), new Vector3(-681.355f, -1264.999f, 10.516f), new Vector3(-291.534f, -1305.367f, 31.148f), new Vector3(-2.533f, -1648.135f, 29.162f), new Vector3(464.461f, -620.206f, 28.499f) }
        });

        // Mission 4 de 600$ à 700XP
        missions.Add(new BusMission {
            Name = "Line 4 : [LS Airport - Grapeseed Airport]", RequiredLevel = 60, XPReward = 700, MoneyReward = 600, SpawnHeading = 171.009f,
            Stops = new List<Vector3> { new Vector3(464.461f, -620.206f, 28.499f), new Vector3(-1046.847f, -2715.733f, 13.665f), new Vector3(2101.773f, 4743.465f, 41.165f), new Vector3(464.461f, -620.206f, 28.499f) }
        });

        // Mission 5 de 700$ et 0XP
        missions.Add(new BusMission {
            Name = "Line 5 : [LS Airport - Paleto]", RequiredLevel = 100, XPReward = 0, MoneyReward = 700, SpawnHeading = 171.009f,
            Stops = new List<Vector3> { new Vector3(464.461f, -620.206f, 28.499f), new Vector3(-1046.847f, -2715.733f, 13.665f), new Vector3(2101.773f, 4743.465f, 41.165f), new Vector3(-215.56f, 6173.415f, 31.228f), new Vector3(464.461f, -620.206f, 28.499f) }
        });
    }

    /// <summary>
    /// Sections run in order: boarding, depot prompt, menu, then stop handling. A menu click that
    /// starts a line already reaches the stop section in the same frame, because isOnMission is set
    /// by then.
    /// </summary>
    private void OnTick(object sender, EventArgs e)
    {
        Ped player = Game.Player.Character;

        // Gestion de l'animation et des attentes aux arrêts
        if (isBoarding)
        {
            // Blocks driving and leaving the bus during the wait; together with forcing its speed
            // to zero this keeps the bus at the stop.
            Controls.DisableAllControlActionsThisFrame(0);
            
            // On s'assure que le bus ne bouge pas d'un cm en attente d'embarquement
            if (activeBus != null && activeBus.Exists()) activeBus.Speed = 0;

            int elapsed = Game.GameTime - boardingStartTime;
            // Clamped to 1 so the bar cannot overshoot; for example, 1000 ms into the 4000 ms wait
            // gives 0.25, shown as 25%.
            float progress = Math.Min(1f, (float)elapsed / boardingDuration);

            DrawRect(0.5f, 0.85f, 0.2f, 0.02f, Color.FromArgb(100, 0, 0, 0));
            // The fill shares the background's left edge at x 0.4 and widens to the right: at
            // progress 0.25 it is 0.05 wide and centred at 0.425.
            DrawRect(0.4f + (0.1f * progress), 0.85f, 0.2f * progress, 0.02f, yellowTheme);
            DrawText($"Customers getting on/off... {(int)(progress * 100)}%", 0.5f, 0.81f, 0.35f, Color.White, true);

            if (progress >= 1f)
            {
                // The flag is cleared before AdvanceToNextStop, so that call runs once per
                // completed wait and the next frame returns to normal stop handling.
                isBoarding = false;
                AdvanceToNextStop();
            }
            return;
        }

        if (!isOnMission && !isMenuOpen)
        {
            // The marker is drawn within 20 units; the prompt and key check apply only within 1.5
            // units.
            if (player.Position.DistanceTo(jobLocation) < 20f)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, jobLocation - new Vector3(0, 0, 1f), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1f), Color.FromArgb(120, 241, 196, 15));
                
                if (player.Position.DistanceTo(jobLocation) < 1.5f)
                {
                    Screen.ShowSubtitle("Push ~y~E~w~ to open the driver menu.", 2500);
                    if (Controls.IsDisabledControlJustPressed(0, ControlAction.Context))
                    {
                        isMenuOpen = true;
                    }
                }
            }
        }

        // While open, the menu blocks all player controls and shows the cursor each frame;
        // HandleMenuInput may close it or start a line in the same frame.
        if (isMenuOpen)
        {
            Controls.DisableAllControlActionsThisFrame(0);
            Function.Call(Hash.SET_MOUSE_CURSOR_THIS_FRAME); // Affiche le curseur de la souris
            DrawMenuUI();
            HandleMenuInput();
        }

        // Gestion des arrêts et du terminus
        if (isOnMission && !isBoarding)
        {
            // A destroyed or vanished bus can never reach the terminus, so the service ends unpaid.
            if (activeBus == null || !activeBus.Exists() || activeBus.IsDead)
            {
                if (activeStopBlip != null && activeStopBlip.Exists()) activeStopBlip.Delete();
                isOnMission = false;
                currentMissionIndex = -1;
                currentStopIndex = -1;
                Notification.PostTicker("~r~Your bus has been destroyed. End of service.", false, false);
                return;
            }
            // StartMission sets both indices before isOnMission becomes true, so here they point
            // at the running line and its target stop.
            BusMission current = missions[currentMissionIndex];
            Vector3 targetStop = current.Stops[currentStopIndex];

            // Marqueur d'arrêt visuel
            World.DrawMarker(MarkerType.VerticalCylinder, targetStop - new Vector3(0, 0, 1f), Vector3.Zero, Vector3.Zero, new Vector3(4.0f, 4.0f, 1f), Color.FromArgb(100, 241, 196, 15));

            // The stop prompt appears only while the player sits in the job bus; otherwise the
            // warning subtitle is refreshed every frame instead.
            if (player.IsInVehicle() && player.CurrentVehicle == activeBus)
            {
                // Requires being within 4 units of the stop and speed under 1.0, which rules out
                // pressing the key while rolling past.
                if (player.Position.DistanceTo(targetStop) < 4f && activeBus.Speed < 1.0f)
                {
                    // At the last index the same boarding wait runs, and AdvanceToNextStop then
                    // ends the service instead of moving on.
                    string actionText = (currentStopIndex == current.Stops.Count - 1) ? "Terminer le service" : "Ouvrir les portes";
                    Screen.ShowSubtitle($"Push ~y~E~w~ to {actionText}.", 2500);

                    if (Controls.IsDisabledControlJustPressed(0, ControlAction.Context))
                    {
                        isBoarding = true;
                        boardingStartTime = Game.GameTime;
                    }
                }
            }
            else
            {
                Screen.ShowSubtitle("~r~Get back on your bus !", 2500);
            }
        }
    }

    /// <summary>
    /// A locked line only posts an error and leaves the menu open.
    /// </summary>
    private void StartMission(int index)
    {
        currentMissionIndex = index;
        BusMission mission = missions[index];

        if (CurrentLevel < mission.RequiredLevel)
        {
            Notification.PostTicker($"~r~Error :~w~ You must be level {mission.RequiredLevel}.", false, false);
            return;
        }

        isMenuOpen = false;
        isOnMission = true;
        currentStopIndex = 1; // On cible le premier arrêt après le dépôt

        // Spawn du bus directement à l'arrêt de terminus
        Model busModel = new Model(VehicleHash.Bus);
        busModel.Request(1000);
        // If the model is not loaded within the 1000 ms request, no bus is created and the
        // service does not start.
        if (busModel.IsLoaded)
        {
            // The bus appears at stop 0 facing SpawnHeading with the player already in the driver
            // seat, so the first target is stop 1.
            activeBus = World.CreateVehicle(busModel, mission.Stops[0], mission.SpawnHeading);
            Game.Player.Character.SetIntoVehicle(activeBus, VehicleSeat.Driver);
        }
        else
        {
            isOnMission = false;
            Notification.PostTicker("~r~Error :~w~ The bus could not be loaded.", false, false);
            return;
        }

        UpdateStopBlip();
        Notification.PostTicker("~y~Service begins :~w~ Follow the GPS route.", false, false);
    }

    /// <summary>
    /// Runs once per completed boarding wait. On a three-stop line (depot, Sandy Shores, depot),
    /// the index goes from 1 to 2 after the first wait; after the second wait, index 2 equals Count
    /// - 1 and the service ends.
    /// </summary>
    private void AdvanceToNextStop()
    {
        BusMission current = missions[currentMissionIndex];

        // Si le joueur vient de terminer son terminus, on entre directement dans la logique validation/paiement
        if (currentStopIndex >= current.Stops.Count - 1)
        {
            EndMission();
        }
        else
        {
            currentStopIndex++;
            UpdateStopBlip();
            Notification.PostTicker("~w~ Go to the next stop.", false, false);
        }
    }

    /// <summary>
    /// Deletes the bus and stop blip, adds MoneyReward to the player's cash and adds XP only when
    /// the line gives any, then leaves both indices at -1.
    /// </summary>
    private void EndMission()
    {
        BusMission current = missions[currentMissionIndex];

        if (activeBus != null && activeBus.Exists()) activeBus.Delete();
        if (activeStopBlip != null && activeStopBlip.Exists()) activeStopBlip.Delete();

        Game.Player.Money += current.MoneyReward;
        if (current.XPReward > 0) AddXP(current.XPReward);

        string xpString = current.XPReward > 0 ? $"(~b~+{current.XPReward} XP~w~)" : "";
        Notification.PostTicker($"~y~End of service :~w~ You earn {current.MoneyReward}$ {xpString}.", false, false);

        isOnMission = false;
        currentMissionIndex = -1;
        currentStopIndex = -1;
    }

    /// <summary>
    /// Replaces the stop blip with one at the current target and turns on its GPS route; both
    /// indices must already point at an existing stop.
    /// </summary>
    private void UpdateStopBlip()
    {
        if (activeStopBlip != null && activeStopBlip.Exists()) activeStopBlip.Delete();
        Vector3 target = missions[currentMissionIndex].Stops[currentStopIndex];
        activeStopBlip = World.CreateBlip(target);
        activeStopBlip.Sprite = BlipSprite.Standard;
        activeStopBlip.Color = (BlipColor)66;
        activeStopBlip.Name = "Next stop";
        activeStopBlip.ShowRoute = true;
    }

    /// <summary>
    /// Rows use the same y formula as the hit test in HandleMenuInput (0.45 plus 0.06 per row), so
    /// changing one means changing the other.
    /// </summary>
    private void DrawMenuUI()
    {
        DrawRect(0.5f, 0.5f, 0.4f, 0.65f, blackBg);
        DrawRect(0.5f, 0.18f, 0.4f, 0.008f, yellowTheme);

        DrawText("Central bus", 0.5f, 0.2f, 0.6f, yellowTheme, true);

        // The XP needed rises by 500 per level: 1000 at level 1, 1500 at level 2 and 50500 at
        // level 100, the same formula AddXP uses.
        int nextLevelXP = 1000 + ((CurrentLevel - 1) * 500);
        DrawText($"Driver Level : {CurrentLevel} / 100", 0.5f, 0.28f, 0.4f, Color.White, true);

        float barWidth = 0.3f;
        float fillPercent = (float)CurrentXP / nextLevelXP;
        DrawRect(0.5f, 0.33f, barWidth, 0.015f, Color.FromArgb(100, 50, 50, 50));
        // The centre is placed at the bar's left edge (0.35) plus half the fill width, so the fill
        // grows from the left; 750 of 1000 XP gives width 0.225 centred at 0.4625.
        DrawRect(0.5f - (barWidth / 2) + ((barWidth * fillPercent) / 2), 0.33f, barWidth * fillPercent, 0.015f, yellowTheme);
        DrawText($"{CurrentXP} / {nextLevelXP} XP", 0.5f, 0.35f, 0.3f, Color.LightGray, true);

        for (int i = 0; i < missions.Count; i++)
        {
            float yPos = 0.45f + (i * 0.06f);
            Color c = (hoveredMissionIndex == i) ? yellowTheme : Color.White;
            // Locked lines are still listed, with their required level in red; StartMission
            // enforces the lock.
            string levelLock = (CurrentLevel < missions[i].RequiredLevel) ? $" ~r~(Nv.{missions[i].RequiredLevel})" : "";
            string rewardText = $"~g~{missions[i].MoneyReward}$";
            DrawText(missions[i].Name + levelLock + " - " + rewardText, 0.5f, yPos, 0.38f, c, true);
        }
        DrawText("Right click to EXIT", 0.5f, 0.78f, 0.3f, Color.Gray, true);
    }

    /// <summary>
    /// Cursor position is read as screen fractions from 0 to 1, the same space DrawRect and
    /// DrawText use. Disabled-control reads are needed because OnTick disables all controls while
    /// the menu is open.
    /// </summary>
    private void HandleMenuInput()
    {
        float cursorX = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 239);
        float cursorY = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 240);

        bool isClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 24) || Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 237);
        bool isEscape = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 25);

        // Closing returns before the hit test, so a click in the same frame does not start a line.
        if (isEscape) { isMenuOpen = false; return; }

        hoveredMissionIndex = -1;
        for (int i = 0; i < missions.Count; i++)
        {
            float itemY = 0.45f + (i * 0.06f);
            // A row accepts the cursor from 0.02 above to 0.03 below its text y, between x 0.30
            // and 0.70; row 2 at 0.57 spans 0.55 to 0.60, leaving a gap before row 3 begins at
            // 0.61.
            if (cursorX >= 0.30f && cursorX <= 0.70f && cursorY >= (itemY - 0.02f) && cursorY <= (itemY + 0.03f))
            {
                hoveredMissionIndex = i;
            }
        }

        if (isClick && hoveredMissionIndex != -1) StartMission(hoveredMissionIndex);
    }

    /// <summary>
    /// Does nothing at level 100. Surplus XP carries over and several levels can be gained at once:
    /// at level 1 with 800 XP, adding 600 gives 1400, which leaves level 2 with 400 XP against a
    /// new threshold of 1500.
    /// </summary>
    private void AddXP(int amount)
    {
        if (CurrentLevel >= 100) return;
        CurrentXP += amount;
        int nextLevelXP = 1000 + ((CurrentLevel - 1) * 500);

        while (CurrentXP >= nextLevelXP && CurrentLevel < 100)
        {
            CurrentXP -= nextLevelXP;
            CurrentLevel++;
            nextLevelXP = 1000 + ((CurrentLevel - 1) * 500);
            Notification.PostTicker($"~y~Upper level !~w~ You are now a level ~y~{CurrentLevel}~w~ driver.", false, false);
        }
        // Level and XP are written to the file only through this call.
        SaveJobData();
    }

    /// <summary>
    /// Overwrites the file with "level:xp", for example "3:250"; any exception is discarded and the
    /// in-memory values stay as they are.
    /// </summary>
    private static void SaveJobData()
    {
        try
        {
            System.IO.File.WriteAllText(SavePath, $"{CurrentLevel}:{CurrentXP}");
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Reads the same "level:xp" format and ignores text that does not split into exactly two
    /// parts. A parsed level is clamped to 1 to 100, so "150:20" loads as level 100 with 20 XP; XP
    /// is taken as written.
    /// </summary>
    private void LoadJobData()
    {
        if (System.IO.File.Exists(SavePath))
        {
            try
            {
                string data = System.IO.File.ReadAllText(SavePath);
                string[] parts = data.Split(':');
                if (parts.Length == 2)
                {
                    if (int.TryParse(parts[0], out int lv)) CurrentLevel = Math.Min(100, Math.Max(1, lv));
                    if (int.TryParse(parts[1], out int xp)) CurrentXP = xp;
                }
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// x and y are the rectangle's centre, which is why the progress bars compute their centre from
    /// the fill width.
    /// </summary>
    private void DrawRect(float x, float y, float width, float height, Color color)
    {
        Function.Call(Hash.DRAW_RECT, x, y, width, height, color.R, color.G, color.B, color.A);
    }

    /// <summary>
    /// Sets font, scale, colour and centring, then submits the string as a single text draw at x,
    /// y; when centred is true, x is the horizontal centre.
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
    
    /// <summary>
    /// Public and static, so level and XP are shared across instances and readable from other
    /// classes; LoadJobData fills them during construction.
    /// </summary>
    public static int CurrentLevel = 1;
    public static int CurrentXP = 0;
    private static string SavePath = "scripts\\BusJobSave.txt";
}
