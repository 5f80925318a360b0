// Stand-in for the game and its script host, written for this project from Main.cs's calls: not the
// real thing. It keeps a small world in memory (no renderer, AI or physics), answers the natives from
// it and records what the scripts show. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;

namespace StandIn
{
    /// <summary>A synchronized scene: its phase grows by rate x frame time / 4 s and stops at 1.0.</summary>
    public sealed class Scene
    {
        public float Phase;
        public float PreviousPhase;
        public float Rate = 1f;
    }

    public sealed class Movie
    {
        public string Name;
        public int RequestedFrame;
        public string LastMethod;
        public List<string> Strings = new List<string>();
    }

    /// <summary>What one frame drew.</summary>
    public sealed class Screen
    {
        public string Help;
        public readonly List<string> Texts = new List<string>();
        public readonly List<string> Sprites = new List<string>();
        public readonly List<string> Markers = new List<string>();
        public Movie Movie;
    }

    /// <summary>The simulated world. It outlives the scripts; NewWorld starts it afresh.</summary>
    public static class Sim
    {
        /// <summary>
        /// Frames here always last exactly 1/60 s, so GET_FRAME_TIME never varies and GameTime
        /// grows by 16 or 17 ms a frame (frame 1 gives 16, frame 2 gives 33). In the game, frame
        /// time follows the real frame rate.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        internal static readonly Random Random = new Random();
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        public static int Frame;
        public static int GameTime => (int)(Frame * 1000L / 60);
        public static List<Entity> Entities;
        public static List<Blip> Blips;
        public static Player Player;
        public static Vehicle LastVehicle;
        public static int LastHandle;
        public static HashSet<int> Dlc;
        public static Dictionary<int, Scene> Scenes;
        public static Dictionary<int, Movie> Movies;
        public static Dictionary<int, string> Sounds;
        public static Dictionary<string, int> Requests;
        public static Dictionary<string, Relationship> Relationships;
        public static Dictionary<Hash, int> Recorded;
        public static HashSet<int> Down, WasDown, Pending, Disabled;
        public static InputMode InputMode;
        public static int MaxWanted;
        public static bool Radar;
        public static int DiedAt;
        public static string Subtitle;
        public static int SubtitleUntil;
        public static Screen Screen;
        public static string Cutscene;
        /// <summary>What appeared: subtitles, help texts, sounds, cutscenes, movie strings. The host empties it.</summary>
        public static List<string> Log;
        static string previousHelp;
        static string textLabel;
        static List<string> textParts;
        static Movie methodMovie;
        static string methodName;
        static List<string> methodStrings;

        /// <summary>The world at the start: the player outside the bank, the bank's map objects inside.</summary>
        public static void NewWorld(bool mpheist3)
        {
            Frame = 0;
            Entities = new List<Entity>();
            Blips = new List<Blip>();
            LastHandle = 0;
            Dlc = new HashSet<int>();
            if (mpheist3)
            {
                Dlc.Add(HashOf("mpheist3"));
            }
            Scenes = new Dictionary<int, Scene>();
            Movies = new Dictionary<int, Movie>();
            Sounds = new Dictionary<int, string>();
            Requests = new Dictionary<string, int>();
            Relationships = new Dictionary<string, Relationship>();
            Recorded = new Dictionary<Hash, int>();
            Down = new HashSet<int>();
            WasDown = new HashSet<int>();
            Pending = new HashSet<int>();
            Disabled = new HashSet<int>();
            InputMode = InputMode.MouseAndKeyboard;
            MaxWanted = 5;
            Radar = true;
            DiedAt = -1;
            Subtitle = null;
            Screen = new Screen();
            Log = new List<string>();
            foreach (string name in new[] { "player_zero", "player_two", "mp_m_freemode_01", "mp_f_freemode_01", "s_m_m_security_01", "s_m_y_cop_01", "police3" })
            {
                HashOf(name);
            }

            Player = new Player(new Ped(new Model("player_one"), new Vector3(227.8271f, 213.3344f, 104.5534f), 70f));
            Player.Character.RelationshipGroup = HashOf("PLAYER");
            Player.Character.IsPersistent = true;
            MapProp(new Model("v_ilev_bk_gate"), new Vector3(256.3116f, 220.6579f, 105.2835f), 0f);
            MapProp(new Model("v_ilev_bk_gate2"), new Vector3(262.1981f, 222.5188f, 105.2835f), 0f);
            MapProp(589738836, new Vector3(248.4f, 222.1f, 105.3f), 0f);
            MapProp(961976194, new Vector3(255.2283f, 223.9760f, 102.3932f), 160f);
            MapProp(1655182495, new Vector3(251.8576f, 221.0655f, 101.8324f), 0f);
            new Ped(new Model("a_f_y_business_01"), new Vector3(249.8f, 223.2f, 105.3f), 160f).Doing = "WORLD_HUMAN_STAND_MOBILE";
            new Ped(new Model("a_m_m_business_01"), new Vector3(244.6f, 219.4f, 105.3f), 340f).Doing = "WORLD_HUMAN_AA_COFFEE";
            LastVehicle = new Vehicle(new Model("buffalo"), new Vector3(221.4f, 206.9f, 105.1f), 250f);
        }

        static void MapProp(Model model, Vector3 position, float heading)
        {
            var rotation = new Vector3(0f, 0f, heading);
            new Prop(model, position, rotation) { IsMapObject = true, MapRotation = rotation, Locked = true, IsPersistent = true };
        }

        /// <summary>The game's name hash (Jenkins one-at-a-time of the lower-cased text); the name is kept for display.</summary>
        public static int HashOf(string text)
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
            names[(int)h] = text;
            return (int)h;
        }

        public static string NameOf(int hash) => names.TryGetValue(hash, out string name) ? name : hash.ToString();

        internal static void Request(string asset)
        {
            if (!Requests.ContainsKey(asset))
            {
                Requests[asset] = Frame;
            }
        }

        /// <summary>
        /// An asset counts as loaded from the frame after its first request, whatever its size,
        /// while the game streams assets and can take many frames. Scaleform movies below follow
        /// the same one-frame rule.
        /// </summary>
        internal static bool IsLoaded(string asset) => Requests.TryGetValue(asset, out int frame) && Frame > frame;

        internal static Entity Find(int handle) => Entities.FirstOrDefault(e => e.Handle == handle);

        /// <summary>One world frame: the controls take this frame's state, then scenes and death step on.</summary>
        public static void Step()
        {
            Frame++;
            previousHelp = Screen.Help;
            Screen = new Screen();
            WasDown = Down;
            Down = Pending;
            Pending = new HashSet<int>();
            Disabled.Clear();
            foreach (Scene scene in Scenes.Values)
            {
                scene.PreviousPhase = scene.Phase;
                scene.Phase = System.Math.Min(1f, scene.Phase + scene.Rate * FrameTime / 4f);
            }
            if (DiedAt >= 0 && GameTime >= DiedAt + 8000)
            {
                Player.Character.IsAlive = true;
                Player.WantedLevel = 0;
                DiedAt = -1;
            }
        }

        public static void Wait(int ms)
        {
            int end = GameTime + ms;
            do
            {
                Step();
            }
            while (GameTime < end);
        }

        internal static void ShowSubtitle(string message, int duration)
        {
            if (message.Length > 0 && (message != Subtitle || GameTime >= SubtitleUntil))
            {
                Log.Add("subtitle: " + message);
            }
            Subtitle = message;
            SubtitleUntil = GameTime + duration;
        }

        static void Sound(int id, string name, string set)
        {
            Log.Add("sound " + name + " (" + set + ")");
            if (id != -1)
            {
                Sounds[id] = name;
            }
        }

        /// <summary>True in the frame in which the ped's grab scene passed a point of the event.</summary>
        static bool AnimEventFired(Entity ped, int eventHash)
        {
            // Only CASH_APPEAR and RELEASE_CASH_DESTROY ever fire here, and only for a ped playing
            // the grab clip. They fire at fixed phase points: 0.05, 0.15 ... 0.95 and 0.1, 0.2 ...
            // 1.0. The game instead fires events from tags in the clip itself. Example: a step
            // from phase 0.098 to 0.102 passes 0.1, so RELEASE_CASH_DESTROY fires in that frame.
            float first = eventHash == HashOf("CASH_APPEAR") ? 0.05f : eventHash == HashOf("RELEASE_CASH_DESTROY") ? 0.1f : -1f;
            if (ped == null || first < 0f || ped.AnimClip != "grab" || !Scenes.TryGetValue(ped.AnimScene, out Scene scene))
            {
                return false;
            }
            for (int i = 0; i < 10; i++)
            {
                float point = (float)System.Math.Round(first + 0.1 * i, 2);
                if (scene.PreviousPhase < point && point <= scene.Phase)
                {
                    return true;
                }
            }
            return false;
        }

        internal static object Native(Hash hash, InputArgument[] a)
        {
            Recorded[hash] = Recorded.TryGetValue(hash, out int count) ? count + 1 : 1;
            int I(int i) => Convert.ToInt32(a[i].Value);
            float F(int i) => Convert.ToSingle(a[i].Value);
            bool B(int i) => Convert.ToBoolean(a[i].Value);
            string S(int i) => (string)a[i].Value;
            Entity E(int i) => Find(I(i));
            Scene Sc(int i) => Scenes.TryGetValue(I(i), out Scene s) ? s : null;
            bool Running(int scene) => Scenes.TryGetValue(scene, out Scene s) && s.Phase < 1f;
            Movie M(int i) => Movies.TryGetValue(I(i), out Movie m) ? m : null;

            switch (hash)
            {
                case Hash.GET_HASH_KEY:
                    return HashOf(S(0));
                case Hash.IS_DLC_PRESENT:
                    return Dlc.Contains(I(0));
                case Hash.GET_RANDOM_INT_IN_RANGE:
                    return Random.Next(I(0), I(1));
                case Hash.GET_FRAME_TIME:
                    return FrameTime;
                case Hash.SET_MAX_WANTED_LEVEL:
                    MaxWanted = I(0);
                    break;
                case Hash.DOES_ENTITY_EXIST:
                    return E(0) != null;
                case Hash.GET_LAST_DRIVEN_VEHICLE:
                    return LastVehicle != null && LastVehicle.Exists ? LastVehicle : null;

                case Hash.DISABLE_CONTROL_ACTION:
                    Disabled.Add(I(1));
                    break;
                case Hash.IS_DISABLED_CONTROL_PRESSED:
                    return Down.Contains(I(1));
                case Hash.IS_DISABLED_CONTROL_JUST_PRESSED:
                    return Down.Contains(I(1)) && !WasDown.Contains(I(1));
                case Hash.IS_DISABLED_CONTROL_JUST_RELEASED:
                    return !Down.Contains(I(1)) && WasDown.Contains(I(1));
                case Hash.IS_CONTROL_JUST_PRESSED:
                    return Down.Contains(I(1)) && !WasDown.Contains(I(1)) && !Disabled.Contains(I(1));

                case Hash.REQUEST_ANIM_DICT:
                    Request("anim " + S(0));
                    break;
                case Hash.HAS_ANIM_DICT_LOADED:
                    return IsLoaded("anim " + S(0));
                case Hash.REQUEST_NAMED_PTFX_ASSET:
                    Request("ptfx " + S(0));
                    break;
                case Hash.HAS_NAMED_PTFX_ASSET_LOADED:
                    return IsLoaded("ptfx " + S(0));
                case Hash.REQUEST_STREAMED_TEXTURE_DICT:
                    Request("texture " + S(0));
                    break;
                case Hash.HAS_STREAMED_TEXTURE_DICT_LOADED:
                    return IsLoaded("texture " + S(0));

                case Hash.CREATE_SYNCHRONIZED_SCENE:
                    Scenes[++LastHandle] = new Scene();
                    return LastHandle;
                case Hash.IS_SYNCHRONIZED_SCENE_RUNNING:
                    return Running(I(0));
                case Hash.GET_SYNCHRONIZED_SCENE_PHASE:
                    return Sc(0)?.Phase ?? 0f;
                case Hash.SET_SYNCHRONIZED_SCENE_PHASE:
                    if (Sc(0) != null)
                    {
                        Sc(0).Phase = Sc(0).PreviousPhase = F(1);
                    }
                    break;
                case Hash.SET_SYNCHRONIZED_SCENE_RATE:
                    if (Sc(0) != null)
                    {
                        Sc(0).Rate = F(1);
                    }
                    break;
                case Hash.DISPOSE_SYNCHRONIZED_SCENE:
                    Scenes.Remove(I(0));
                    break;
                case Hash.TASK_SYNCHRONIZED_SCENE:
                    E(0)?.Play(S(2), S(3), I(1));
                    break;
                case Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM:
                    E(0)?.Play(S(3), S(2), I(1));
                    break;
                case Hash.PLAY_ENTITY_ANIM:
                    E(0)?.Play(S(2), S(1), 0);
                    break;
                case Hash.STOP_SYNCHRONIZED_ENTITY_ANIM:
                    E(0)?.Play(null, null, 0);
                    break;
                case Hash.IS_ENTITY_PLAYING_ANIM:
                    return E(0) != null && E(0).AnimDict == S(1) && E(0).AnimClip == S(2) && Running(E(0).AnimScene);
                case Hash.HAS_ANIM_EVENT_FIRED:
                    return AnimEventFired(E(0), I(1));

                case Hash.TASK_START_SCENARIO_AT_POSITION:
                case Hash.TASK_START_SCENARIO_IN_PLACE:
                    if (E(0) is Ped scenarioPed)
                    {
                        scenarioPed.Task.ClearAll();
                        scenarioPed.Doing = S(1);
                    }
                    break;
                case Hash.SET_PED_COMPONENT_VARIATION:
                    if (E(0) is Ped dressed)
                    {
                        dressed.Components[I(1)] = I(2);
                    }
                    break;
                case Hash.SET_PED_HEARING_RANGE:
                case Hash.SET_PED_SEEING_RANGE:
                case Hash.SET_PED_ALERTNESS:
                case Hash.SET_PED_AS_COP:
                case Hash.SET_VEHICLE_IS_WANTED:
                    if (E(0) != null)
                    {
                        E(0).Settings[hash.ToString()] = a[1].Value;
                    }
                    break;
                case Hash.ATTACH_ENTITY_TO_ENTITY:
                    if (E(0) != null)
                    {
                        E(0).AttachedTo = E(1);
                    }
                    break;
                case Hash.START_NETWORKED_PARTICLE_FX_LOOPED_ON_ENTITY:
                    if (E(1) != null)
                    {
                        E(1).Effects.Add(++LastHandle, S(0));
                        Log.Add("effect " + S(0) + " on " + E(1).Model);
                    }
                    return LastHandle;
                case Hash.STOP_PARTICLE_FX_LOOPED:
                    foreach (Entity e in Entities)
                    {
                        e.Effects.Remove(I(0));
                    }
                    break;
                case Hash.SET_STATE_OF_CLOSEST_DOOR_OF_TYPE:
                    var point = new Vector3(F(1), F(2), F(3));
                    Entity door = Entities.Where(e => e.IsMapObject && e.Model.Hash == I(0)).OrderBy(e => e.Position.DistanceTo(point)).FirstOrDefault();
                    if (door != null)
                    {
                        door.Rotation = new Vector3(door.MapRotation.X, door.MapRotation.Y, door.MapRotation.Z + F(5));
                        door.Locked = B(4);
                    }
                    break;

                case Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP:
                case Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT:
                case Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING:
                    textLabel = S(0);
                    textParts = new List<string>();
                    break;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                case Hash.ADD_TEXT_COMPONENT_INTEGER:
                case Hash.ADD_TEXT_COMPONENT_FORMATTED_INTEGER:
                    textParts?.Add(Convert.ToString(a[0].Value));
                    break;
                case Hash.END_TEXT_COMMAND_DISPLAY_HELP:
                    Screen.Help = Text();
                    if (Screen.Help != previousHelp)
                    {
                        Log.Add("help: " + Screen.Help);
                    }
                    break;
                case Hash.END_TEXT_COMMAND_DISPLAY_TEXT:
                    Screen.Texts.Add(FormattableString.Invariant($"\"{Text()}\" at {F(0):0.###}, {F(1):0.###}"));
                    break;
                case Hash.END_TEXT_COMMAND_SCALEFORM_STRING:
                    methodStrings?.Add(Text());
                    break;

                case Hash.REQUEST_SCALEFORM_MOVIE:
                case Hash.REQUEST_SCALEFORM_MOVIE_INSTANCE:
                    Movies[++LastHandle] = new Movie { Name = S(0), RequestedFrame = Frame };
                    return LastHandle;
                case Hash.HAS_SCALEFORM_MOVIE_LOADED:
                    return M(0) != null && Frame > M(0).RequestedFrame;
                case Hash.BEGIN_SCALEFORM_MOVIE_METHOD:
                    methodMovie = M(0);
                    methodName = S(1);
                    methodStrings = new List<string>();
                    break;
                case Hash.CALL_SCALEFORM_MOVIE_METHOD_WITH_NUMBER:
                    if (M(0) != null)
                    {
                        M(0).LastMethod = S(1);
                    }
                    break;
                case Hash.END_SCALEFORM_MOVIE_METHOD:
                    if (methodMovie != null)
                    {
                        methodMovie.LastMethod = methodName;
                        if (methodStrings.Count > 0)
                        {
                            methodMovie.Strings = methodStrings;
                            Log.Add("movie " + methodMovie.Name + " " + methodName + ": " + string.Join(" | ", methodStrings));
                        }
                    }
                    methodMovie = null;
                    methodStrings = null;
                    break;
                case Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN:
                    if (M(0) != null && Frame > M(0).RequestedFrame)
                    {
                        Screen.Movie = M(0);
                    }
                    break;
                case Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED:
                    Movies.Remove(I(0));
                    break;
                case Hash.DRAW_SPRITE:
                    Screen.Sprites.Add(FormattableString.Invariant($"{S(0)}/{S(1)} at {F(2):0.###}, {F(3):0.###}"));
                    break;

                case Hash.GET_SOUND_ID:
                    return ++LastHandle;
                case Hash.PLAY_SOUND_FRONTEND:
                    Sound(I(0), S(1), S(2));
                    break;
                case Hash.PLAY_SOUND_FROM_COORD:
                    Sound(I(0), S(1), S(5));
                    break;
                case Hash.STOP_SOUND:
                    if (Sounds.TryGetValue(I(0), out string stopped))
                    {
                        Log.Add("sound " + stopped + " stopped");
                        Sounds.Remove(I(0));
                    }
                    break;
                case Hash.RELEASE_SOUND_ID:
                    Sounds.Remove(I(0));
                    break;
                case Hash.PLAY_MISSION_COMPLETE_AUDIO:
                    Log.Add("mission audio " + S(0));
                    break;
                case Hash.ANIMPOSTFX_PLAY:
                    Log.Add("screen effect " + S(0));
                    break;
                case Hash.DISPLAY_RADAR:
                    if (Radar != B(0))
                    {
                        Log.Add(B(0) ? "radar shown" : "radar hidden");
                    }
                    Radar = B(0);
                    break;
                case Hash.REQUEST_CUTSCENE:
                    Cutscene = S(0);
                    break;
                case Hash.START_CUTSCENE:
                    Log.Add("cutscene " + Cutscene + " started");
                    break;
                case Hash.STOP_CUTSCENE:
                    Log.Add("cutscene " + Cutscene + " stopped");
                    break;
            }
            // Any native not listed above does nothing here and returns null, where the game would
            // act on it or answer with a value.
            return null;
        }

        static string Text()
        {
            List<string> parts = textParts ?? new List<string>();
            string text = textLabel == "STRING" ? string.Concat(parts) : textLabel + " " + string.Join(" ", parts);
            textParts = null;
            return text;
        }
    }
}
