/*
 * Runs a set of farm activities in the game world, all driven by OnTick polling the player's
 * position and input once per frame. Harvest points and the processing workshop both go through
 * StartAction, which checks any required ingredient and stores the pending result; CompleteAction
 * applies it once the progress bar fills. Tractor missions lead the driver through an ordered list
 * of route points, adding one unit of cereal per point, and then ask for the tractor to be parked.
 * Deliveries pick a random order, take the goods from the inventory at a distant drop-off, and pay
 * the reward only when the van is parked back at the farm. Plain boolean and index fields hold the
 * state of each activity, and item counts live in InventoryScript's static Inventory, AddItem and
 * RemoveItem.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GTA;
using GTA.Input;
using GTA.Math;
using GTA.Native;
using GTA.UI;

/// <summary>
/// A tractor mission and a delivery keep separate flags, so both can run at once. A timed action,
/// while it loads, stops every other activity from updating.
/// </summary>
public class FermeScript : Script
{
    // -------------------------------------------------------
    // COORDONNÉES
    // -------------------------------------------------------
    private Vector3 posFraise        = new Vector3(2399.182f,  4995.765f,  45.932f);
    private Vector3 posOrange        = new Vector3(2389.466f,  4991.434f,  45.127f);
    private Vector3 posPomme         = new Vector3(2362.884f,  4976.767f,  43.291f);
    private Vector3 posLait          = new Vector3(2406.354f,  5023.300f,  46.120f);
    private Vector3 posOeuf          = new Vector3(2380.051f,  5040.123f,  46.264f);
    
    /// <summary>
    /// The player stands here to open the tractor menu. The tractor and trailer spawn at the points
    /// below, facing the headings given in degrees.
    /// </summary>
    private Vector3 tractorMissionStart = new Vector3(2416.421f, 4993.414f, 46.188f);
    private Vector3 tractorSpawn        = new Vector3(2408.916f, 4985.889f, 46.172f);
    private float tractorHeading        = 137.859f;
    private Vector3 trailerSpawn        = new Vector3(2413.384f, 4990.463f, 46.230f);
    private float trailerHeading        = 133.954f;
    /// <summary>
    /// Same coordinates as trailerSpawn, so the mission ends at the spot where the trailer first
    /// appeared.
    /// </summary>
    private Vector3 tractorReturnPoint  = new Vector3(2413.384f, 4990.463f, 46.230f);

    // Listes de Markers pour les parcours
    private List<Vector3> bleMarkers = new List<Vector3> {
        new Vector3(2575.40f, 4869.781f, 35.940f), new Vector3(2583.199f, 4861.878f, 35.255f), new Vector3(2592.826f, 4852.708f, 35.237f), 
        new Vector3(2600.519f, 4846.079f, 35.089f), new Vector3(2613.898f, 4846.673f, 34.448f), new Vector3(2604.873f, 4857.568f, 35.133f), 
        new Vector3(2596.062f, 4868.025f, 35.492f), new Vector3(2586.508f, 4878.313f, 35.551f), new Vector3(2578.411f, 4887.689f, 36.476f), 
        new Vector3(2571.532f, 4895.340f, 37.296f), new Vector3(2575.148f, 4900.202f, 37.337f), new Vector3(2582.588f, 4891.541f, 36.482f), 
        new Vector3(2590.714f, 4882.467f, 35.699f), new Vector3(2598.469f, 4873.877f, 35.473f), new Vector3(2605.354f, 4866.007f, 35.220f), 
        new Vector3(2613.051f, 4856.331f, 34.690f), new Vector3(2623.164f, 4858.173f, 34.180f), new Vector3(2616.515f, 4865.040f, 34.613f), 
        new Vector3(2608.701f, 4873.276f, 35.109f), new Vector3(2603.355f, 4881.770f, 35.565f), new Vector3(2595.361f, 4892.526f, 36.311f), 
        new Vector3(2587.346f, 4901.419f, 36.986f), new Vector3(2594.260f, 4907.398f, 37.247f), new Vector3(2600.905f, 4896.292f, 36.519f), 
        new Vector3(2610.659f, 4883.910f, 35.398f), new Vector3(2617.903f, 4874.397f, 34.673f), new Vector3(2625.723f, 4863.105f, 34.105f), 
        new Vector3(2631.824f, 4855.124f, 33.827f)
    };

    /// <summary>
    /// Route for Corn missions, visited in list order. It holds the same 28 points as bleMarkers,
    /// which Wheat missions use. Each point reached adds one unit, so a finished route yields 28
    /// units.
    /// </summary>
    private List<Vector3> maisMarkers = new List<Vector3> {
        new Vector3(2575.40f, 4869.781f, 35.940f), new Vector3(2583.199f, 4861.878f, 35.255f), new Vector3(2592.826f, 4852.708f, 35.237f), 
        new Vector3(2600.519f, 4846.079f, 35.089f), new Vector3(2613.898f, 4846.673f, 34.448f), new Vector3(2604.873f, 4857.568f, 35.133f), 
        new Vector3(2596.062f, 4868.025f, 35.492f), new Vector3(2586.508f, 4878.313f, 35.551f), new Vector3(2578.411f, 4887.689f, 36.476f), 
        new Vector3(2571.532f, 4895.340f, 37.296f), new Vector3(2575.148f, 4900.202f, 37.337f), new Vector3(2582.588f, 4891.541f, 36.482f), 
        new Vector3(2590.714f, 4882.467f, 35.699f), new Vector3(2598.469f, 4873.877f, 35.473f), new Vector3(2605.354f, 4866.007f, 35.220f), 
        new Vector3(2613.051f, 4856.331f, 34.690f), new Vector3(2623.164f, 4858.173f, 34.180f), new Vector3(2616.515f, 4865.040f, 34.613f), 
        new Vector3(2608.701f, 4873.276f, 35.109f), new Vector3(2603.355f, 4881.770f, 35.565f), new Vector3(2595.361f, 4892.526f, 36.311f), 
        new Vector3(2587.346f, 4901.419f, 36.986f), new Vector3(2594.260f, 4907.398f, 37.247f), new Vector3(2600.905f, 4896.292f, 36.519f), 
        new Vector3(2610.659f, 4883.910f, 35.398f), new Vector3(2617.903f, 4874.397f, 34.673f), new Vector3(2625.723f, 4863.105f, 34.105f), 
        new Vector3(2631.824f, 4855.124f, 33.827f)
    };

    /// <summary>
    /// Standing within 1.5 m of this spot and pressing the interact control opens DrawCraftMenu.
    /// </summary>
    private Vector3 craftLocation   = new Vector3(2432.987f, 4975.421f, 46.571f);

    /// <summary>
    /// Start and return share coordinates, and StartDelivery spawns the van at deliveryReturnPoint.
    /// The van therefore appears, and is parked, where the delivery was requested.
    /// </summary>
    private Vector3 deliveryStartPoint  = new Vector3(2469.451f, 4955.511f, 45.115f);
    /// <summary>
    /// Step 0 of a delivery ends here, with the player on foot.
    /// </summary>
    private Vector3 deliveryDropoffPoint= new Vector3(55.140f, -1739.354f, 29.592f);
    private Vector3 deliveryReturnPoint = new Vector3(2469.451f, 4955.511f, 45.115f);
    private float deliveryVehicleHeading= 234.609f;

    // -------------------------------------------------------
    // ÉTAT DES MENUS ET ACTIONS
    // -------------------------------------------------------
    private bool isActionLoading = false;
    /// <summary>
    /// Game time in milliseconds when the action began. OnTick divides the time since then by
    /// actionDuration to get the progress.
    /// </summary>
    private int actionStartTime = 0;
    /// <summary>
    /// Every StartAction call overwrites this initial value, so it only matters before the first
    /// action.
    /// </summary>
    private int actionDuration = 4000;
    
    /// <summary>
    /// StartAction fills the pending fields and CompleteAction applies them. An empty ingredient
    /// with quantity 0 (a harvest) means nothing is consumed.
    /// </summary>
    private string pendingActionItem = "";       
    private int pendingActionQty = 1;            
    private string pendingIngredient = "";       
    private int pendingIngredientQty = 0;        
    /// <summary>
    /// Label drawn in front of the percentage on the progress bar.
    /// </summary>
    private string actionText = ""; 

    /// <summary>
    /// While either menu flag is true, OnTick skips the zone prompts and draws the menu with a
    /// mouse cursor.
    /// </summary>
    private bool isTractorMenuOpen = false;
    /// <summary>
    /// True for both the driving and the returning phase. It also hides the start marker, so a
    /// second mission cannot be opened meanwhile.
    /// </summary>
    private bool isTractorMissionActive = false;
    /// <summary>
    /// Switches the tick from visiting route points to showing the parking marker.
    /// </summary>
    private bool isReturningTractor = false;
    /// <summary>
    /// Either "Wheat" or "Corn". It picks the route and doubles as the inventory item name added at
    /// each point.
    /// </summary>
    private string tractorMissionType = "";       
    /// <summary>
    /// Index into the current route of the next point to reach. It equals the route's Count once
    /// the route is done.
    /// </summary>
    private int currentFieldIndex = 0;
    /// <summary>
    /// Vehicles spawned for the mission. The park step deletes them, and a destroyed tractor also
    /// deletes the trailer.
    /// </summary>
    private Vehicle activeTractor = null;
    private Vehicle activeTrailer = null;
    /// <summary>
    /// The single route blip. UpdateTractorBlip deletes and replaces it at each step.
    /// </summary>
    private Blip activeFieldBlip = null;

    private bool isCraftMenuOpen = false;
    /// <summary>
    /// Set anew every frame in DrawCraftMenu. It stays null when the cursor is over no row.
    /// </summary>
    private string hoveredCraftItem = null;
    /// <summary>
    /// Parallel to craftIngredients: recipe i turns 10 of craftIngredients[i] into one
    /// craftNames[i]. The names must match the inventory keys StartDelivery asks for.
    /// </summary>
    private string[] craftNames = { "Wheat Flour", "Corn flour", "Strawberry juice", "Orange Juice", "Appel Juice" };
    private string[] craftIngredients = { "Wheat", "Corn", "Strawberry", "Orange", "Appel" };

    // Livraison
    private bool isDeliveryActive = false;
    /// <summary>
    /// 0 while heading to the drop-off with the goods, 1 after handing them over, while driving
    /// back.
    /// </summary>
    private int deliveryStep = 0;
    /// <summary>
    /// Set only when the van model loads. OnTick ends the delivery if it is null, missing or dead.
    /// </summary>
    private Vehicle activeDeliveryTruck = null;
    private Blip deliveryDestBlip = null;
    /// <summary>
    /// Maps item name to required quantity. StartDelivery rebuilds it, and the order panel and
    /// TryCompleteDelivery both read it.
    /// </summary>
    private Dictionary<string, int> currentOrder = new Dictionary<string, int>();
    /// <summary>
    /// Sum of 20 per requested unit. It is paid only in EndDelivery.
    /// </summary>
    private int totalDeliveryReward = 0;

    // COULEURS
    private Color greenTheme = Color.FromArgb(255, 39, 174, 96);
    /// <summary>
    /// Alpha 220 leaves the menu backgrounds slightly see-through.
    /// </summary>
    private Color blackBg = Color.FromArgb(220, 0, 0, 0);

    /// <summary>
    /// Registers the per-frame handler and places the permanent map blips once.
    /// </summary>
    public FermeScript()
    {
        Tick += OnTick;
        // These blips are created once and this class never deletes them.
        SetupBlips();
    }

    private void SetupBlips()
    {
        // Sprite ids pick the map icon. Harvest points share one icon, and each of the other three
        // activities has its own.
        CreateGreenBlip(posFraise, 478, "Harvest: Strawberry");
        CreateGreenBlip(posOrange, 478, "Harvest: Orange");
        CreateGreenBlip(posPomme, 478, "Harvest: Appel");
        CreateGreenBlip(posLait, 478, "Harvest: Milk");
        CreateGreenBlip(posOeuf, 478, "Harvest: Egg");
        CreateGreenBlip(tractorMissionStart, 531, "Field missions (Tractor)");
        CreateGreenBlip(craftLocation, 408, "Processing workshop");
        CreateGreenBlip(deliveryStartPoint, 318, "Farm deliveries");
    }

    /// <summary>
    /// Colour 52 and the short-range flag are the same for all the farm blips. Short-range blips
    /// appear only when the player is near.
    /// </summary>
    private void CreateGreenBlip(Vector3 pos, int spriteId, string name)
    {
        Blip b = World.CreateBlip(pos);
        Function.Call(Hash.SET_BLIP_SPRITE, b.Handle, spriteId);
        Function.Call(Hash.SET_BLIP_COLOUR, b.Handle, 52);
        Function.Call(Hash.SET_BLIP_AS_SHORT_RANGE, b.Handle, true);
        
        // The name is set through a begin/add/end text command sequence. The three calls must stay
        // in this order and use the blip's handle at the end.
        Function.Call(Hash.BEGIN_TEXT_COMMAND_SET_BLIP_NAME, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, name);
        Function.Call(Hash.END_TEXT_COMMAND_SET_BLIP_NAME, b.Handle);
    }

    /// <summary>
    /// Order each frame: a running timed action (which returns early), then zone prompts, then
    /// tractor mission updates, then delivery updates, and last the menus drawn on top.
    /// </summary>
    void OnTick(object sender, EventArgs e)
    {
        Ped player = Game.Player.Character;

        if (isActionLoading)
        {
            // Blocks movement and other input for the length of the action. This also makes the
            // player stay put until the bar fills.
            Controls.DisableAllControlActionsThisFrame(0); 
            int elapsed = Game.GameTime - actionStartTime;
            // Progress is clamped to 1. For example, a 3000 ms harvest with 1500 ms elapsed gives
            // 0.5, and the label shows 50%.
            float progress = Math.Min(1.0f, (float)elapsed / actionDuration);
            
            DrawRect(0.5f, 0.85f, 0.20f, 0.02f, Color.FromArgb(100, 0, 0, 0));
            // The centre moves by half the width, so the bar's left edge stays at 0.40, the
            // background's left edge. At progress 0.5 the bar is 0.10 wide and centred at 0.45.
            DrawRect(0.40f + (0.10f * progress), 0.85f, 0.20f * progress, 0.02f, greenTheme);
            DrawText(string.Format("{0}... {1}%", actionText, (int)(progress * 100)), 0.5f, 0.81f, 0.35f, Color.White, true);

            if (progress >= 1.0f) CompleteAction();
            // Returning here skips every mission, delivery and menu update until CompleteAction
            // has run.
            return; 
        }

        // Zone prompts are skipped while a menu is open, so pressing the interact control cannot
        // reopen or start something under the menu.
        if (!isTractorMenuOpen && !isCraftMenuOpen && !isActionLoading)
        {
            CheckHarvestZone(player, posFraise, "Strawberry");
            CheckHarvestZone(player, posOrange, "Orange");
            CheckHarvestZone(player, posPomme, "Appel");
            CheckHarvestZone(player, posLait, "Milk");
            CheckHarvestZone(player, posOeuf, "Egg");

            // The marker shows within 15 m, and the prompt needs 1.5 m. Unlike the harvest points,
            // this does not require the player to be on foot.
            if (player.Position.DistanceTo(tractorMissionStart) < 15f && !isTractorMissionActive)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, tractorMissionStart - new Vector3(0, 0, 1.0f), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1f), Color.FromArgb(120, 39, 174, 96));
                if (player.Position.DistanceTo(tractorMissionStart) < 1.5f)
                {
                    Screen.ShowSubtitle("Push ~g~E~w~ to harvest the cereals.");
                    // Control 51 is read through the disabled variant, which reports presses
                    // whether or not controls were disabled this frame.
                    if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 51)) isTractorMenuOpen = true;
                }
            }

            if (player.Position.DistanceTo(craftLocation) < 15f)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, craftLocation - new Vector3(0, 0, 1.0f), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1f), Color.FromArgb(120, 39, 174, 96));
                if (player.Position.DistanceTo(craftLocation) < 1.5f)
                {
                    Screen.ShowSubtitle("Press ~g~E~w~ to open the processing workshop.");
                    if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 51)) isCraftMenuOpen = true;
                }
            }

            if (player.Position.DistanceTo(deliveryStartPoint) < 15f && !isDeliveryActive)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, deliveryStartPoint - new Vector3(0, 0, 1.0f), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1f), Color.FromArgb(120, 39, 174, 96));
                if (player.Position.DistanceTo(deliveryStartPoint) < 1.5f)
                {
                    Screen.ShowSubtitle("Press ~g~E~w~ to start a delivery.");
                    // Starts straight away, with no menu. The !isDeliveryActive test above keeps a
                    // second order from replacing a running one.
                    if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 51)) StartDelivery();
                }
            }
        }

        // Runs even while a menu is open, because only the zone prompts are gated by the menu
        // flags.
        if (isTractorMissionActive)
        {
            // A destroyed or vanished tractor can never be parked, so the mission ends.
            if (activeTractor == null || !activeTractor.Exists() || activeTractor.IsDead)
            {
                if (activeTrailer != null) activeTrailer.Delete();
                if (activeFieldBlip != null) activeFieldBlip.Delete();
                isTractorMissionActive = false;
                GTA.UI.Notification.PostTicker("~r~Your tractor has been destroyed. End of the mission.", false, false);
            }
            else if (!isReturningTractor)
            {
                // Any type other than "Wheat" uses the corn route.
                List<Vector3> currentFields = (tractorMissionType == "Wheat") ? bleMarkers : maisMarkers;
                Vector3 fieldTarget = currentFields[currentFieldIndex];

                World.DrawMarker(MarkerType.VerticalCylinder, fieldTarget - new Vector3(0, 0, 1.0f), Vector3.Zero, Vector3.Zero, new Vector3(4.0f, 4.0f, 1f), Color.FromArgb(120, 241, 196, 15));
                
                // The row only counts while the player is driving the spawned tractor.
                if (player.IsInVehicle(activeTractor) && player.Position.DistanceTo(fieldTarget) < 4.5f)
                {
                    // Adds one unit named after the mission type. Advancing the index right after
                    // means each point pays once, even if the tractor stays inside the radius.
                    InventoryScript.AddItem(tractorMissionType, 1);
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "PICK_UP", "HUD_FRONTEND_DEFAULT_SOUNDSET", 1);
                    
                    currentFieldIndex++;
                    // With 28 points, reaching index 27 sets the index to 28, which equals Count
                    // and switches to the return phase.
                    if (currentFieldIndex >= currentFields.Count)
                    {
                        isReturningTractor = true;
                        UpdateTractorBlip(tractorReturnPoint, "Back barn");
                        GTA.UI.Notification.PostTicker("~g~Field completed !~w~ Park the tractor in the barn.", false, false);
                    }
                    else
                    {
                        UpdateTractorBlip(currentFields[currentFieldIndex], "Next row");
                    }
                }
            }
            else
            {
                World.DrawMarker(MarkerType.VerticalCylinder, tractorReturnPoint - new Vector3(0, 0, 1.0f), Vector3.Zero, Vector3.Zero, new Vector3(4.0f, 4.0f, 1f), Color.FromArgb(120, 231, 76, 60));
                // Parking needs the player inside the spawned tractor and within 4.5 m of the barn
                // point.
                if (player.IsInVehicle(activeTractor) && player.Position.DistanceTo(tractorReturnPoint) < 4.5f)
                {
                    Screen.ShowSubtitle("Press ~r~E~w~ to park the tractor.");
                    if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 51))
                    {
                        // Deleting the tractor, trailer and blip here cleans up a finished
                        // mission. isReturningTractor stays true, and StartTractorMission
                        // resets it.
                        if (activeTractor != null) activeTractor.Delete();
                        if (activeTrailer != null) activeTrailer.Delete();
                        if (activeFieldBlip != null) activeFieldBlip.Delete();
                        isTractorMissionActive = false;
                        GTA.UI.Notification.PostTicker("~g~Equipment stored.", false, false);
                    }
                }
            }
        }

        if (isDeliveryActive)
        {
            // The order panel is drawn every frame while the delivery is active, including the
            // drive back after drop-off.
            DrawDeliveryUI();
            // A destroyed or vanished van can never be parked, so the delivery ends unpaid.
            if (activeDeliveryTruck == null || !activeDeliveryTruck.Exists() || activeDeliveryTruck.IsDead)
            {
                if (deliveryDestBlip != null) deliveryDestBlip.Delete();
                isDeliveryActive = false;
                GTA.UI.Notification.PostTicker("~r~Your van has been destroyed. End of the delivery.", false, false);
            }
            else if (deliveryStep == 0)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, deliveryDropoffPoint - new Vector3(0, 0, 1.0f), Vector3.Zero, Vector3.Zero, new Vector3(3f, 3f, 1f), Color.FromArgb(120, 255, 105, 180));
                // The hand-over needs the player on foot within 3.5 m of the drop-off.
                if (player.Position.DistanceTo(deliveryDropoffPoint) < 3.5f && !player.IsInVehicle())
                {
                    Screen.ShowSubtitle("Press ~p~E~w~ to deliver the merchandise.");
                    if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 51)) TryCompleteDelivery();
                }
            }
            else if (deliveryStep == 1)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, deliveryReturnPoint - new Vector3(0, 0, 1.0f), Vector3.Zero, Vector3.Zero, new Vector3(4.0f, 4.0f, 1f), Color.FromArgb(120, 231, 76, 60));
                // The reward is only claimable from inside the delivery van.
                if (player.Position.DistanceTo(deliveryReturnPoint) < 4.5f && player.IsInVehicle(activeDeliveryTruck))
                {
                    Screen.ShowSubtitle("Press ~r~E~w~ to park the vehicle and earn money.");
                    if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 51)) EndDelivery();
                }
            }
        }

        // Drawn last so the menu sits above markers and the order panel. Controls are disabled,
        // but the menus read them through the disabled-control natives.
        if (isTractorMenuOpen || isCraftMenuOpen)
        {
            Controls.DisableAllControlActionsThisFrame(0);
            // The cursor must be requested every frame to stay visible.
            Function.Call(Hash.SET_MOUSE_CURSOR_THIS_FRAME);
            if (isTractorMenuOpen) DrawTractorMenu();
            if (isCraftMenuOpen) DrawCraftMenu();
        }
    }

    /// <summary>
    /// The marker shows within 15 m, and the prompt and key need 1.5 m with the player on foot. It
    /// is called once per harvest point each frame.
    /// </summary>
    private void CheckHarvestZone(Ped player, Vector3 pos, string item)
    {
        if (player.Position.DistanceTo(pos) < 15f)
        {
            World.DrawMarker(MarkerType.VerticalCylinder, pos - new Vector3(0, 0, 1.0f), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1f), Color.FromArgb(120, 39, 174, 96));
            if (player.Position.DistanceTo(pos) < 1.5f && !player.IsInVehicle())
            {
                Screen.ShowSubtitle("Press ~g~E~w~ to harvest : " + item + ".");
                if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 51))
                {
                    // Harvests take 3000 ms, give one unit and consume nothing.
                    StartAction("Harvesting...", item, 1, "", 0, 3000);
                }
            }
        }
    }

    /// <summary>
    /// Both menus are closed before the ingredient check, so a failed craft still closes the
    /// workshop menu. The ingredient is only checked here; CompleteAction removes it.
    /// </summary>
    private void StartAction(string actionName, string itemToGive, int qtyToGive, string itemToRemove, int qtyToRemove, int duration)
    {
        isTractorMenuOpen = false;
        isCraftMenuOpen = false;
        
        if (qtyToRemove > 0)
        {
            // A missing key counts as zero. For example, holding 7 Wheat when 10 are needed shows
            // the error and starts nothing.
            if (!InventoryScript.Inventory.ContainsKey(itemToRemove) || InventoryScript.Inventory[itemToRemove] < qtyToRemove)
            {
                GTA.UI.Notification.PostTicker(string.Format("~r~Error :~w~ You must have {0}x {1}.", qtyToRemove, itemToRemove), false, false);
                return;
            }
        }

        actionText = actionName;
        pendingActionItem = itemToGive;
        pendingActionQty = qtyToGive;
        pendingIngredient = itemToRemove;
        pendingIngredientQty = qtyToRemove;
        isActionLoading = true;
        actionStartTime = Game.GameTime;
        actionDuration = duration;
        // A duration of -1 with the loop flag keeps the animation playing until CompleteAction
        // clears the tasks.
        Game.Player.Character.Task.PlayAnimation("amb@prop_human_bum_bin@base", "base", 8f, -8f, -1, AnimationFlags.Loop, 0f);
    }

    /// <summary>
    /// Called from OnTick once the progress reaches 1. It clears the flag first, so it runs once
    /// per action.
    /// </summary>
    private void CompleteAction()
    {
        isActionLoading = false;
        Game.Player.Character.Task.ClearAll();
        // The ingredient is removed before the product is added. For a craft, 10 Orange become 1
        // Orange Juice.
        if (pendingIngredientQty > 0) InventoryScript.RemoveItem(pendingIngredient, pendingIngredientQty);
        InventoryScript.AddItem(pendingActionItem, pendingActionQty);
        GTA.UI.Notification.PostTicker(string.Format("~g~Succes !~w~ +{0} {1}.", pendingActionQty, pendingActionItem), false, false);
    }

    /// <summary>
    /// Called from the tractor menu. It resets the route index and the return flag, so a new
    /// mission always begins at the first point.
    /// </summary>
    private void StartTractorMission(string type)
    {
        isTractorMenuOpen = false;
        tractorMissionType = type;
        // The active flag is set before loading and cleared again if the tractor model fails to
        // load.
        isTractorMissionActive = true;
        isReturningTractor = false;
        currentFieldIndex = 0;

        Model tractorModel = new Model("tractor2");
        // Request waits up to 1000 ms. If the model is still not loaded, no tractor is spawned
        // and the mission does not start.
        tractorModel.Request(1000); 
        if (tractorModel.IsLoaded)
        {
            activeTractor = World.CreateVehicle(tractorModel, tractorSpawn, tractorHeading);
            // Seats the player as driver right away, which the route check needs.
            Game.Player.Character.SetIntoVehicle(activeTractor, VehicleSeat.Driver); 
        }
        else
        {
            isTractorMissionActive = false;
            GTA.UI.Notification.PostTicker("~r~Error :~w~ The tractor could not be loaded.", false, false);
            return;
        }

        Model trailerModel = new Model("raketrailer");
        // The trailer is optional: if its model does not load, the mission goes on without one.
        trailerModel.Request(1000);
        if (trailerModel.IsLoaded)
        {
            activeTrailer = World.CreateVehicle(trailerModel, trailerSpawn, trailerHeading);
            // The trailer is attached to activeTractor, which spawned above.
            Function.Call(Hash.ATTACH_VEHICLE_TO_TRAILER, activeTractor.Handle, activeTrailer.Handle, 10.0f);
        }

        List<Vector3> targetMarkers = (tractorMissionType == "Wheat") ? bleMarkers : maisMarkers;
        // The route blip points at the first point; later points are set as each one is reached.
        UpdateTractorBlip(targetMarkers[0], "Next row");
        GTA.UI.Notification.PostTicker("~g~Mission " + type + " start !", false, false);
    }

    /// <summary>
    /// Keeps at most one route blip by deleting the previous one. Sprite 1 with route on draws a
    /// GPS path to the point.
    /// </summary>
    private void UpdateTractorBlip(Vector3 pos, string name)
    {
        if (activeFieldBlip != null) activeFieldBlip.Delete();
        activeFieldBlip = World.CreateBlip(pos);
        Function.Call(Hash.SET_BLIP_SPRITE, activeFieldBlip.Handle, 1);
        Function.Call(Hash.SET_BLIP_COLOUR, activeFieldBlip.Handle, 66);
        Function.Call(Hash.SET_BLIP_ROUTE, activeFieldBlip.Handle, true);
    }

    private void StartDelivery()
    {
        // Keys must match inventory names exactly, since TryCompleteDelivery looks them up by
        // string: they are the names the harvest and craftNames give.
        string[] possibleItems = { "Egg", "Milk", "Appel Juice", "Strawberry juice", "Orange Juice", "Wheat Flour", "Corn flour" };
        Random rnd = new Random();
        // Sorting by a random key shuffles the seven names, and Take(3) then yields three distinct
        // items.
        List<string> chosenItems = possibleItems.OrderBy(x => rnd.Next()).Take(3).ToList();
        
        currentOrder.Clear();
        totalDeliveryReward = 0;

        foreach (var item in chosenItems)
        {
            // Next's upper bound is exclusive, so each quantity is 5 to 10.
            int qty = rnd.Next(5, 11);
            currentOrder.Add(item, qty);
            // For example, quantities 5, 8 and 10 give (5 + 8 + 10) × 20 = 460. The total always
            // falls between 300 and 600.
            totalDeliveryReward += qty * 20;
        }

        Model truckModel = new Model("burrito3");
        truckModel.Request(1000);
        if (truckModel.IsLoaded)
        {
            activeDeliveryTruck = World.CreateVehicle(truckModel, deliveryReturnPoint, deliveryVehicleHeading);
            Game.Player.Character.SetIntoVehicle(activeDeliveryTruck, VehicleSeat.Driver);
        }

        // The delivery becomes active even when the van did not spawn.
        isDeliveryActive = true;
        deliveryStep = 0;

        // Sprite 1 with a route draws the GPS path to the drop-off.
        deliveryDestBlip = World.CreateBlip(deliveryDropoffPoint);
        Function.Call(Hash.SET_BLIP_SPRITE, deliveryDestBlip.Handle, 1);
        Function.Call(Hash.SET_BLIP_COLOUR, deliveryDestBlip.Handle, 8);
        Function.Call(Hash.SET_BLIP_ROUTE, deliveryDestBlip.Handle, true);

        GTA.UI.Notification.PostTicker("~g~Delivery started !~w~ Check the list.", false, false);
    }

    private void TryCompleteDelivery()
    {
        bool allOk = true;
        // Every line is checked before anything is removed, so an incomplete order leaves the
        // inventory untouched.
        foreach (var req in currentOrder)
        {
            if (!InventoryScript.Inventory.ContainsKey(req.Key) || InventoryScript.Inventory[req.Key] < req.Value) allOk = false;
        }

        if (allOk)
        {
            foreach (var req in currentOrder) InventoryScript.RemoveItem(req.Key, req.Value);
            // Moving to step 1 makes OnTick stop showing the drop-off and show the return marker.
            deliveryStep = 1; 
            
            if (deliveryDestBlip != null) deliveryDestBlip.Delete();
            deliveryDestBlip = World.CreateBlip(deliveryReturnPoint);
            // Same sprite and colour as the permanent delivery blip, now with a route back to the
            // farm.
            Function.Call(Hash.SET_BLIP_SPRITE, deliveryDestBlip.Handle, 318);
            Function.Call(Hash.SET_BLIP_COLOUR, deliveryDestBlip.Handle, 52);
            Function.Call(Hash.SET_BLIP_ROUTE, deliveryDestBlip.Handle, true);

            GTA.UI.Notification.PostTicker("~g~Customer delivered !~w~ Return to the farm to earn money.", false, false);
        }
        else GTA.UI.Notification.PostTicker("~r~Incomplete merchandise !~w~ Check the list.", false, false);
    }

    /// <summary>
    /// The only place the reward is paid. It runs only from step 1, after the goods were taken.
    /// </summary>
    private void EndDelivery()
    {
        if (activeDeliveryTruck != null) activeDeliveryTruck.Delete();
        if (deliveryDestBlip != null) deliveryDestBlip.Delete();
        
        Game.Player.Money += totalDeliveryReward;
        isDeliveryActive = false;
        
        GTA.UI.Notification.PostTicker(string.Format("~g~Delivery validated !~w~ You earn {0}$.", totalDeliveryReward), true, false);
    }

    private void DrawTractorMenu()
    {
        DrawRect(0.5f, 0.50f, 0.3f, 0.3f, blackBg); 
        DrawRect(0.5f, 0.35f, 0.3f, 0.008f, greenTheme);
        DrawText("Field management", 0.5f, 0.37f, 0.5f, greenTheme, true);

        // The cursor position is read as normalised screen coordinates, the same 0 to 1 space that
        // DrawRect and DrawText use.
        float cX = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 239);
        float cY = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 240);
        bool leftClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 24);

        // Closing is checked before any click, so a frame that closes the menu starts nothing.
        if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 25)) { isTractorMenuOpen = false; return; }

        // The hit box spans the panel's width (0.35 to 0.65) and a band around the row drawn at
        // 0.46.
        Color hBle = (cX > 0.35f && cX < 0.65f && cY > 0.45f && cY < 0.50f) ? greenTheme : Color.White;
        DrawText("Mission : Wheat field", 0.5f, 0.46f, 0.4f, hBle, true);
        // The click is tested through the hover colour, so the hit box above is the only click
        // area.
        if (leftClick && hBle == greenTheme) StartTractorMission("Wheat");

        Color hMais = (cX > 0.35f && cX < 0.65f && cY > 0.52f && cY < 0.57f) ? greenTheme : Color.White;
        DrawText("Mission : Corn field", 0.5f, 0.53f, 0.4f, hMais, true);
        if (leftClick && hMais == greenTheme) StartTractorMission("Corn");

        DrawText("Right click to EXIT", 0.5f, 0.62f, 0.3f, Color.Gray, true);
    }

    private void DrawCraftMenu()
    {
        DrawRect(0.5f, 0.50f, 0.38f, 0.45f, blackBg);
        DrawRect(0.5f, 0.28f, 0.38f, 0.008f, greenTheme);
        DrawText("Processing workshop", 0.5f, 0.30f, 0.5f, greenTheme, true);

        float cX = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 239);
        float cY = Function.Call<float>(Hash.GET_DISABLED_CONTROL_NORMAL, 0, 240);
        bool leftClick = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 24);

        if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 25)) { isCraftMenuOpen = false; return; }

        hoveredCraftItem = null;
        for (int i = 0; i < craftNames.Length; i++)
        {
            // Rows sit at 0.40, 0.45, 0.50, 0.55 and 0.60 for the five recipes.
            float yPos = 0.40f + (i * 0.05f);
            // Each row's band runs from 0.02 above to 0.03 below its y, so neighbouring bands
            // touch. On a shared edge the later row wins, because the loop overwrites the value.
            if (cX >= 0.31f && cX <= 0.69f && cY >= yPos - 0.02f && cY <= yPos + 0.03f) hoveredCraftItem = craftNames[i];
            Color labelColor = (hoveredCraftItem == craftNames[i]) ? greenTheme : Color.White;
            DrawText(craftNames[i] + " (10x " + craftIngredients[i] + ")", 0.5f, yPos, 0.38f, labelColor, true);
        }

        if (leftClick && hoveredCraftItem != null)
        {
            // Maps the hovered name back to its index so the matching ingredient comes from the
            // parallel array.
            int ctIdx = Array.IndexOf(craftNames, hoveredCraftItem);
            // Each craft takes 5000 ms and needs 10 ingredients for 1 product.
            StartAction("Processing...", craftNames[ctIdx], 1, craftIngredients[ctIdx], 10, 5000);
        }

        DrawText("Right click to EXIT", 0.5f, 0.68f, 0.3f, Color.Gray, true);
    }

    private void DrawDeliveryUI()
    {
        DrawRect(0.85f, 0.50f, 0.25f, 0.25f, Color.FromArgb(180, 0, 0, 0));
        DrawRect(0.85f, 0.37f, 0.25f, 0.008f, greenTheme);

        DrawText("Customer order", 0.85f, 0.39f, 0.4f, greenTheme, true);
        int ligne = 0;
        foreach (var req in currentOrder)
        {
            // Rows are 0.04 apart from 0.45, so three order lines end at 0.53, above the total at
            // 0.58.
            float rowY = 0.45f + (ligne * 0.04f);
            int have = InventoryScript.Inventory.ContainsKey(req.Key) ? InventoryScript.Inventory[req.Key] : 0;
            // A line turns green once the inventory holds at least the requested amount. A missing
            // item shows 0.
            Color c = have >= req.Value ? greenTheme : Color.White;
            DrawText(string.Format("- {0} : {1}/{2}", req.Key, have, req.Value), 0.74f, rowY, 0.35f, c, false);
            ligne++;
        }
        DrawText(string.Format("Total gain : ~g~{0}$", totalDeliveryReward), 0.85f, 0.58f, 0.35f, Color.White, true);
    }

    private void DrawRect(float x, float y, float width, float height, Color color)
    {
        // Draws for a single frame only, so callers must repeat it every tick.
        Function.Call(Hash.DRAW_RECT, x, y, width, height, color.R, color.G, color.B, color.A);
    }

    private void DrawText(string text, float x, float y, float scale, Color color, bool centered)
    {
        // The font, scale, colour and centring must be set before the begin/add/end text command,
        // and they apply only to that one draw.
        Function.Call(Hash.SET_TEXT_FONT, 0);
        Function.Call(Hash.SET_TEXT_SCALE, scale, scale);
        Function.Call(Hash.SET_TEXT_COLOUR, color.R, color.G, color.B, color.A);
        Function.Call(Hash.SET_TEXT_CENTRE, centered);
        Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
        Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
        Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y);
    }
}
