// Stand-in for the game's script host API (v2), written for this project from Main.cs's calls: not
// the real thing. See README.md.
using System;
using StandIn;

namespace GTA.Native
{
    public static class Function
    {
        public static void Call(Hash hash, params InputArgument[] arguments) => Sim.Native(hash, arguments);

        /// <summary>
        /// Results come from the simulation rather than the game: a null result gives default(T),
        /// and one of another type goes through Convert.ChangeType, which throws when the types do
        /// not convert.
        /// </summary>
        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            object result = Sim.Native(hash, arguments);
            if (result == null)
            {
                return default(T);
            }
            return result is T value ? value : (T)Convert.ChangeType(result, typeof(T));
        }
    }

    /// <summary>A native's argument: a number, flag or text, or an entity as its handle.</summary>
    public class InputArgument
    {
        internal readonly object Value;

        internal InputArgument(object value)
        {
            Value = value;
        }

        public static implicit operator InputArgument(int value) => new InputArgument(value);
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(double value) => new InputArgument((float)value);
        public static implicit operator InputArgument(bool value) => new InputArgument(value);
        public static implicit operator InputArgument(string value) => new InputArgument(value);
        public static implicit operator InputArgument(Entity value) => new InputArgument(value.Handle);
    }

    /// <summary>An argument the native may write back; here it carries its starting value in.</summary>
    public class OutputArgument : InputArgument
    {
        public OutputArgument(object value) : base(value)
        {
        }
    }

    /// <summary>The natives Main.cs names. Other numbers may be cast to it; those are only recorded.</summary>
    public enum Hash : ulong
    {
        /// <summary>
        /// These numbers run from 1 to 82 and are not the game's 64-bit native hashes, so a hash
        /// copied from the game matches none of these members.
        /// </summary>
        ADD_TEXT_COMPONENT_FORMATTED_INTEGER = 1,
        ADD_TEXT_COMPONENT_INTEGER = 2,
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME = 3,
        ANIMPOSTFX_PLAY = 4,
        ATTACH_ENTITY_TO_ENTITY = 5,
        BEGIN_SCALEFORM_MOVIE_METHOD = 6,
        BEGIN_TEXT_COMMAND_DISPLAY_HELP = 7,
        BEGIN_TEXT_COMMAND_DISPLAY_TEXT = 8,
        BEGIN_TEXT_COMMAND_SCALEFORM_STRING = 9,
        CALL_SCALEFORM_MOVIE_METHOD_WITH_NUMBER = 10,
        CREATE_SYNCHRONIZED_SCENE = 11,
        DISABLE_CONTROL_ACTION = 12,
        DISPLAY_RADAR = 13,
        DISPOSE_SYNCHRONIZED_SCENE = 14,
        DOES_ENTITY_EXIST = 15,
        DRAW_SCALEFORM_MOVIE_FULLSCREEN = 16,
        DRAW_SPRITE = 17,
        END_SCALEFORM_MOVIE_METHOD = 18,
        END_TEXT_COMMAND_DISPLAY_HELP = 19,
        END_TEXT_COMMAND_DISPLAY_TEXT = 20,
        END_TEXT_COMMAND_SCALEFORM_STRING = 21,
        FORCE_PED_AI_AND_ANIMATION_UPDATE = 22,
        GET_FRAME_TIME = 23,
        GET_HASH_KEY = 24,
        GET_LAST_DRIVEN_VEHICLE = 25,
        GET_RANDOM_INT_IN_RANGE = 26,
        GET_SOUND_ID = 27,
        GET_SYNCHRONIZED_SCENE_PHASE = 28,
        HAS_ANIM_DICT_LOADED = 29,
        HAS_ANIM_EVENT_FIRED = 30,
        HAS_NAMED_PTFX_ASSET_LOADED = 31,
        HAS_SCALEFORM_MOVIE_LOADED = 32,
        HAS_STREAMED_TEXTURE_DICT_LOADED = 33,
        IS_CONTROL_JUST_PRESSED = 34,
        IS_DISABLED_CONTROL_JUST_PRESSED = 35,
        IS_DISABLED_CONTROL_JUST_RELEASED = 36,
        IS_DISABLED_CONTROL_PRESSED = 37,
        IS_DLC_PRESENT = 38,
        IS_ENTITY_PLAYING_ANIM = 39,
        IS_SYNCHRONIZED_SCENE_RUNNING = 40,
        PLAY_ENTITY_ANIM = 41,
        PLAY_MISSION_COMPLETE_AUDIO = 42,
        PLAY_SOUND_FROM_COORD = 43,
        PLAY_SOUND_FRONTEND = 44,
        PLAY_SYNCHRONIZED_ENTITY_ANIM = 45,
        RELEASE_SOUND_ID = 46,
        REMOVE_CUTSCENE = 47,
        REQUEST_AMBIENT_AUDIO_BANK = 48,
        REQUEST_ANIM_DICT = 49,
        REQUEST_CUTSCENE = 50,
        REQUEST_NAMED_PTFX_ASSET = 51,
        REQUEST_SCALEFORM_MOVIE = 52,
        REQUEST_SCALEFORM_MOVIE_INSTANCE = 53,
        REQUEST_SCRIPT_AUDIO_BANK = 54,
        REQUEST_STREAMED_TEXTURE_DICT = 55,
        SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT = 56,
        SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT = 57,
        SET_BLIP_SHOW_CONE = 58,
        SET_MAX_WANTED_LEVEL = 59,
        SET_PED_ALERTNESS = 60,
        SET_PED_AS_COP = 61,
        SET_PED_COMPONENT_VARIATION = 62,
        SET_PED_HEARING_RANGE = 63,
        SET_PED_SEEING_RANGE = 64,
        SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED = 65,
        SET_STATE_OF_CLOSEST_DOOR_OF_TYPE = 66,
        SET_SYNCHRONIZED_SCENE_PHASE = 67,
        SET_SYNCHRONIZED_SCENE_RATE = 68,
        SET_TEXT_COLOUR = 69,
        SET_TEXT_WRAP = 70,
        SET_VEHICLE_IS_WANTED = 71,
        START_CUTSCENE = 72,
        START_NETWORKED_PARTICLE_FX_LOOPED_ON_ENTITY = 73,
        STOP_CUTSCENE = 74,
        STOP_PARTICLE_FX_LOOPED = 75,
        STOP_SOUND = 76,
        STOP_SYNCHRONIZED_ENTITY_ANIM = 77,
        TASK_START_SCENARIO_AT_POSITION = 78,
        TASK_START_SCENARIO_IN_PLACE = 79,
        TASK_SYNCHRONIZED_SCENE = 80,
        USE_PARTICLE_FX_ASSET = 81,
        _SET_TEXT_COMPONENT_FORMAT = 82,
    }
}
