/*
 * Holds one mission's settings: a name, required level, XP and money rewards, a list of stop
 * positions and a spawn heading.
 */
using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

public class BusMission
{
    public string Name { get; set; }
    public int RequiredLevel { get; set; }
    public int XPReward { get; set; }
    public int MoneyReward { get; set; }
    public List<Vector3> Stops { get; set; }
    public float SpawnHeading { get; set; }
}
