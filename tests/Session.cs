global using GTA;
using System;
using System.IO;
using System.Linq;
using GTA.Math;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays in a fresh world with fresh statics, in an empty temporary working folder, through
/// the same driver as the host.
/// </summary>
public abstract class Session : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "scripts-test-" + Guid.NewGuid().ToString("N"));
    private readonly string previous = Directory.GetCurrentDirectory();
    protected GameDriver Driver;

    protected Session()
    {
        Directory.CreateDirectory(folder);
        Directory.SetCurrentDirectory(folder);
        File.Delete(NeedsFile);
        Start();
    }

    /// <summary>The needs are saved beside the scripts' assembly, not in the working folder.</summary>
    protected static string NeedsFile => Path.Combine(Path.GetDirectoryName(typeof(RestaurantScript).Assembly.Location), "NeedsSave.txt");

    protected static int Money => GTA.Game.Player.Money;
    protected static Ped Player => GTA.Game.Player.Character;

    /// <summary>Loads the scripts again, as a new game session would, over the same files.</summary>
    protected void Start() => Driver = new GameDriver(typeof(InventoryScript).Assembly);

    protected void Do(params string[] commands)
    {
        foreach (string command in commands) Driver.Execute(command);
    }

    protected void At(Vector3 position) => Do(FormattableString.Invariant($"at {position.X} {position.Y} {position.Z}"));

    /// <summary>
    /// Left-clicks the first text on screen that starts with the given words, then lets a frame
    /// draw what the click changed (some menus draw before they read the mouse).
    /// </summary>
    protected void Click(string text)
    {
        DrawnText shown = Driver.Texts.FirstOrDefault(t => t.Text.StartsWith(text));
        Assert.True(shown != null, $"'{text}' is not on screen: " + string.Join(" | ", Driver.Texts.Select(t => t.Text)));
        Do(FormattableString.Invariant($"click {shown.X} {shown.Y}"), "frame");
    }

    protected bool Said(string text) => Driver.Lines.Any(l => l.Contains(text));

    protected bool Shows(string text) => Driver.Texts.Any(t => t.Text.StartsWith(text));

    /// <summary>Where the blip that draws the GPS route points.</summary>
    protected Vector3 Route => Driver.Blips.Single(b => b.ShowRoute).Position;

    /// <summary>The save files sit in the working folder, named with a backslash as the scripts write them.</summary>
    protected static void Save(string name, params string[] lines) => File.WriteAllLines("scripts\\" + name, lines);

    protected static string[] Saved(string name) => File.ReadAllLines("scripts\\" + name);

    /// <summary>A vehicle standing where the player is, as one met in the street.</summary>
    protected static Vehicle Car(string model = "asea") => World.CreateVehicle(new Model(model), Player.Position);

    protected static int Count(string item) => InventoryScript.Inventory.TryGetValue(item, out int n) ? n : 0;

    /// <summary>No script may fail in any test.</summary>
    public void Dispose()
    {
        Directory.SetCurrentDirectory(previous);
        try { Directory.Delete(folder, true); } catch (IOException) { }
        File.Delete(NeedsFile);
        Assert.DoesNotContain(Driver.Lines, l => l.StartsWith("error:"));
    }
}
