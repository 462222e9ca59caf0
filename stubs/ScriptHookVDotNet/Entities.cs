// Stand-in for the game's script API: the player, peds, vehicles, props and blips, held in memory.
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    /// <summary>
    /// In this stub only Delete makes Exists false; in the game an entity also stops existing when
    /// the game removes it.
    /// </summary>
    public sealed class Player
    {
        internal Player(Ped character) { Character = character; }

        public Ped Character { get; }
        public int Money { get; set; }
        public int Handle => 0;
    }

    public abstract class Entity
    {
        private bool deleted;
        private Vector3 position;

        internal Entity(Model model, Vector3 position)
        {
            Model = model;
            this.position = position;
            Handle = WorldState.Current.AddEntity(this);
        }

        public int Handle { get; }
        public Model Model { get; }
        public bool IsPersistent { get; set; }
        /// <summary>Set by the host (wreck); the scripts only read it.</summary>
        public bool IsDead { get; set; }

        public virtual Vector3 Position
        {
            get => position;
            set => position = value;
        }

        public bool Exists() => !deleted;

        public virtual void Delete() => deleted = true;
    }

    public sealed class Ped : Entity
    {
        private Vehicle vehicle;

        internal Ped(Vector3 position) : base(default(Model), position)
        {
            Task = new TaskInvoker(this);
        }

        public int Health { get; set; } = 200;
        public int MaxHealth { get; set; } = 200;
        public TaskInvoker Task { get; }
        public PedBoneCollection Bones { get; } = new PedBoneCollection();

        public Vehicle CurrentVehicle => vehicle != null && vehicle.Exists() ? vehicle : null;

        /// <summary>A ped in a vehicle is where the vehicle is; moving it moves the vehicle too.</summary>
        public override Vector3 Position
        {
            get => CurrentVehicle != null ? CurrentVehicle.Position : base.Position;
            set
            {
                if (CurrentVehicle != null) CurrentVehicle.Position = value;
                base.Position = value;
            }
        }

        public bool IsInVehicle() => CurrentVehicle != null;

        public bool IsInVehicle(Vehicle v) => v != null && CurrentVehicle == v;

        public void SetIntoVehicle(Vehicle v, VehicleSeat seat)
        {
            vehicle = v;
            if (v != null) base.Position = v.Position;
        }

        internal void LeaveVehicle()
        {
            if (vehicle != null) base.Position = vehicle.Position;
            vehicle = null;
        }

        /// <summary>
        /// Does nothing in this stub; in the game it clears the ped's blood marks.
        /// </summary>
        public void ClearBloodDamage() { }
    }

    public sealed class TaskInvoker
    {
        private readonly Ped ped;

        internal TaskInvoker(Ped ped) { this.ped = ped; }

        /// <summary>
        /// Both animation calls and ClearAll have empty bodies here; in the game they start the
        /// animation and clear the ped's tasks.
        /// </summary>
        public void PlayAnimation(string dict, string name, float blendIn, int duration, AnimationFlags flags) { }

        public void PlayAnimation(string dict, string name, float blendIn, float blendOut, int duration, AnimationFlags flags, float playbackRate) { }

        public void ClearAll() { }

        /// <summary>
        /// The ped is out at once, placed where the vehicle is; in the game leaving is a task that
        /// plays out over time.
        /// </summary>
        public void LeaveVehicle(LeaveVehicleFlags flags) => ped.LeaveVehicle();
    }

    public sealed class PedBoneCollection
    {
        public EntityBone this[Bone bone] => new EntityBone((int)bone);
    }

    public sealed class EntityBone
    {
        internal EntityBone(int index) { Index = index; }

        public int Index { get; }
    }

    public sealed class Prop : Entity
    {
        internal Prop(Model model, Vector3 position) : base(model, position) { }
    }

    public sealed class Vehicle : Entity
    {
        internal Vehicle(Model model, Vector3 position, string plate) : base(model, position)
        {
            Mods = new VehicleModCollection { LicensePlate = plate };
        }

        public float Speed { get; set; }
        public bool IsEngineRunning { get; set; } = true;
        /// <summary>The host's reading of the vehicle's state: 1000 is intact (damage sets 300).</summary>
        public float Condition { get; set; } = 1000f;
        public VehicleModCollection Mods { get; }
        /// <summary>
        /// The upper-cased model name here; the game reads the model's display-name label.
        /// </summary>
        public string DisplayName => Model.Name.ToUpperInvariant();

        public void Repair() => Condition = 1000f;

        /// <summary>
        /// Does nothing here; the game sets the vehicle down on the ground.
        /// </summary>
        public void PlaceOnGround() { }

        /// <summary>Whoever sits in a deleted vehicle is left standing where it was.</summary>
        public override void Delete()
        {
            Ped player = WorldState.Current.Player.Character;
            if (player.CurrentVehicle == this) player.LeaveVehicle();
            base.Delete();
        }
    }

    public sealed class VehicleModCollection
    {
        private readonly Dictionary<VehicleModType, VehicleMod> mods = new Dictionary<VehicleModType, VehicleMod>();
        private readonly Dictionary<VehicleToggleModType, VehicleToggleMod> toggles = new Dictionary<VehicleToggleModType, VehicleToggleMod>();

        public string LicensePlate { get; set; }
        public VehicleColor PrimaryColor { get; set; }
        public VehicleColor SecondaryColor { get; set; }
        public VehicleColor PearlescentColor { get; set; }
        public VehicleColor RimColor { get; set; }
        public VehicleWindowTint WindowTint { get; set; }
        public VehicleWheelType WheelType { get; set; }
        public bool HasModKit { get; private set; }

        public void InstallModKit() => HasModKit = true;

        public VehicleMod this[VehicleModType type] =>
            mods.TryGetValue(type, out VehicleMod mod) ? mod : mods[type] = new VehicleMod();

        public VehicleToggleMod this[VehicleToggleModType type] =>
            toggles.TryGetValue(type, out VehicleToggleMod mod) ? mod : toggles[type] = new VehicleToggleMod();
    }

    public sealed class VehicleMod
    {
        public int Index { get; set; } = -1;
        public bool Variation { get; set; }
    }

    public sealed class VehicleToggleMod
    {
        public bool IsInstalled { get; set; }
    }

    public sealed class Blip
    {
        private bool deleted;

        internal Blip(Vector3 position, int handle)
        {
            Position = position;
            Handle = handle;
        }

        public int Handle { get; }
        public Vector3 Position { get; }
        public BlipSprite Sprite { get; set; } = BlipSprite.Standard;
        public BlipColor Color { get; set; }
        public string Name { get; set; } = "";
        public bool IsShortRange { get; set; }
        public bool ShowRoute { get; set; }
        public float Scale { get; set; } = 1f;

        public bool Exists() => !deleted;

        public void Delete() => deleted = true;
    }

    /// <summary>
    /// A model by name or by hash. The hash is the game's one-at-a-time hash of the lower-case name;
    /// a model made from a hash takes its name back from the names seen so far.
    /// </summary>
    public struct Model
    {
        private static readonly string[] BicycleNames =
            { "bmx", "cruiser", "fixter", "scorcher", "tribike", "tribike2", "tribike3", "inductor", "inductor2" };

        private readonly string name;

        public Model(string name)
        {
            this.name = (name ?? "").ToLowerInvariant();
            Hash = Joaat(this.name);
            if (this.name.Length > 0) WorldState.Current.ModelNames[Hash] = this.name;
        }

        public Model(int hash)
        {
            Hash = hash;
            name = WorldState.Current.ModelNames.TryGetValue(hash, out string known) ? known : "";
        }

        public Model(VehicleHash hash) : this(hash.ToString()) { }

        public int Hash { get; }
        internal string Name => name ?? "";
        public bool IsValid => Name.Length > 0 || Hash != 0;
        public bool IsLoaded => WorldState.Current.LoadedModels.Contains(Hash);
        /// <summary>
        /// A fixed list of names decides this, so a model made from a hash not seen yet is never a
        /// bicycle; the game asks its own model data.
        /// </summary>
        public bool IsBicycle => BicycleNames.Contains(Name);

        /// <summary>
        /// Marks the model loaded at once and ignores timeout; the game loads it over frames and
        /// waits up to that many milliseconds.
        /// </summary>
        public void Request(int timeout)
        {
            if (IsValid) WorldState.Current.LoadedModels.Add(Hash);
        }

        public void MarkAsNoLongerNeeded() { }

        internal static int Joaat(string text)
        {
            uint h = 0;
            foreach (char c in text.ToLowerInvariant())
            {
                h += c;
                h += h << 10;
                h ^= h >> 6;
            }
            h += h << 3;
            h ^= h >> 11;
            h += h << 15;
            return unchecked((int)h);
        }
    }
}
