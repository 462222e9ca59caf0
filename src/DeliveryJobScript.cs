/*
 * Runs a delivery job as a per-frame script: a depot blip and marker open a mouse-driven menu, and
 * picking a mission spawns a truck and, when the mission names one, an attached trailer. The
 * player then visits each step in order. At every stop but the last they leave the vehicle and
 * hold still through a timed unloading bar, which moves the step forward. At the last stop they
 * park in the truck, which pays money and XP. isOnMission, isMenuOpen, isActionLoading and the two
 * indices hold the state that OnTick reads each frame. Level and XP are static and are kept in a
 * "level:xp" text file.
 */
using System;
using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.Native;
using UI = GTA.UI;

/// <summary>
/// Stays idle until the game raises Tick; the constructor only registers OnTick and prepares the
/// blip, the mission list and the saved progress.
/// </summary>
public class DeliveryJobScript : Script
{
    /// <summary>
    /// Depot point; the entry marker, the 15 m marker range and the 1.5 m interaction radius are
    /// all measured from here.
    /// </summary>
    private Vector3 jobLocation = new Vector3(-446.451f, -2801.677f, 7.296f);
    /// <summary>
    /// Missions are addressed by list position: the menu row index, currentMissionIndex and the
    /// OnTick branch for index 0 all depend on this order.
    /// </summary>
    List<DeliveryMission> ReadyMissions = new List<DeliveryMission>();

    private bool isOnMission = false;
    /// <summary>
    /// -1 means no mission is active; StartMission sets it and EndMission or the truck-destroyed
    /// path reset it.
    /// </summary>
    private int currentMissionIndex = -1;
    /// <summary>
    /// Index into the active mission's Steps; the last index is always the depot return, handled by
    /// parking instead of unloading.
    /// </summary>
    private int currentStepIndex = -1;
    
    private Vehicle activeTruck = null;
    private Vehicle activeTrailer = null;
    private Blip activeStepBlip = null;
    
    // State tracking for custom actions and animation persistence
    private string restoState = "DRIVING";
    private Prop carriedBoxProp = null;
    /// <summary>
    /// While true, OnTick runs only the progress bar and skips the menu, the truck check and all
    /// prompts, so a second unload cannot start.
    /// </summary>
    private bool isActionLoading = false;
    /// <summary>
    /// Game.GameTime in milliseconds when the unload began; the elapsed time is the current game
    /// time minus this value.
    /// </summary>
    private int actionStartTime = 0;
    /// <summary>
    /// Unload length in the same milliseconds as Game.GameTime, so progress reaches 1.0 once 5000
    /// ms have passed.
    /// </summary>
    private int actionDuration = 5000; // 5 seconds
    private bool isMenuOpen = false;
    /// <summary>
    /// Menu row under the cursor, or -1 for none; HandleMenuInput rewrites it every frame and
    /// DrawMenuUI uses it to highlight the row.
    /// </summary>
    private int hoveredMissionIndex = -1;

    private System.Drawing.Color orangeTheme = System.Drawing.Color.FromArgb(255, 230, 126, 34); // Orange
    private System.Drawing.Color blackBg = System.Drawing.Color.FromArgb(220, 0, 0, 0);

    // Progression static tracking (Shared across all deliver scripts)
    public static int CurrentLevel = 1; 
    public static int CurrentXP = 0;
    /// <summary>
    /// Relative path, so it resolves against the process working directory.
    /// </summary>
    private static string SavePath = "scripts\\DeliveryJobSave.txt";

    /// <summary>
    /// Registering Tick first is harmless because ticks only start after construction; LoadJobData
    /// runs last and overwrites the static defaults when a save exists.
    /// </summary>
    public DeliveryJobScript()
    {
        Tick += OnTick;
        SetupDepotBlip();
        SetupMissions();
        LoadJobData();
    }

    /// <summary>
    /// The depot blip is created once and never stored or deleted, so it stays for the lifetime of
    /// the script.
    /// </summary>
    private void SetupDepotBlip()
    {
        Blip blip = World.CreateBlip(jobLocation);
        Function.Call(Hash.SET_BLIP_SPRITE, blip.Handle, 473); // Delivery sprite truck icon
        Function.Call(Hash.SET_BLIP_COLOUR, blip.Handle, 47); // Orange
        Function.Call(Hash.SET_BLIP_AS_SHORT_RANGE, blip.Handle, true);
        // The blip name goes through the begin/add/end text command sequence; the three calls must
        // stay in this order.
        Function.Call(Hash.BEGIN_TEXT_COMMAND_SET_BLIP_NAME, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "Delivery depot");
        Function.Call(Hash.END_TEXT_COMMAND_SET_BLIP_NAME, blip.Handle);
    }

    /// <summary>
    /// Every mission ends with a step at the truck spawn point, so the last step is always the
    /// depot return. An empty TrailerModel makes StartMission skip the trailer.
    /// </summary>
    private void SetupMissions()
    {

        // Mission 1:  Restaurant delivery (Level 1)
        ReadyMissions.Add(new DeliveryMission
        {
            Name = "Restaurant delivery",
            RequiredLevel = 1,
            XPReward = 300,
            MoneyReward = 150,
            TruckModel = "boxville4", 
            TrailerModel = "", // No trailer need
            TruckSpawn = new Vector3(-458.959f, -2786.945f, 6.000f), TruckHeading = 310.744f,
            Steps = new List<Vector3>
            {
                new Vector3(792.281f, -735.552f, 27.49f), 
                new Vector3(80.913f, 273.472f, 110.21f),   
                new Vector3(-137.622f, -256.476f, 43.295f), 
                new Vector3(-1182.634f, -883.365f, 13.773f), 
                new Vector3(-458.959f, -2786.945f, 6.000f) // Return to depot for ending
            }
        });

        // Mission 2: Vehicle transport (Level 5)
        ReadyMissions.Add(new DeliveryMission
        {
            Name = "Vehicle transport",
            RequiredLevel = 5,
            XPReward = 600,
            MoneyReward = 300,
            TruckModel = "phantom", 
            TrailerModel = "tr4", // Trailer needed for cars
            TruckSpawn = new Vector3(-458.959f, -2786.945f, 6.000f), TruckHeading = 310.744f,
            TrailerSpawn = new Vector3(-483.146f, -2809.739f, 6.000f), TrailerHeading = 314.79f,
            Steps = new List<Vector3>
            {
                new Vector3(718.884f, -1088.1f, 22.315f), 
                new Vector3(541.863f, -227.481f, 50.572f),   
                new Vector3(-368.641f, -133.762f, 38.685f), 
                new Vector3(-180.871f, -1305.626f, 31.296f),
                new Vector3(-1127.035f, -1998.388f, 13.172f), 
                new Vector3(-458.959f, -2786.945f, 6.000f)
            }
        });
        
        // Mission 3: Wood delivery (Level 30)
        ReadyMissions.Add(new DeliveryMission
        {
            Name = "Wood convoy",
            RequiredLevel = 30,
            XPReward = 600,
            MoneyReward = 450,
            TruckModel = "phantom", 
            TrailerModel = "trailerlogs", // Trailer needed for big stuffs
            TruckSpawn = new Vector3(-458.959f, -2786.945f, 6.000f), TruckHeading = 310.744f,
            TrailerSpawn = new Vector3(-483.146f, -2809.739f, 6.000f), TrailerHeading = 314.79f,
            Steps = new List<Vector3>
            {
                new Vector3(-576.949f, 5335.674f, 70.214f),
                new Vector3(-458.959f, -2786.945f, 6.000f)
            }
        });
        
        // Mission 4: Fuel delivery (Level 60)
        ReadyMissions.Add(new DeliveryMission
        {
            Name = "Fuel revitalization",
            RequiredLevel = 60,
            XPReward = 700,
            MoneyReward = 600,
            TruckModel = "phantom", 
            TrailerModel = "tanker", // Fuel tanker
            TruckSpawn = new Vector3(-458.959f, -2786.945f, 6.000f), TruckHeading = 310.744f,
            TrailerSpawn = new Vector3(-483.146f, -2809.739f, 6.000f), TrailerHeading = 314.79f,
            Steps = new List<Vector3>
            {
                new Vector3(1212.778f, -1406.081f, 35.215f), 
                new Vector3(1178.834f, -337.624f, 69.179f),   
                new Vector3(613.972f, 263.498f, 103.089f), 
                new Vector3(-2085.616f, -313.334f, 13.022f),
                new Vector3(-713.611f, -939.566f, 19.017f),
                new Vector3(-525.026f, -1204.747f, 18.193f),
                new Vector3(-323.29f, -1468.22f, 30.547f),
                new Vector3(-458.959f, -2786.945f, 6.000f)
            }
        });

        // Mission 5 :  Boat transport (Level 100)
        ReadyMissions.Add(new DeliveryMission
        {
            Name = "Boat delivery",
            RequiredLevel = 100,
            XPReward = 0,
            MoneyReward = 700,
            TruckModel = "phantom", 
            TrailerModel = "tr3", // Boat trailer
            TruckSpawn = new Vector3(-458.959f, -2786.945f, 6.000f), TruckHeading = 310.744f,
            TrailerSpawn = new Vector3(-483.146f, -2809.739f, 6.000f), TrailerHeading = 314.79f,
            Steps = new List<Vector3>
            {
                new Vector3(-771.994f, -1290.280f, 5.000f), 
                new Vector3(-3238.084f, 973.146f, 12.870f),   
                new Vector3(3808.265f, 4458.217f, 4.278f), 
                new Vector3(-458.959f, -2786.945f, 6.000f)
            }
        });
    }

    /// <summary>
    /// Runs once per frame. The unloading bar takes priority; otherwise the menu is handled, or
    /// else the active mission is driven. The same control 51 press is used for opening, delivering
    /// and parking.
    /// </summary>
    private void OnTick(object sender, EventArgs e)
    {
        Ped player = Game.Player.Character;
        
        // --- MINI GAME / CUSTOM ACTION PROGRESS BAR DISPLAY ---
        if (isActionLoading)
        {
            // Lock player movements so they can't run off or drive the truck away mid-delivery
            GTA.Input.Controls.DisableAllControlActionsThisFrame(GTA.Input.ControlType.PlayerControl);
            
            int elapsed = Game.GameTime - actionStartTime;
            // Example: 2500 ms elapsed of 5000 gives progress 0.5. Math.Min caps it at 1.0, so the
            // bar never draws past full on a late frame.
            float progress = Math.Min(1.0f, (float)elapsed / actionDuration);
            
            // Draw on-screen percentage bar
            DrawRect(0.5f, 0.85f, 0.20f, 0.02f, System.Drawing.Color.FromArgb(100, 0, 0, 0));
            // The fill is centred at 0.40 plus half its width, so its left edge stays at 0.40, the
            // left edge of the 0.20-wide background. At progress 0.5 the fill is 0.10 wide and
            // centred at 0.45.
            DrawRect(0.40f + (0.10f * progress), 0.85f, 0.20f * progress, 0.02f, orangeTheme);
            DrawText($"Unloading... {(int)(progress * 100)}%", 0.5f, 0.81f, 0.35f, System.Drawing.Color.White, true);

            if (progress >= 1.0f)
            {
                // The flag is cleared before AdvanceStep so the next frame goes back to normal
                // mission handling at the new step.
                isActionLoading = false;
                StopCarryingBoxRoutine();
                AdvanceStep(); // Complete delivery step!
            }
        }
        else
        {
            // Depot Job Entry Logic
            if (!isOnMission && !isMenuOpen)
            {
                // The marker is drawn within 15 m, but the prompt and key only work within 1.5 m.
                if (player.Position.DistanceTo(jobLocation) < 15.0f)
                {
                    World.DrawMarker(MarkerType.VerticalCylinder, jobLocation - new Vector3(0, 0, 1.0f), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1.0f), System.Drawing.Color.FromArgb(120, 230, 126, 34));
                    if (player.Position.DistanceTo(jobLocation) < 1.5f)
                    {
                        UI.Screen.ShowSubtitle("Push ~o~E~w~ to open the delivery hub.", 2500);
                        // Uses the disabled-control query so the press is still seen while control
                        // actions are disabled.
                        if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 51)) isMenuOpen = true;
                    }
                }
            }

            // Job Selection Screen Menu
            if (isMenuOpen)
            {
                // Player controls are disabled each frame while the menu is open, so the character
                // cannot move behind the menu.
                GTA.Input.Controls.DisableAllControlActionsThisFrame(GTA.Input.ControlType.PlayerControl);
                Function.Call(Hash.SET_MOUSE_CURSOR_ACTIVE_THIS_FRAME);
                DrawMenuUI();
                HandleMenuInput();
            }
            else if (isOnMission)
            {
                // A destroyed or vanished truck can never be parked, so the tour ends unpaid.
                if (activeTruck == null || !activeTruck.Exists() || activeTruck.IsDead)
                {
                    // The truck itself is not deleted here, since it is already gone or wrecked;
                    // only the trailer and the step blip are removed.
                    if (activeTrailer != null && activeTrailer.Exists()) activeTrailer.Delete();
                    if (activeStepBlip != null && activeStepBlip.Exists()) activeStepBlip.Delete();
                    isOnMission = false;
                    currentMissionIndex = -1;
                    currentStepIndex = -1;
                    UI.Notification.PostTicker("~r~Your truck has been destroyed. End of the tour.", false);
                    return;
                }
               DeliveryMission currentMission = ReadyMissions[currentMissionIndex];
                Vector3 targetStep = currentMission.Steps[currentStepIndex];
                // True only at the last step, the depot return. This switches the marker to 4 m,
                // the prompt to parking, and the completion to EndMission instead of an unload.
                bool isReturningToDepot = (currentStepIndex == currentMission.Steps.Count - 1);
                
                World.DrawMarker(MarkerType.VerticalCylinder, targetStep - new Vector3(0, 0, 1.0f), 
                    Vector3.Zero, Vector3.Zero, 
                    isReturningToDepot ? new Vector3(4.0f, 4.0f, 1.0f) : new Vector3(2.0f, 2.0f, 1.0f), 
                    System.Drawing.Color.FromArgb(120, 230, 126, 34));

                // --- MISSION 1: RESTAURANT DELIVERY ---
                if (currentMissionIndex == 0)
                {
                    // The index-0 branch and the general branch below use the same 4 m radius and
                    // the same rules, so a change to delivery behaviour must be made in both.
                    float distToTarget = player.Position.DistanceTo(targetStep);

                    // PHASE 1: Final Depot Return Parking
                    if (isReturningToDepot)
                    {
                        if (distToTarget < 4.0f)
                        {
                            // Parking requires sitting in this mission's truck at under 1.0 speed;
                            // being in another vehicle or rolling slowly past does not count.
                            if (player.IsInVehicle(activeTruck) && activeTruck.Speed < 1.0f)
                            {
                                UI.Screen.ShowSubtitle("Push ~o~E~w~ to park the vehicle.", 2500);
                                if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 51)) EndMission();
                            }
                        }
                    }
                    // PHASE 2: Business Drop-Off Point
                    else
                    {
                        if (distToTarget < 4.0f)
                        {
                            // Any vehicle blocks the unload, not just the truck, so the player
                            // must be on foot within 4 m of the stop.
                            if (!player.IsInVehicle())
                            {
                                UI.Screen.ShowSubtitle("Push ~o~E~w~ to deliver the merchandise.", 2500);
                                if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 51))
                                {
                                    // Sets the flag and the start time together, so the next
                                    // frame's bar starts at 0%.
                                    isActionLoading = true;
                                    actionStartTime = Game.GameTime;
                                    StartCarryingBoxRoutine();
                                }
                            }
                            else
                            {
                                UI.Screen.ShowSubtitle("~o~Get off the truck to deliver the merchandise.", 2500);
                            }
                        }
                    }
                }
                // --- STANDARD INTERACTION LOGIC FOR ALL OTHER MISSIONS ---
                else
                {
                    if (player.Position.DistanceTo(targetStep) < 4.0f)
                    {
                        if (isReturningToDepot)
                        {
                            // Same parking rule as the index-0 branch: inside activeTruck and
                            // slower than 1.0.
                            if (player.IsInVehicle(activeTruck) && activeTruck.Speed < 1.0f)
                            {
                                UI.Screen.ShowSubtitle("Push ~o~E~w~ to park the vehicle.", 2500);
                                if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 51)) EndMission();
                            }
                        }
                        else
                        {
                            if (!player.IsInVehicle())
                            {
                                UI.Screen.ShowSubtitle("Push ~o~E~w~ to deliver the merchandise.", 2500);
                                if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 51))
                                {
                                    // Same unload start as the index-0 branch; AdvanceStep runs
                                    // only when the bar completes.
                                    isActionLoading = true;
                                    actionStartTime = Game.GameTime;
                                    StartCarryingBoxRoutine();
                                }
                            }
                            else
                            {
                                 UI.Screen.ShowSubtitle("~o~Get off the truck to deliver the merchandise.", 2500);
                            }
                        }
                    }
                }
           	 }
        }
    }
    /// <summary>
    /// Blocks this script with Script.Yield until the animation dictionary loads, then plays a
    /// looping idle that lasts until StopCarryingBoxRoutine clears tasks. The box prop is only
    /// created if its model loads within the 1000 ms request.
    /// </summary>
    private void StartCarryingBoxRoutine()
    {
        Ped player = Game.Player.Character;
        restoState = "CARRYING_BOX";
        
        // Load clean carrying box animation dictionary from base GTA V files
        Function.Call(Hash.REQUEST_ANIM_DICT, "anim@heists@box_carrying@");
        while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, "anim@heists@box_carrying@")) Script.Yield();
        
        // Apply continuous looping carrying posture
        player.Task.PlayAnimation("anim@heists@box_carrying@", "idle", 8.0f, -8.0f, -1, AnimationFlags.Loop, 0.0f);

        // Load solid cardboard box asset safely
        Model boxModel = new Model("prop_paper_box_01");
        // The box is optional. If the model is not loaded after the request, the animation still
        // plays and carriedBoxProp stays null.
        boxModel.Request(1000);
        if (boxModel.IsLoaded)
        {
            carriedBoxProp = World.CreateProp(boxModel, player.Position, false, false);
            
            // Attach box in front of the player
            Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, carriedBoxProp.Handle, player.Handle, 0, 
                0.0f, 0.4f, 0.0f, 0.0f, 0.0f, 0.0f, true, true, false, true, 1, true);
        }
    }

    /// <summary>
    /// Called when the unload finishes and again from EndMission, so it must tolerate a null or
    /// already deleted prop.
    /// </summary>
    private void StopCarryingBoxRoutine()
    {
        Ped player = Game.Player.Character;
        restoState = "DRIVING";
        // ClearAll ends the looping carry animation, which would otherwise play indefinitely.
        player.Task.ClearAll();
        
        if (carriedBoxProp != null && carriedBoxProp.Exists())
        {
            carriedBoxProp.Delete();
            carriedBoxProp = null;
        }
    }

    /// <summary>
    /// Invoked from the menu click. The level gate is checked here and not in HandleMenuInput, so a
    /// locked row can be clicked but only posts a notice and keeps the menu open.
    /// </summary>
    private void StartMission(int index)
    {
        var mission = ReadyMissions[index];
        
        // CHECK IF PLAYER HAS ENOUGH LEVEL
        if (CurrentLevel < mission.RequiredLevel)
        {
            UI.Notification.PostTicker($"~r~Insufficient level ! Required : level {mission.RequiredLevel}.", false);
            return;
        }

        // The menu is closed and mission state is set before anything is spawned; a truck that
        // fails to load ends the start below.
        isMenuOpen = false;
        // State is set before spawning. On the load failure below only isOnMission is reverted,
        // and the menu stays closed.
        isOnMission = true;
        currentMissionIndex = index;
        currentStepIndex = 0;
        restoState = "DRIVING";

        // Spawn Truck
        Model truckModel = new Model(mission.TruckModel);
        truckModel.Request(1000);
        // If the model does not load within one second, no truck is created and the mission does
        // not start.
        if (truckModel.IsLoaded)
        {
            // The player is placed straight into the driver seat, so the first step starts with
            // the player already driving.
            activeTruck = World.CreateVehicle(truckModel, mission.TruckSpawn, mission.TruckHeading);
            Game.Player.Character.SetIntoVehicle(activeTruck, VehicleSeat.Driver);
        }
        else
        {
            isOnMission = false;
            UI.Notification.PostTicker("~r~Error :~w~ The truck could not be loaded.", false);
            return;
        }

        // Spawn Trailer (if model is defined)
        if (!string.IsNullOrEmpty(mission.TrailerModel))
        {
            Model trailerModel = new Model(mission.TrailerModel);
            // A trailer that fails to load within 1000 ms is not treated as an error; the mission
            // continues with the truck alone.
            trailerModel.Request(1000);
            if (trailerModel.IsLoaded)
            {
                activeTrailer = World.CreateVehicle(trailerModel, mission.TrailerSpawn, mission.TrailerHeading);
                // Physically attach the trailer behind the truck
                Function.Call(Hash.ATTACH_VEHICLE_TO_TRAILER, activeTruck.Handle, activeTrailer.Handle, 10.0f);
            }
        }

        UpdateStepBlip();
        UI.Notification.PostTicker("~o~Mission started !~w~ Follow the GPS route.", false);
    }

    /// <summary>
    /// Only called after an unload, which never happens on the last step, so the incremented index
    /// never passes Steps.Count - 1.
    /// </summary>
    private void AdvanceStep()
    {
        currentStepIndex++;
        UpdateStepBlip();

        // The message depends on the new index: reaching the last step means only the depot return
        // remains.
        if (currentStepIndex == ReadyMissions[currentMissionIndex].Steps.Count - 1)
        {
            UI.Notification.PostTicker("~g~Tour finished !~w~ Bring the truck back to the depot.", false);
        }
        else
        {
            UI.Notification.PostTicker("~g~Delivery confirmed.~w~ Go to the next stop.", false);
        }
    }

    /// <summary>
    /// Cleans up the entities, then pays out and resets the indices last, because the mission is
    /// looked up by currentMissionIndex first.
    /// </summary>
    private void EndMission()
    {
        var mission = ReadyMissions[currentMissionIndex];
        
        if (activeTruck != null && activeTruck.Exists()) activeTruck.Delete();
        if (activeTrailer != null && activeTrailer.Exists()) activeTrailer.Delete();
        if (activeStepBlip != null && activeStepBlip.Exists()) activeStepBlip.Delete();
        
        StopCarryingBoxRoutine();
        
        // Example: the restaurant mission adds 150 money and 300 XP; the boat mission has XPReward
        // 0, so it pays money only and skips AddXP and its save.
        Game.Player.Money += mission.MoneyReward;
        
        if (mission.XPReward > 0)
        {
            // Add XP and save progression to disk
            AddXP(mission.XPReward); 
        }

        string xpNotification = mission.XPReward > 0 ? $"(~b~+ {mission.XPReward} XP~w~)" : "";
        UI.Notification.PostTicker($"~g~Sucessful tour !~w~ Gain : {mission.MoneyReward}$ {xpNotification}.", true);
        isOnMission = false;
        currentMissionIndex = -1;
        currentStepIndex = -1;
    }

    /// <summary>
    /// Deletes the previous blip first, so only one step blip exists at a time. SET_BLIP_ROUTE then
    /// gives that point a GPS route.
    /// </summary>
    private void UpdateStepBlip()
    {
        if (activeStepBlip != null && activeStepBlip.Exists()) activeStepBlip.Delete();

        var step = ReadyMissions[currentMissionIndex].Steps[currentStepIndex];
        bool isFinalStep = (currentStepIndex == ReadyMissions[currentMissionIndex].Steps.Count - 1);
        
        activeStepBlip = World.CreateBlip(step);
        // Sprite 473 marks the final step, the same sprite as the depot blip; every other step
        // uses sprite 1.
        int icon = isFinalStep ? 473 : 1; 
        Function.Call(Hash.SET_BLIP_SPRITE, activeStepBlip.Handle, icon);
        Function.Call(Hash.SET_BLIP_COLOUR, activeStepBlip.Handle, 47);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_SET_BLIP_NAME, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, isFinalStep ? "Return to depot" : "Delivery point");
        Function.Call(Hash.END_TEXT_COMMAND_SET_BLIP_NAME, activeStepBlip.Handle);
        Function.Call(Hash.SET_BLIP_ROUTE, activeStepBlip.Handle, true);
    }

    /// <summary>
    /// Redrawn every frame while the menu is open. The panel spans y 0.175 to 0.825 around a 0.5
    /// centre, and the mission rows start at 0.45, 0.06 apart.
    /// </summary>
    private void DrawMenuUI()
    {
        DrawRect(0.5f, 0.5f, 0.4f, 0.65f, blackBg);
        DrawRect(0.5f, 0.18f, 0.4f, 0.008f, orangeTheme); 
        DrawText("Delivery hub", 0.5f, 0.20f, 0.55f, orangeTheme, true);

        // Calcul of the needed XP
        int xpNeeded = 1000 + ((CurrentLevel - 1) * 500);
        
        // Player level
        DrawText($"Deliver level : {CurrentLevel} / 100", 0.5f, 0.28f, 0.40f, System.Drawing.Color.White, true);
        
        // Player XP
        float barWidth = 0.30f;
        // Example: level 3 needs 1000 + 2 * 500 = 2000 XP; with 500 XP the ratio is 0.25.
        float xpRatio = (float)CurrentXP / xpNeeded;
        DrawRect(0.5f, 0.33f, barWidth, 0.015f, System.Drawing.Color.FromArgb(100, 50, 50, 50)); // Bar background
        // The fill is centred so its left edge stays at 0.35, the background's left edge. At ratio
        // 0.25 the width is 0.075 and the centre is 0.3875.
        DrawRect(0.5f - (barWidth / 2) + ((barWidth * xpRatio) / 2), 0.33f, barWidth * xpRatio, 0.015f, orangeTheme); // XP bar
        DrawText($"{CurrentXP} / {xpNeeded} XP", 0.5f, 0.35f, 0.30f, System.Drawing.Color.LightGray, true);

        // List of all missions and the player need level to do unlocked mission
        for (int i = 0; i < ReadyMissions.Count; i++)
        {
            // Must match the row positions in HandleMenuInput, or hovering and clicking will
            // select a different row than the one drawn.
            float itemY = 0.45f + (i * 0.06f);
            System.Drawing.Color textColor = (hoveredMissionIndex == i) ? orangeTheme : System.Drawing.Color.White;
            
            // The red required-level tag appears only while the player is below that mission's
            // level.
            string lockLvl = (CurrentLevel < ReadyMissions[i].RequiredLevel) ? $" ~r~(Nv.{ReadyMissions[i].RequiredLevel})" : "";
            
            DrawText($"{ReadyMissions[i].Name}{lockLvl} - ~g~{ReadyMissions[i].MoneyReward}$", 0.5f, itemY, 0.38f, textColor, true);
        }

        DrawText("Right click to EXIT", 0.5f, 0.78f, 0.30f, System.Drawing.Color.Gray, true);
    }

    /// <summary>
    /// Reads the cursor through two disabled-control values compared as normalised screen
    /// positions. Two controls count as a click and control 25 closes the menu, which the panel
    /// labels as right click.
    /// </summary>
    private void HandleMenuInput()
    {
        float mouseX = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 239);
        float mouseY = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 240);
        bool clicked = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 24) || 
                       Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 237);
        bool escape = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 25); 

        // Close menu
        if (escape)
        {
            // Closing is checked first, so a frame with both a close and a click only closes the
            // menu.
            isMenuOpen = false;
            return;
        }

        hoveredMissionIndex = -1;
        for (int i = 0; i < ReadyMissions.Count; i++)
        {
            float itemY = 0.45f + (i * 0.06f);
            // Each row's hit band runs from itemY - 0.02 to itemY + 0.03 and the next row's band
            // starts 0.04 below itemY, so bands never overlap. Example: row 2 at 0.57 is hit from
            // 0.55 to 0.60.
            if (mouseX >= 0.3f && mouseX <= 0.7f && mouseY >= itemY - 0.02f && mouseY <= itemY + 0.03f)
            {
                hoveredMissionIndex = i;
            }
        }

        if (clicked && hoveredMissionIndex != -1)
        {
            StartMission(hoveredMissionIndex);
        }
    }
    
    /// <summary>
    /// At level 100 it returns before adding XP or saving. The while loop can raise several levels
    /// from one reward, and the save runs after every XP gain below the cap.
    /// </summary>
    private void AddXP(int amount)
    {
        // Paramètres de progression : Niveau max 100
        if (CurrentLevel >= 100) return;

        CurrentXP += amount;
        
        // Calcul dynamique du seuil de passage de niveau : Plus le niveau est haut, plus l'XP est nécessaire
        // Niveau 1 -> nextLevel = 1000 XP, Niveau 2 -> 1500 XP, ect...
        int xpNeeded = 1000 + ((CurrentLevel - 1) * 500); 

        // Example: level 1 with 900 XP gains 600 to reach 1500, which is at least 1000, leaving
        // 500 XP at level 2. The new threshold is 1500, so the loop stops.
        while (CurrentXP >= xpNeeded && CurrentLevel < 100)
        {
            CurrentXP -= xpNeeded;
            CurrentLevel++;
            
            // Recalcul du palier suivant
            xpNeeded = 1000 + ((CurrentLevel - 1) * 500);
            
            UI.Notification.PostTicker($"~o~Level up !~w~ You are now a ~y~{CurrentLevel}~w~ deliver.", false);
        }

        // Sauvegarde dans le fichier de données
        SaveJobData();
    }
    
    /// <summary>
    /// Writes "level:xp" in the format LoadJobData splits on ':'. Any IO exception is discarded, so
    /// progress then stays only in memory.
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
    /// A missing file, a format that is not two parts, or unparsable numbers leave the static
    /// defaults or the already loaded value. Level is clamped to 1..100; XP is taken as read.
    /// </summary>
    private void LoadJobData()
    {
        if (System.IO.File.Exists(SavePath))
        {
            try
            {
                string[] data = System.IO.File.ReadAllText(SavePath).Split(':');
                if (data.Length == 2)
                {
                    if (int.TryParse(data[0], out int loadedLvl)) CurrentLevel = Math.Min(100, Math.Max(1, loadedLvl));
                    if (int.TryParse(data[1], out int loadedXp)) CurrentXP = loadedXp;
                }
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// DRAW_RECT places the rectangle by its centre, which is why callers compute centres from a
    /// left edge plus half the width.
    /// </summary>
    private void DrawRect(float x, float y, float width, float height, System.Drawing.Color color)
    {
        Function.Call(Hash.DRAW_RECT, x, y, width, height, color.R, color.G, color.B, color.A);
    }
    /// <summary>
    /// Font, scale, colour and centring are set before each draw because they apply to the next
    /// text command. With centred true, x is the text's horizontal centre.
    /// </summary>
    private void DrawText(string text, float x, float y, float scale, System.Drawing.Color color, bool centered = false)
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
