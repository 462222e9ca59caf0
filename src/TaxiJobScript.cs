/*
 * Runs a taxi shift from a depot marked on the map. Near the depot a yellow marker lets the player
 * press E to spawn a taxi and be seated as driver. While on duty, the same spot shows a red marker
 * where E ends the shift and deletes the taxi. If the taxi is destroyed or no longer exists, the
 * shift ends by itself. isOnDuty and activeTaxi change together: both are set in SpawnTaxi and
 * cleared when the shift ends.
 */
using System;
using System.Drawing;
using GTA;
using GTA.Math;
using GTA.UI;
using GTA.Input;
using GTA.Native;

public class TaxiJobScript : Script
{
    // --- VARIABLES DU JOB ---
    private Vector3 jobLocation = new Vector3(908.003f, -175.971f, 74.154f);
    /// <summary>
    /// Heading in degrees given to the spawned taxi.
    /// </summary>
    float jobHeading = 240.028f;
    private bool isOnDuty = false;
    private Vehicle activeTaxi = null;

    public TaxiJobScript()
    {
        Tick += OnTick;
        SetupDepotBlip();
    }

    private void SetupDepotBlip()
    {
        // Only a local holds the blip, so the script never refers to it again.
        Blip depotBlip = World.CreateBlip(jobLocation);
        depotBlip.Sprite = BlipSprite.Taxi;
        depotBlip.Color = BlipColor.Yellow;
        depotBlip.Name = "Taxi depot";
        depotBlip.IsShortRange = true;
    }

    private void OnTick(object sender, EventArgs e)
    {

        Ped player = Game.Player.Character;

        // 2. SI LE JOUEUR N'EST PAS ENCORE DE SERVICE
        if (!isOnDuty)
        {
            if (player.Position.DistanceTo(jobLocation) < 20.0f)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, jobLocation - new Vector3(0f, 0f, 1.0f),
                    Vector3.Zero, Vector3.Zero, new Vector3(2f, 2f, 1f), Color.FromArgb(120, 241, 196, 15)); // Jaune

                if (player.Position.DistanceTo(jobLocation) < 1.5f)
                {
                    Screen.ShowSubtitle("Push ~y~E~w~ to get a taxi.", 2500);
                    if (Controls.IsDisabledControlJustPressed(ControlType.Player, ControlAction.Context))
                    {
                        SpawnTaxi();
                    }
                }
            }
        }
        // 3. SI LE JOUEUR EST DE SERVICE
        else
        {
            // Vérifier si le taxi a été détruit en cours de route
            if (activeTaxi == null || !activeTaxi.Exists() || activeTaxi.IsDead)
            {
                // Checked every tick while on duty. Clearing both fields lets the player start a
                // new shift at the depot.
                isOnDuty = false;
                activeTaxi = null;
                Notification.PostTicker("~r~Your taxi has been destroyed. End of service.", false, false);
            }
            // Afficher la zone pour rendre le taxi
            else if (player.Position.DistanceTo(jobLocation) < 20.0f)
            {
                // The depot where the taxi was collected is also where it is returned.
                World.DrawMarker(MarkerType.VerticalCylinder, jobLocation - new Vector3(0f, 0f, 1.0f),
                    Vector3.Zero, Vector3.Zero, new Vector3(2f, 2f, 1f), Color.FromArgb(120, 220, 50, 50)); // Rouge

                if (player.Position.DistanceTo(jobLocation) < 1.5f)
                {
                    Screen.ShowSubtitle("Push ~y~E~w~ to finish your service.", 2500);
                    if (Controls.IsDisabledControlJustPressed(ControlType.Player, ControlAction.Context))
                    {
                        EndTaxiService();
                    }
                }
            }
        }
    }

    private void SpawnTaxi()
    {
        Model taxiModel = new Model(VehicleHash.Taxi); // Hash du Taxi
        // Waits up to 1000 ms. If the model is still not loaded, no taxi spawns and the player
        // stays off duty.
        taxiModel.Request(1000);
        if (taxiModel.IsLoaded)
        {
            activeTaxi = World.CreateVehicle(taxiModel, jobLocation, jobHeading);
            Game.Player.Character.SetIntoVehicle(activeTaxi, VehicleSeat.Driver);
            isOnDuty = true;
            Notification.PostTicker("~w~ Have a good trip !", false, false);
        }
        // Runs whether or not the load worked. It releases only the model, not a vehicle already
        // created.
        taxiModel.MarkAsNoLongerNeeded();
    }

    private void EndTaxiService()
    {
        Game.Player.Character.Task.LeaveVehicle(LeaveVehicleFlags.None);
        if (activeTaxi != null && activeTaxi.Exists())
        {
            // The taxi is removed outright instead of being left parked in the world.
            activeTaxi.Delete();
            activeTaxi = null;
        }
        isOnDuty = false;
        Notification.PostTicker("~r~End of service.~w~ The taxi has been parked.", false, false);
    }
}
