/*
 * Pairs a world position with a heading; the constructor sets both, and both stay writable
 * afterwards.
 */
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

public class ParkingZone
{
    public Vector3 Position { get; set; }
    public float Heading { get; set; }
    public ParkingZone(Vector3 position, float heading)
    {
        Position = position;
        Heading = heading;
    }
}
