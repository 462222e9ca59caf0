// Stand-in for the game's script hook: creates every Script of the scripts assembly and runs frames.
// The tests drive it directly; stubs/GameHost feeds it the player's commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public sealed class GameDriver
    {
        /// <summary>
        /// Every frame is exactly this long, so Game.LastFrameTime is always 0.033 s; the game's
        /// frame time varies.
        /// </summary>
        public const int FrameMs = 33;

        private readonly List<Script> scripts = new List<Script>();
        private readonly List<Keys> pendingKeys = new List<Keys>();
        private readonly Action<string> echo;

        /// <summary>
        /// Starts a new world, puts every static of the scripts assembly back to its first value,
        /// then creates each non-abstract Script class, as the script hook does when the game loads.
        /// </summary>
        public GameDriver(Assembly scriptsAssembly, Action<string> echo = null)
        {
            this.echo = echo;
            WorldState.Begin(Print);
            foreach (Type type in scriptsAssembly.GetTypes().Where(t => t.TypeInitializer != null && !t.ContainsGenericParameters))
            {
                type.TypeInitializer.Invoke(null, null);
            }
            foreach (Type type in scriptsAssembly.GetTypes().Where(t => typeof(Script).IsAssignableFrom(t) && !t.IsAbstract))
            {
                try
                {
                    scripts.Add((Script)Activator.CreateInstance(type));
                }
                catch (TargetInvocationException e)
                {
                    Print($"error: {type.Name}: {e.InnerException.Message}");
                }
            }
        }

        /// <summary>Every line the game printed: tickers, subtitle changes, errors and readings.</summary>
        public List<string> Lines { get; } = new List<string>();
        public IReadOnlyList<Script> Scripts => scripts;
        /// <summary>The texts the last frame drew.</summary>
        public IReadOnlyList<DrawnText> Texts => WorldState.Current.Texts;
        public IReadOnlyList<Blip> Blips => WorldState.Current.Blips.Where(b => b.Exists()).ToList();
        public IReadOnlyList<Vehicle> Vehicles => WorldState.Current.Entities.OfType<Vehicle>().Where(v => v.Exists()).ToList();
        public string Subtitle => WorldState.Current.Subtitle;

        /// <summary>Runs one frame: the clock moves, pending keys are pressed, and each due script ticks.</summary>
        public void Frame()
        {
            WorldState w = WorldState.Current;
            w.GameTime += FrameMs;
            w.BeginFrame();
            foreach (Keys key in pendingKeys)
            {
                w.KeysDown.Add(key);
                // Only E and X also count as control presses; every other key reaches scripts only
                // through KeyDown and Game.IsKeyPressed.
                if (key == Keys.E) w.JustPressed.Add((int)Control.Context);
                if (key == Keys.X) w.JustPressed.Add((int)Control.VehicleDuck);
                foreach (Script script in scripts) Run(script, () => script.RaiseKeyDown(key));
            }
            pendingKeys.Clear();
            foreach (Script script in scripts)
            {
                if (script.IsAborted || w.GameTime < script.NextTick) continue;
                // Ticks fall on 33 ms steps: with Interval 100, a script ticking at 33 next ticks
                // at 165, the first frame at or after 133.
                script.NextTick = w.GameTime + script.Interval;
                Run(script, script.RaiseTick);
            }
            w.JustPressed.Clear();
            w.KeysDown.Clear();
        }

        /// <summary>Runs one command of the host (see README.md); returns false on quit.</summary>
        public bool Execute(string line)
        {
            int hash = line.IndexOf('#');
            string[] words = (hash >= 0 ? line.Substring(0, hash) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            WorldState w = WorldState.Current;
            Ped player = w.Player.Character;
            string rest = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "money": w.Player.Money = int.Parse(words[1]); break;
                case "health": player.Health = int.Parse(words[1]); break;
                case "at": player.Position = new Vector3(Number(words[1]), Number(words[2]), Number(words[3])); break;
                case "speed": if (player.CurrentVehicle != null) player.CurrentVehicle.Speed = Number(words[1]); break;
                case "enter":
                    Vehicle near = World.GetClosestVehicle(player.Position, 5f);
                    if (near != null) player.SetIntoVehicle(near, VehicleSeat.Driver);
                    break;
                case "leave": player.LeaveVehicle(); break;
                case "damage":
                case "wreck":
                    Vehicle target = player.CurrentVehicle ?? World.GetClosestVehicle(player.Position, 5f);
                    if (target != null && words[0] == "damage") target.Condition = 300f;
                    if (target != null && words[0] == "wreck") target.IsDead = true;
                    break;
                case "key": pendingKeys.Add((Keys)Enum.Parse(typeof(Keys), words[1], true)); break;
                case "cursor": MoveCursor(words); break;
                case "click": MoveCursor(words); Press(24, 237); break;
                case "rclick": Press(25); break;
                case "down": MoveCursor(words); Press(24, 237); w.Held.UnionWith(new[] { 24, 237 }); break;
                case "up": w.Held.Clear(); break;
                case "wheel": if (words[1] == "up") Press(15, 241); else Press(14, 242); break;
                case "type": w.Answers.Enqueue(rest); break;
                case "frame":
                    for (int i = 1; i < (words.Length > 1 ? int.Parse(words[1]) : 1); i++) Frame();
                    break;
                case "wait":
                    // The clock moves in whole frames: wait 100 from time 0 runs frames to 33, 66
                    // and 99, then the frame every command ends with reaches 132.
                    for (int end = w.GameTime + int.Parse(words[1]); w.GameTime + FrameMs < end;) Frame();
                    break;
                case "screen":
                case "state":
                case "blips":
                case "quit":
                    break;
                default:
                    Print("error: host: unknown command " + words[0]);
                    return true;
            }
            Frame();
            if (words[0] == "screen") PrintScreen();
            if (words[0] == "state") PrintState();
            if (words[0] == "blips") PrintBlips();
            if (words[0] == "quit")
            {
                foreach (Script script in scripts.Where(s => !s.IsAborted)) Run(script, script.RaiseAborted);
                return false;
            }
            return true;
        }

        private void MoveCursor(string[] words)
        {
            if (words.Length < 3) return;
            WorldState.Current.CursorX = Number(words[1]);
            WorldState.Current.CursorY = Number(words[2]);
        }

        private static void Press(params int[] controls) => WorldState.Current.JustPressed.UnionWith(controls);

        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        private static string N(float value) => value.ToString("0.000", CultureInfo.InvariantCulture);

        private void PrintScreen()
        {
            foreach (DrawnText text in Texts) Print($"screen: {N(text.X)} {N(text.Y)} {text.Text}");
        }

        private void PrintState()
        {
            WorldState w = WorldState.Current;
            Ped player = w.Player.Character;
            Vehicle v = player.CurrentVehicle;
            string vehicle = v == null ? "on foot"
                : $"in {v.DisplayName} {v.Mods.LicensePlate} speed {N(v.Speed)} condition {v.Condition:0}{(v.IsEngineRunning ? "" : " engine off")}";
            Print($"state: at {player.Position}, money {w.Player.Money}, health {player.Health}/{player.MaxHealth}, {vehicle}, time {w.GameTime}");
        }

        private void PrintBlips()
        {
            foreach (Blip b in Blips) Print($"blip: {b.Name}, sprite {(int)b.Sprite}, colour {(int)b.Color}, at {b.Position}{(b.ShowRoute ? ", route" : "")}");
        }

        /// <summary>A script whose handler throws is aborted, as the script hook does, and the error printed.</summary>
        private void Run(Script script, Action handler)
        {
            if (script.IsAborted) return;
            try
            {
                handler();
            }
            catch (Exception e)
            {
                script.IsAborted = true;
                Print($"error: {script.GetType().Name}: {e.Message}");
                try { script.RaiseAborted(); } catch (Exception) { }
            }
        }

        private void Print(string line)
        {
            Lines.Add(line);
            echo?.Invoke(line);
        }
    }
}
