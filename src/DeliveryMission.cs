/*
 * Plain data for one delivery job: a name, a required level, XP and money rewards, truck and
 * trailer models with their spawn positions and headings, and a list of step positions.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

public class DeliveryMission
{
    public string Name { get; set; }
    public int RequiredLevel { get; set; }
    public int XPReward { get; set; }
    public int MoneyReward { get; set; }
    public string TruckModel { get; set; }
    public string TrailerModel { get; set; }
    public Vector3 TruckSpawn { get; set; }
    public float TruckHeading { get; set; }
    public Vector3 TrailerSpawn { get; set; }
    public float TrailerHeading { get; set; }
    public List<Vector3> Steps { get; set; }
}
