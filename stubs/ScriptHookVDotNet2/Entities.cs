// Stand-in for the game's script host API (v2), written for this project from Main.cs's calls: not
// the real thing. See README.md.
using System;
using System.Collections.Generic;
using GTA.Math;
using StandIn;

namespace GTA
{
    /// <summary>An object of the simulated world; GetNearby* hand out these same objects.</summary>
    public abstract class Entity
    {
        Blip blip;
        internal Vector3 MapRotation;
        internal bool IsMapObject;
        internal bool Locked;
        internal Entity AttachedTo;
        internal string AnimDict;
        internal string AnimClip;
        internal int AnimScene;
        internal readonly Dictionary<int, string> Effects = new Dictionary<int, string>();
        internal readonly Dictionary<string, object> Settings = new Dictionary<string, object>();

        internal Entity(Model model, Vector3 position, Vector3 rotation)
        {
            Handle = ++Sim.LastHandle;
            Model = model;
            Position = position;
            Rotation = rotation;
            Sim.Entities.Add(this);
        }

        public int Handle { get; }
        public Model Model { get; }
        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
        public bool FreezePosition { get; set; }
        public bool HasCollision { get; set; } = true;
        public bool IsInvincible { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsPersistent { get; set; }
        public Blip CurrentBlip => blip != null && Sim.Blips.Contains(blip) ? blip : null;
        internal bool Exists => Sim.Entities.Contains(this);

        public Blip AddBlip() => blip = new Blip(this, Position);

        /// <summary>Removes the entity from the world, with its blip and effects.</summary>
        public void Delete()
        {
            Sim.Entities.Remove(this);
            CurrentBlip?.Remove();
            Effects.Clear();
        }

        public void MarkAsNoLongerNeeded() => IsPersistent = false;

        internal void Play(string dict, string clip, int scene)
        {
            AnimDict = dict;
            AnimClip = clip;
            AnimScene = scene;
        }

        public static bool operator ==(Entity a, Entity b) => a is null ? b is null : !(b is null) && a.Handle == b.Handle;
        public static bool operator !=(Entity a, Entity b) => !(a == b);
        public override bool Equals(object obj) => obj is Entity e && e.Handle == Handle;
        public override int GetHashCode() => Handle;
    }

    public sealed class Ped : Entity
    {
        /// <summary>What the ped's task has it do: a scenario, cower or a sequence; null when idle.</summary>
        internal string Doing;
        internal readonly Dictionary<int, int> Components = new Dictionary<int, int>();

        internal Ped(Model model, Vector3 position, float heading) : base(model, position, new Vector3(0f, 0f, heading))
        {
            Task = new Tasks(this, null);
            Weapons = new WeaponCollection();
        }

        public bool IsAlive { get; internal set; } = true;
        public bool CanBeTargetted { get; set; } = true;
        public int RelationshipGroup { get; set; }
        public Tasks Task { get; }
        public WeaponCollection Weapons { get; }

        /// <summary>
        /// Only component 0 is set, to a random value, in this stub; the game randomizes the ped's
        /// whole outfit.
        /// </summary>
        public void RandomizeOutfit() => Components[0] = Sim.Random.Next(0, 5);

        /// <summary>
        /// The bone's enum value is handed back as its index with no lookup, whereas the game asks
        /// the ped's skeleton and gets an index that differs from the bone's tag.
        /// </summary>
        public int GetBoneIndex(Bone bone) => (int)bone;
    }

    public sealed class Prop : Entity
    {
        internal Prop(Model model, Vector3 position, Vector3 rotation) : base(model, position, rotation)
        {
        }
    }

    public sealed class Vehicle : Entity
    {
        internal Vehicle(Model model, Vector3 position, float heading) : base(model, position, new Vector3(0f, 0f, heading))
        {
        }
    }

    /// <summary>A ped's tasks, or the steps of a task sequence (AddTask).</summary>
    public sealed class Tasks
    {
        readonly Ped ped;
        internal readonly List<string> Steps;

        internal Tasks(Ped ped, List<string> steps)
        {
            this.ped = ped;
            Steps = steps;
        }

        public void ClearAll()
        {
            ped.Doing = null;
            ped.Play(null, null, 0);
        }

        public void ClearAllImmediately() => ClearAll();

        /// <summary>
        /// duration is ignored: the ped stays marked as cowering until its tasks are cleared, while
        /// in the game the cower task ends after duration ms.
        /// </summary>
        public void Cower(int duration)
        {
            ClearAll();
            ped.Doing = "cower";
        }

        public void PerformSequence(TaskSequence sequence)
        {
            ClearAll();
            ped.Doing = "sequence: " + string.Join(", ", sequence.AddTask.Steps);
        }

        public void RunTo(Vector3 position) => Steps.Add("run to " + position);

        public void SlideTo(Vector3 position, float heading) => Steps.Add("slide to " + position + " heading " + heading);

        public void Wait(int duration) => Steps.Add("wait " + duration + " ms");
    }

    public sealed class TaskSequence : IDisposable
    {
        public Tasks AddTask { get; } = new Tasks(null, new List<string>());

        /// <summary>
        /// Does nothing here, so an open sequence can still be performed; in the game a sequence
        /// must be closed before a ped performs it.
        /// </summary>
        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }

    public sealed class Weapon
    {
        internal readonly WeaponHash Hash;

        internal Weapon(WeaponHash hash)
        {
            Hash = hash;
        }
    }

    public sealed class WeaponCollection
    {
        /// <summary>Ammo by weapon given.</summary>
        internal readonly Dictionary<WeaponHash, int> Ammo = new Dictionary<WeaponHash, int>();
        internal WeaponHash Current = WeaponHash.Unarmed;

        public Weapon this[WeaponHash hash] => new Weapon(hash);

        public void Give(WeaponHash hash, int ammo, bool equipNow, bool isAmmoLoaded)
        {
            Ammo[hash] = ammo;
            if (equipNow)
            {
                Current = hash;
            }
        }

        public void Select(WeaponHash hash) => Current = hash;

        public void Select(Weapon weapon) => Current = weapon.Hash;
    }

    /// <summary>A map marker at a point, or on an entity, which it then follows.</summary>
    public sealed class Blip
    {
        readonly Entity entity;
        readonly Vector3 position;

        internal Blip(Entity entity, Vector3 position)
        {
            this.entity = entity;
            this.position = position;
            Handle = ++Sim.LastHandle;
            Sim.Blips.Add(this);
        }

        public int Handle { get; }
        public Vector3 Position => entity == null ? position : entity.Position;
        public BlipSprite Sprite { get; set; } = (BlipSprite)1;
        public BlipColor Color { get; set; }
        public float Scale { get; set; } = 1f;
        public bool IsShortRange { get; set; }
        public string Name { get; set; }

        public void Remove() => Sim.Blips.Remove(this);
    }

    /// <summary>A model by its name hash; every model is valid and loads the frame after its request.</summary>
    public struct Model : IEquatable<Model>
    {
        public Model(int hash)
        {
            Hash = hash;
        }

        public Model(string name) : this(Sim.HashOf(name))
        {
        }

        public Model(PedHash hash) : this((int)hash)
        {
        }

        public Model(VehicleHash hash) : this((int)hash)
        {
        }

        public int Hash { get; }
        public bool IsLoaded => Sim.IsLoaded("model " + Hash);
        /// <summary>
        /// Every hash counts as a model in the CD image and as valid here, while the game answers
        /// false for a hash it has no model for.
        /// </summary>
        public bool IsInCdImage => true;
        public bool IsValid => true;

        /// <summary>
        /// Only records the request: timeout is neither waited on nor used and nothing is returned,
        /// while the game's call waits up to timeout ms for the load and reports whether it came.
        /// </summary>
        public void Request(int timeout) => Sim.Request("model " + Hash);

        public void MarkAsNoLongerNeeded()
        {
        }

        public static implicit operator Model(int hash) => new Model(hash);
        public static implicit operator Model(PedHash hash) => new Model(hash);
        public static implicit operator Model(VehicleHash hash) => new Model(hash);
        public static bool operator ==(Model a, Model b) => a.Hash == b.Hash;
        public static bool operator !=(Model a, Model b) => a.Hash != b.Hash;
        public bool Equals(Model other) => Hash == other.Hash;
        public override bool Equals(object obj) => obj is Model m && Equals(m);
        public override int GetHashCode() => Hash;
        public override string ToString() => Sim.NameOf(Hash);
    }
}
