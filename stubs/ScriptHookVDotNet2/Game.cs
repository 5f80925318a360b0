// Stand-in for the game's script host API (v2), written for this project from Main.cs's calls: not
// the real thing. See README.md.
using System.Drawing;
using System.Linq;
using GTA.Math;
using StandIn;

namespace GTA
{
    public static class Game
    {
        /// <summary>Milliseconds of game time: 60 frames make 1000 ms.</summary>
        public static int GameTime => Sim.GameTime;
        public static Player Player => Sim.Player;
        /// <summary>
        /// Only a death fades the screen here: once DiedAt is zero or more, it reads as faded out
        /// from 3000 ms of game time after it (died at 10000, faded from 13000), while the game
        /// reports any fade.
        /// </summary>
        public static bool IsScreenFadedOut => Sim.DiedAt >= 0 && Sim.GameTime >= Sim.DiedAt + 3000;
        public static InputMode CurrentInputMode => Sim.InputMode;

        public static int GenerateHash(string input) => Sim.HashOf(input);
    }

    public sealed class Player
    {
        internal Player(Ped character)
        {
            Character = character;
        }

        public Ped Character { get; }
        public int Money { get; set; }
        public int WantedLevel { get; set; }
        public bool IsDead => !Character.IsAlive;
    }

    public static class World
    {
        public static Blip[] GetActiveBlips() => Sim.Blips.ToArray();

        public static Blip CreateBlip(Vector3 position) => new Blip(null, position);

        public static Ped[] GetNearbyPeds(Vector3 position, float radius) =>
            Sim.Entities.OfType<Ped>().Where(p => p.Position.DistanceTo(position) <= radius).ToArray();

        public static Prop[] GetNearbyProps(Vector3 position, float radius) =>
            Sim.Entities.OfType<Prop>().Where(p => p.Position.DistanceTo(position) <= radius).ToArray();

        public static Ped CreatePed(Model model, Vector3 position, float heading = 0f) => new Ped(model, position, heading);

        /// <summary>
        /// dynamic and placeOnGround are ignored and the rotation is zero; the prop stays at the
        /// given position, where the game can drop it onto the ground.
        /// </summary>
        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround) =>
            new Prop(model, position, new Vector3());

        public static Prop CreateProp(Model model, Vector3 position, Vector3 rotation, bool dynamic, bool placeOnGround) =>
            new Prop(model, position, rotation);

        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading) => new Vehicle(model, position, heading);

        public static int AddRelationshipGroup(string groupName) => Sim.HashOf(groupName);

        public static void SetRelationshipBetweenGroups(Relationship relationship, int group1, int group2)
        {
            Sim.Relationships[group1 + " " + group2] = relationship;
            Sim.Relationships[group2 + " " + group1] = relationship;
        }

        public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, Color color,
            bool bobUpAndDown, bool faceCamera, int rotationIndex, bool rotate, string textureDict, string textureName, bool drawOnEnter) =>
            Sim.Screen.Markers.Add(type + " at " + pos + ", scale " + scale + ", colour " + color.R + " " + color.G + " " + color.B);
    }

    public static class UI
    {
        public static void ShowSubtitle(string message, int duration = 2500) => Sim.ShowSubtitle(message, duration);
    }

    public enum PedHash : uint
    {
        Michael = 225514697,
        Franklin = 2602752943,
        Trevor = 2608926626,
        FreemodeMale01 = 1885233650,
        FreemodeFemale01 = 2627665880,
        Security01SMM = 3613962792,
        Cop01SMY = 1581098148,
    }

    public enum VehicleHash : uint
    {
        Police3 = 1912215274,
    }

    public enum WeaponHash : uint
    {
        Unarmed = 2725352035,
        Pistol = 453432689,
    }

    public enum Bone
    {
        PH_L_Hand = 1,
        PH_R_Hand = 2,
    }

    public enum BlipColor
    {
        Red = 1,
        Green = 2,
    }

    public enum BlipSprite
    {
    }

    public enum MarkerType
    {
        VerticalCylinder = 1,
    }

    public enum Relationship
    {
        Hate = 5,
    }

    public enum InputMode
    {
        MouseAndKeyboard,
        GamePad,
    }
}
