/*
 * Plain data holder that pairs a display name and a spawn name with an integer price, all set by
 * the constructor and left writable.
 */
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

namespace ConcessionnaireMod
{
    public class VehicleInfo
    {
        public string Name { get; set; }
        public string SpawnName { get; set; }
        public int Price { get; set; }

        public VehicleInfo(string name, string spawnName, int price)
        {
            Name = name;
            SpawnName = spawnName;
            Price = price;
        }
    }
}
