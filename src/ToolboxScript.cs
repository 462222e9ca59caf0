/*
 * Sells tool boxes at one shop location and provides a static vehicle repair step. Each frame,
 * OnTick draws a marker within 20 m. On E within 1.5 m, it asks for a quantity, charges 500 per
 * box and adds the boxes through InventoryScript. StartRepairRoutine is public and static, so it
 * runs in whichever script calls it and blocks that script for five seconds while drawing a
 * progress bar.
 */
using System;
using System.Drawing;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

public class ToolboxScript : Script
{
    private Blip shopBlip;
    private Vector3 shopLocation = new Vector3(-205.532f, -1309.165f, 31.293f);

    public ToolboxScript()
    {
        Tick += OnTick;
        SetupBlip();
    }

    private void SetupBlip()
    {
        shopBlip = World.CreateBlip(shopLocation);
        shopBlip.Sprite = (BlipSprite)446;
        shopBlip.Color = (BlipColor)66;
        shopBlip.Name = "Tool box store";
        shopBlip.IsShortRange = true;
    }

    private void OnTick(object sender, EventArgs e)
    {
        Ped player = Game.Player.Character;
        if (player.Position.DistanceTo(shopLocation) < 20f)
        {
            World.DrawMarker(MarkerType.VerticalCylinder, shopLocation - new Vector3(0, 0, 1), Vector3.Zero, Vector3.Zero, new Vector3(1.5f, 1.5f, 1.0f), Color.FromArgb(150, 255, 255, 0));
            if (player.Position.DistanceTo(shopLocation) < 1.5f)
            {
                Screen.ShowSubtitle("Push ~y~E~w~ to buy tool boxes (500$)", 2500);
                if (GTA.Input.Controls.IsDisabledControlJustPressed(0, GTA.Input.ControlAction.Context))
                {
                    BuyToolboxPrompt();
                }
            }
        }
    }

    private void BuyToolboxPrompt()
    {
        // Input that fails to parse, or that is zero or negative, does nothing and shows no
        // message.
        string inputAmount = InventoryScript.GetUserInput("How many tool boxes ?", "0");

        if (int.TryParse(inputAmount, out int qty) && qty > 0)
        {
            // Worked out in long, so a large quantity cannot wrap around to a small price.
            long total = (long)qty * 500;
            if (Game.Player.Money >= total)
            {
                // The cast stays in range because total is no larger than Money, which is an int.
                Game.Player.Money -= (int)total;
                InventoryScript.AddItem("Tool box", qty);
                Notification.PostTicker($"~g~Succes:~w~ You bought {qty} tool boxes for {total}$.", false, false);
            }
            else
            {
                Notification.PostTicker("~r~You don't have enough money.", false, false);
            }
        }
    }

    public static void StartRepairRoutine()
    {
        // Takes the nearest vehicle within 5 m of the player; with none, no animation runs.
        Vehicle closestVeh = World.GetClosestVehicle(Game.Player.Character.Position, 5.0f);
        if (closestVeh != null)
        {
            Game.Player.Character.Task.PlayAnimation("anim@amb@clubhouse@tutorial@bkr_tut_ig3@", "machinic_loop_mechandplayer", 8.0f, -1, AnimationFlags.Looping);

            int repairTime = 5000;
            int start = Game.GameTime;
            // Yield lets the game render between passes, so the bar updates while this loop holds
            // the calling script.
            while (Game.GameTime - start < repairTime)
            {
                float p = (float)(Game.GameTime - start) / repairTime;
                Function.Call(Hash.DRAW_RECT, 0.5f, 0.9f, 0.3f, 0.03f, 0, 0, 0, 200);
                // The fill's left edge stays at 0.35: at p 0.5 its centre is 0.425 and its width
                // 0.15, spanning 0.35 to 0.5.
                Function.Call(Hash.DRAW_RECT, 0.5f - (0.15f * (1 - p)), 0.9f, 0.3f * p, 0.03f, 152, 255, 152, 255);
                Script.Yield();
            }

            Game.Player.Character.Task.ClearAll();
            closestVeh.Repair();
            Notification.PostTicker("~g~Your vehicle has been repaired !", false, false);
        }
        else
        {
            Notification.PostTicker("~r~No vehicle nearby.", false, false);
            // When there is nothing to repair, one Tool box is added to the inventory.
            InventoryScript.AddItem("Tool box", 1);
        }
    }
}
