// Stand-in for the game: the one world in memory that the script API reads and changes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    /// <summary>A text that a frame drew, at its screen position (0..1).</summary>
    public sealed class DrawnText
    {
        internal DrawnText(string text, float x, float y, Color color, bool centred)
        {
            Text = text;
            X = x;
            Y = y;
            Color = color;
            Centred = centred;
        }

        public string Text { get; }
        public float X { get; }
        public float Y { get; }
        public Color Color { get; }
        public bool Centred { get; }
    }

    internal sealed class WorldState
    {
        internal static WorldState Current = Begin(line => { });

        private readonly Action<string> print;
        private int nextHandle = 1;
        private int plates;

        private WorldState(Action<string> print) { this.print = print; }

        /// <summary>Makes a new world the current one, with the player standing away from every marker.</summary>
        internal static WorldState Begin(Action<string> print)
        {
            Current = new WorldState(print);
            Current.Player = new Player(new Ped(new Vector3(0f, 0f, 70f)));
            return Current;
        }

        internal Player Player { get; private set; }
        internal int GameTime;
        internal readonly List<Entity> Entities = new List<Entity>();
        internal readonly List<Blip> Blips = new List<Blip>();
        internal readonly Dictionary<int, string> ModelNames = new Dictionary<int, string>();
        internal readonly HashSet<int> LoadedModels = new HashSet<int>();
        internal readonly HashSet<string> AnimDicts = new HashSet<string>();

        // This frame's input.
        internal readonly HashSet<int> JustPressed = new HashSet<int>();
        internal readonly HashSet<int> Held = new HashSet<int>();
        internal readonly HashSet<Keys> KeysDown = new HashSet<Keys>();
        internal float CursorX = 0.5f;
        internal float CursorY = 0.5f;
        internal readonly Queue<string> Answers = new Queue<string>();
        internal string KeyboardResult;

        // What this frame drew.
        internal readonly List<DrawnText> Texts = new List<DrawnText>();
        internal readonly List<RectangleF> Rects = new List<RectangleF>();
        internal readonly List<Vector3> Markers = new List<Vector3>();
        internal string PendingText = "";
        internal Color TextColor = Color.White;
        internal bool TextCentred;
        internal string Subtitle = "";

        internal int AddEntity(Entity entity)
        {
            Entities.Add(entity);
            return nextHandle++;
        }

        internal Blip AddBlip(Vector3 position)
        {
            var blip = new Blip(position, nextHandle++);
            Blips.Add(blip);
            return blip;
        }

        internal Blip FindBlip(int handle) => Blips.First(b => b.Handle == handle);

        internal Entity FindEntity(int handle) => Entities.First(e => e.Handle == handle);

        internal string NextPlate() => string.Format("{0:D2}LSC{1:D3}", 10 + plates / 1000, ++plates % 1000);

        internal void Advance(int ms)
        {
            GameTime += ms;
            JustPressed.Clear();
            KeysDown.Clear();
        }

        internal void BeginFrame()
        {
            Texts.Clear();
            Rects.Clear();
            Markers.Clear();
        }

        internal void SetSubtitle(string text)
        {
            if (text == Subtitle) return;
            Subtitle = text;
            print("subtitle: " + text);
        }

        internal void PostTicker(string text) => print("ticker: " + text);
    }
}
