/// <summary>
/// Settable data for one saved vehicle; ModsData starts as an empty string rather than null.
/// </summary>
public class SavedVehicle
{
    public string Name { get; set; }
    public string Plate { get; set; }
    public int Hash { get; set; }
    public int Color1 { get; set; }
    public int Color2 { get; set; }
    public bool IsOut { get; set; }
    public string ModsData { get; set; } = ""; 
}
