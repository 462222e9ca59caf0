/*
 * Paid healing point at a fixed world position. A map blip is created once at construction. Every
 * frame OnTick draws a ground marker within 30 units and, inside InteractRadius, shows a prompt
 * and polls the context control. A press is forwarded to OnKeyDown as a synthetic E key, which
 * rechecks the player and distance, then either charges HealCost and restores full health or posts
 * a notification explaining why nothing happened.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;

namespace HospitalMod
{
    public class HospitalHealSystem : Script
    {
        private static readonly Vector3 HealZonePos = new Vector3(298.261f, -584.098f, 43.261f);
        private const float InteractRadius = 2.0f;
        private const int HealCost = 1500;
        private static readonly Color MarkerColor = Color.FromArgb(150, 231, 76, 60); // Rouge médical

        private Blip hospitalBlip;

        public HospitalHealSystem()
        {
            Tick += OnTick;
            // Interval 0 runs the tick every frame, which the marker and subtitle need because
            // these draw natives only last one frame.
            Interval = 0;

            SetupBlip();
        }

        private void SetupBlip()
        {
            hospitalBlip = World.CreateBlip(HealZonePos);
            hospitalBlip.Sprite = (BlipSprite)153; // Icône hôpital
            hospitalBlip.Color = BlipColor.Red;     // Rouge
            hospitalBlip.Name = "Hospital";
            hospitalBlip.IsShortRange = true;
        }

        private void OnTick(object sender, EventArgs e)
        {
            Ped player = Game.Player?.Character;
            // Nothing is drawn or handled while there is no live player character.
            if (player == null || !player.Exists() || player.IsDead) return;

            float dist = player.Position.DistanceTo(HealZonePos);

            // Affiche le marker au sol
            if (dist < 30.0f)
            {
                // The cylinder's base is lowered 0.95 below HealZonePos.Z, it is 1.5 by 1.5 by 0.5
                // in size, and its alpha comes from MarkerColor.
                Function.Call(Hash.DRAW_MARKER,
                    (int)MarkerType.VerticalCylinder,
                    HealZonePos.X, HealZonePos.Y, HealZonePos.Z - 0.95f,
                    0f, 0f, 0f,
                    0f, 0f, 0f,
                    1.5f, 1.5f, 0.5f,
                    MarkerColor.R, MarkerColor.G, MarkerColor.B, MarkerColor.A,
                    false, false, 2, false, null, null, false
                );

                // The prompt and the input check only run inside the 2-unit radius, which lies
                // within the 30-unit marker range; the prompt still shows in a vehicle, but
                // OnKeyDown refuses the heal there.
                if (dist < InteractRadius)
                {
                    // Affiche le texte d'aide
                    DisplaySubtitleNative($"Push ~INPUT_CONTEXT~ to get treated (~g~{HealCost}$~w~).");
                    // The context control is the key the prompt shows, on any device or binding.
                    if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 51)) OnKeyDown(this, new KeyEventArgs(Keys.E));
                }
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Called from OnTick when the context control is pressed at the marker.
            if (e.KeyCode == Keys.E)
            {
                Ped player = Game.Player?.Character;
                // Repeats OnTick's checks and adds the on-foot rule, so a heal only happens when
                // the player is alive, out of a vehicle and still within InteractRadius.
                if (player == null || !player.Exists() || player.IsDead || player.IsInVehicle()) return;

                if (player.Position.DistanceTo(HealZonePos) < InteractRadius)
                {
                    if (player.Health >= player.MaxHealth)
                    {
                        DisplayNotificationNative("~g~You are already in perfect health !");
                        return; // Sécurité pour ne pas vous débiter inutilement
                    }

                    // Money is checked before it is deducted, so this never drives the balance
                    // below zero; with 1200 the player gets the refusal and no change, and with
                    // exactly 1500 the heal goes through and leaves 0.
                    if (Game.Player.Money >= HealCost)
                    {
                        Game.Player.Money -= HealCost;
                        player.Health = player.MaxHealth;
                        player.ClearBloodDamage();
                        DisplayNotificationNative($"~g~Care finished for {HealCost}$.");
                    }
                    else
                    {
                        DisplayNotificationNative("~r~You don't have enough money.");
                    }
                }
            }
        }

        /// <summary>
        /// The subtitle is printed with a 1 ms duration, so it stays visible only because OnTick
        /// calls this again every frame while the player is in range.
        /// </summary>
        private void DisplaySubtitleNative(string message)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_PRINT, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, message);
            Function.Call(Hash.END_TEXT_COMMAND_PRINT, 1, true);
        }

        /// <summary>
        /// Posts the message once to the notification feed, so it is called per event rather than
        /// per frame.
        /// </summary>
        private void DisplayNotificationNative(string message)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_THEFEED_POST, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, message);
            Function.Call(Hash.END_TEXT_COMMAND_THEFEED_POST_TICKER, false, true);
        }
    }
}
