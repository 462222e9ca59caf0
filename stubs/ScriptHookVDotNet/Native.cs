// Stand-in for the game's script API (GTA.Native): the natives the scripts call, acting on the world in memory.
using System;
using System.Drawing;

namespace GTA.Native
{
    public enum Hash : ulong
    {
        DRAW_RECT = 0x3A618A217E5154F0,
        SET_TEXT_FONT = 0x66E0276CC5F6B9DA,
        SET_TEXT_SCALE = 0x07C837F9A01C34C9,
        SET_TEXT_COLOUR = 0xBE6B23FFA53FB442,
        SET_TEXT_CENTRE = 0xC02F4DBFB51D988B,
        SET_TEXT_RIGHT_JUSTIFY = 0x6B3C4650BC8BEE47,
        BEGIN_TEXT_COMMAND_DISPLAY_TEXT = 0x25FBB336DF1804CB,
        ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME = 0x6C188BE134E074AA,
        END_TEXT_COMMAND_DISPLAY_TEXT = 0xCD015E5BB0D96A57,
        SET_MOUSE_CURSOR_THIS_FRAME = 0xAAE7CE1D63167423,
        SET_MOUSE_CURSOR_ACTIVE_THIS_FRAME = SET_MOUSE_CURSOR_THIS_FRAME,
        SHOW_CURSOR_THIS_FRAME = SET_MOUSE_CURSOR_THIS_FRAME,
        GET_DISABLED_CONTROL_NORMAL = 0x11E65974A982637C,
        IS_DISABLED_CONTROL_JUST_PRESSED = 0x91AEF906BCA88877,
        REQUEST_COLLISION_AT_COORD = 0x07503F7948F491A7,
        SET_ENTITY_COORDS_NO_OFFSET = 0x239A3351AC1DA385,

        /// <summary>
        /// From here the members count up from 1 instead of carrying the game's native hashes, so
        /// only this Invoke understands them.
        /// </summary>
        IS_DISABLED_CONTROL_PRESSED = 1,
        GET_CONTROL_NORMAL,
        DISABLE_CONTROL_ACTION,
        BEGIN_TEXT_COMMAND_PRINT,
        END_TEXT_COMMAND_PRINT,
        BEGIN_TEXT_COMMAND_THEFEED_POST,
        END_TEXT_COMMAND_THEFEED_POST_TICKER,
        BEGIN_TEXT_COMMAND_SET_BLIP_NAME,
        END_TEXT_COMMAND_SET_BLIP_NAME,
        SET_BLIP_SPRITE,
        SET_BLIP_COLOUR,
        SET_BLIP_AS_SHORT_RANGE,
        SET_BLIP_ROUTE,
        SET_BLIP_SCALE,
        DISPLAY_ONSCREEN_KEYBOARD,
        UPDATE_ONSCREEN_KEYBOARD,
        GET_ONSCREEN_KEYBOARD_RESULT,
        REQUEST_ANIM_DICT,
        HAS_ANIM_DICT_LOADED,
        DRAW_MARKER,
        ATTACH_ENTITY_TO_ENTITY,
        ATTACH_VEHICLE_TO_TRAILER,
        PLAY_SOUND_FRONTEND,
        RESTORE_PLAYER_STAMINA,
        DO_SCREEN_FADE_IN,
        DO_SCREEN_FADE_OUT,
    }

    public sealed class InputArgument
    {
        internal readonly object Value;

        private InputArgument(object value) { Value = value; }

        public static implicit operator InputArgument(int value) => new InputArgument(value);
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(bool value) => new InputArgument(value);
        public static implicit operator InputArgument(string value) => new InputArgument(value);
    }

    public static class Function
    {
        public static void Call(Hash hash, params InputArgument[] arguments) => Invoke(hash, arguments);

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            object result = Invoke(hash, arguments);
            // A native left to the default case returns null, so Call<T> gives default(T), such as
            // false or 0, where the game would run the native.
            if (result == null) return default(T);
            return (T)Convert.ChangeType(result, typeof(T));
        }

        private static object Invoke(Hash hash, InputArgument[] args)
        {
            WorldState w = WorldState.Current;
            switch (hash)
            {
                case Hash.DRAW_RECT:
                    w.Rects.Add(new RectangleF(F(args, 0), F(args, 1), F(args, 2), F(args, 3)));
                    return null;
                case Hash.DRAW_MARKER:
                    w.Markers.Add(new Math.Vector3(F(args, 1), F(args, 2), F(args, 3)));
                    return null;
                case Hash.SET_TEXT_FONT:
                case Hash.SET_TEXT_SCALE:
                // Font, scale and right-justify are dropped, so a DrawnText keeps only position,
                // colour and centring.
                case Hash.SET_TEXT_RIGHT_JUSTIFY:
                    return null;
                case Hash.SET_TEXT_COLOUR:
                    w.TextColor = Color.FromArgb(I(args, 3), I(args, 0), I(args, 1), I(args, 2));
                    return null;
                case Hash.SET_TEXT_CENTRE:
                    w.TextCentred = (bool)args[0].Value;
                    return null;
                case Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT:
                case Hash.BEGIN_TEXT_COMMAND_PRINT:
                case Hash.BEGIN_TEXT_COMMAND_THEFEED_POST:
                case Hash.BEGIN_TEXT_COMMAND_SET_BLIP_NAME:
                    w.PendingText = "";
                    return null;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                    w.PendingText += (string)args[0].Value;
                    return null;
                case Hash.END_TEXT_COMMAND_DISPLAY_TEXT:
                    w.Texts.Add(new DrawnText(w.PendingText, F(args, 0), F(args, 1), w.TextColor, w.TextCentred));
                    w.TextColor = Color.White;
                    w.TextCentred = false;
                    return null;
                case Hash.END_TEXT_COMMAND_PRINT:
                    w.SetSubtitle(w.PendingText);
                    return null;
                case Hash.END_TEXT_COMMAND_THEFEED_POST_TICKER:
                    w.PostTicker(w.PendingText);
                    return null;
                case Hash.END_TEXT_COMMAND_SET_BLIP_NAME:
                    w.FindBlip(I(args, 0)).Name = w.PendingText;
                    return null;
                case Hash.SET_BLIP_SPRITE:
                    w.FindBlip(I(args, 0)).Sprite = (BlipSprite)I(args, 1);
                    return null;
                case Hash.SET_BLIP_COLOUR:
                    w.FindBlip(I(args, 0)).Color = (BlipColor)I(args, 1);
                    return null;
                case Hash.SET_BLIP_AS_SHORT_RANGE:
                    w.FindBlip(I(args, 0)).IsShortRange = (bool)args[1].Value;
                    return null;
                case Hash.SET_BLIP_ROUTE:
                    w.FindBlip(I(args, 0)).ShowRoute = (bool)args[1].Value;
                    return null;
                case Hash.SET_BLIP_SCALE:
                    w.FindBlip(I(args, 0)).Scale = F(args, 1);
                    return null;
                case Hash.IS_DISABLED_CONTROL_JUST_PRESSED:
                    return w.JustPressed.Contains(I(args, 1));
                case Hash.IS_DISABLED_CONTROL_PRESSED:
                    return w.JustPressed.Contains(I(args, 1)) || w.Held.Contains(I(args, 1));
                case Hash.GET_DISABLED_CONTROL_NORMAL:
                case Hash.GET_CONTROL_NORMAL:
                    int control = I(args, 1);
                    return control == (int)Control.CursorX ? w.CursorX : control == (int)Control.CursorY ? w.CursorY : 0f;
                case Hash.DISPLAY_ONSCREEN_KEYBOARD:
                    // Shows no keyboard: takes the next answer queued by the host's type command,
                    // or null when none waits.
                    w.KeyboardResult = w.Answers.Count > 0 ? w.Answers.Dequeue() : null;
                    return null;
                case Hash.UPDATE_ONSCREEN_KEYBOARD:
                    // Answers at once with 1 (finished) when there is a result or 2 (cancelled)
                    // when not; the game reports 0 while the player is still typing.
                    return w.KeyboardResult != null ? 1 : 2;
                case Hash.GET_ONSCREEN_KEYBOARD_RESULT:
                    return w.KeyboardResult;
                case Hash.SET_ENTITY_COORDS_NO_OFFSET:
                    w.FindEntity(I(args, 0)).Position = new Math.Vector3(F(args, 1), F(args, 2), F(args, 3));
                    return null;
                case Hash.REQUEST_ANIM_DICT:
                    w.AnimDicts.Add((string)args[0].Value);
                    return null;
                case Hash.HAS_ANIM_DICT_LOADED:
                    // True as soon as the dictionary was requested; the game loads it over later
                    // frames.
                    return w.AnimDicts.Contains((string)args[0].Value);
                default:
                    // Sounds, fades, stamina, collision, attaching and disabling controls change
                    // nothing this stand-in keeps.
                    return null;
            }
        }

        private static float F(InputArgument[] args, int i) => Convert.ToSingle(args[i].Value);

        private static int I(InputArgument[] args, int i) => Convert.ToInt32(args[i].Value);
    }
}
