// Stand-in for the Xbox 360 controller, which this machine lacks: a virtual game controller
// attached through SDL, the library MonoGame runs on, so that GamePad reports it as
// PlayerIndex.One. It takes its buttons, d-pad and sticks from the keyboard (keys the game
// doesn't read itself), and a test can hold buttons and sticks on it as well.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class VirtualController
    {
        const string Sdl = "libSDL2-2.0.so.0";

        /// <summary>
        /// SDL's button numbers in the mapping below.
        /// </summary>
        static readonly Buttons[] buttons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight,
        };

        const string mapping = "a:b0,b:b1,x:b2,y:b3,back:b4,guide:b5,start:b6,leftstick:b7,rightstick:b8," +
            "leftshoulder:b9,rightshoulder:b10,dpup:b11,dpdown:b12,dpleft:b13,dpright:b14," +
            "leftx:a0,lefty:a1,rightx:a2,righty:a3,lefttrigger:a4,righttrigger:a5,";

        /// <summary>
        /// The keys that press each button; Up, Down, Space, Enter and Escape are left out, as
        /// the game reads them itself.
        /// </summary>
        static readonly Dictionary<Keys, Buttons> keyButtons = new Dictionary<Keys, Buttons>
        {
            { Keys.Z, Buttons.A }, { Keys.X, Buttons.B }, { Keys.C, Buttons.X }, { Keys.V, Buttons.Y },
            { Keys.Tab, Buttons.Start }, { Keys.Back, Buttons.Back },
            { Keys.Q, Buttons.LeftShoulder }, { Keys.E, Buttons.RightShoulder },
            { Keys.W, Buttons.DPadUp }, { Keys.S, Buttons.DPadDown },
            { Keys.A, Buttons.DPadLeft }, { Keys.D, Buttons.DPadRight },
            { Keys.Left, Buttons.DPadLeft }, { Keys.Right, Buttons.DPadRight },
        };

        static readonly HashSet<Buttons> held = new HashSet<Buttons>();
        static Vector2 heldLeftStick, heldRightStick;
        static IntPtr joystick;

        /// <summary>
        /// Holds a button down, or lets it go, as a player's thumb would.
        /// </summary>
        public static void Hold(Buttons button, bool down)
        {
            if (down)
                held.Add(button);
            else
                held.Remove(button);
        }

        /// <summary>
        /// Holds the sticks at a position (up is positive Y, as GamePad reports it).
        /// </summary>
        public static void HoldSticks(Vector2 left, Vector2 right)
        {
            heldLeftStick = left;
            heldRightStick = right;
        }

        /// <summary>
        /// Attaches the controller; MonoGame sees it once it reads SDL's events.
        /// </summary>
        internal static void PlugIn()
        {
            held.Clear();
            heldLeftStick = heldRightStick = Vector2.Zero;
            int index = SDL_JoystickAttachVirtual(2, 6, buttons.Length, 0);
            byte[] guid = new byte[33];
            SDL_JoystickGetGUIDString(SDL_JoystickGetDeviceGUID(index), guid, guid.Length);
            SDL_GameControllerAddMapping(System.Text.Encoding.ASCII.GetString(guid).TrimEnd('\0') + ",Virtual Controller," + mapping);
            joystick = SDL_JoystickOpen(index);
        }

        /// <summary>
        /// Sets the controller from the keyboard and what a test holds.
        /// </summary>
        internal static void Update(KeyboardState keyboard)
        {
            HashSet<Buttons> down = new HashSet<Buttons>(held);
            foreach (KeyValuePair<Keys, Buttons> key in keyButtons)
            {
                if (keyboard.IsKeyDown(key.Key))
                    down.Add(key.Value);
            }
            for (int i = 0; i < buttons.Length; i++)
                SDL_JoystickSetVirtualButton(joystick, i, (byte)(down.Contains(buttons[i]) ? 1 : 0));

            Vector2 left = heldLeftStick + Stick(keyboard, Keys.I, Keys.K, Keys.J, Keys.L);
            Vector2 right = heldRightStick + Stick(keyboard, Keys.NumPad8, Keys.NumPad2, Keys.NumPad4, Keys.NumPad6);
            SDL_JoystickSetVirtualAxis(joystick, 0, Axis(left.X));
            SDL_JoystickSetVirtualAxis(joystick, 1, Axis(-left.Y));
            SDL_JoystickSetVirtualAxis(joystick, 2, Axis(right.X));
            SDL_JoystickSetVirtualAxis(joystick, 3, Axis(-right.Y));
        }

        static Vector2 Stick(KeyboardState keyboard, Keys up, Keys down, Keys left, Keys right)
        {
            return new Vector2((keyboard.IsKeyDown(right) ? 1 : 0) - (keyboard.IsKeyDown(left) ? 1 : 0),
                               (keyboard.IsKeyDown(up) ? 1 : 0) - (keyboard.IsKeyDown(down) ? 1 : 0));
        }

        static short Axis(float value)
        {
            return (short)(MathHelper.Clamp(value, -1, 1) * short.MaxValue);
        }

        [StructLayout(LayoutKind.Sequential)]
        struct JoystickGuid
        {
            public long Low, High;
        }

        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport(Sdl)] static extern JoystickGuid SDL_JoystickGetDeviceGUID(int index);
        [DllImport(Sdl)] static extern void SDL_JoystickGetGUIDString(JoystickGuid guid, byte[] text, int size);
        [DllImport(Sdl)] static extern int SDL_GameControllerAddMapping(string mapping);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
    }
}
