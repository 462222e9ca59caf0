// Stand-in for the game's script API: Game, World and Script, run by GameDriver over the world in memory.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public static class Game
    {
        public static Player Player => WorldState.Current.Player;
        public static int GameTime => WorldState.Current.GameTime;
        public static float LastFrameTime => GameDriver.FrameMs / 1000f;

        public static bool IsKeyPressed(Keys key) => WorldState.Current.KeysDown.Contains(key);

        /// <summary>There is no text table: the label is its own text.</summary>
        public static string GetLocalizedString(string label) => label;
    }

    public static class World
    {
        public static Blip CreateBlip(Vector3 position) => WorldState.Current.AddBlip(position);

        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading = 0f) =>
            model.IsValid ? new Vehicle(model, position, WorldState.Current.NextPlate()) : null;

        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround) =>
            model.IsValid ? new Prop(model, position) : null;

        public static Vehicle GetClosestVehicle(Vector3 position, float radius) =>
            WorldState.Current.Entities.OfType<Vehicle>()
                .Where(v => v.Exists() && v.Position.DistanceTo(position) <= radius)
                .OrderBy(v => v.Position.DistanceTo(position))
                .FirstOrDefault();

        public static void DrawMarker(MarkerType type, Vector3 position, Vector3 direction, Vector3 rotation, Vector3 scale, Color color) =>
            WorldState.Current.Markers.Add(position);
    }

    public abstract class Script
    {
        internal int NextTick;
        internal bool IsAborted;

        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;
        public event EventHandler Aborted;

        /// <summary>Milliseconds between ticks; 0 ticks every frame.</summary>
        public int Interval { get; set; }

        /// <summary>Pauses the calling script: the game clock moves on by ms, and this frame's presses are spent.</summary>
        public static void Wait(int ms) => WorldState.Current.Advance(ms);

        public static void Yield() => WorldState.Current.Advance(GameDriver.FrameMs);

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
        internal void RaiseKeyDown(Keys key) => KeyDown?.Invoke(this, new KeyEventArgs(key));
        internal void RaiseAborted() => Aborted?.Invoke(this, EventArgs.Empty);
    }
}
