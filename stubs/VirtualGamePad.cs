// Stand-in for an Xbox 360 controller (a device): a virtual game controller plugged into SDL, so
// that MonoGame's own GamePad.GetState reads it. Keys in the game window and calls from tests
// press its buttons; a real pad still works beside it.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class VirtualGamePad
    {
        const string Sdl = "libSDL2-2.0.so.0";
        const int GameControllerType = 1, AxisCount = 6, ButtonCount = 15;

        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern void SDL_JoystickUpdate();

        // SDL's button index of each button that has a key: A 0, B 1, X 2, Y 3, Back 4, Start 6,
        // D-pad Left 13 and Right 14.
        static readonly (int index, Buttons button, Keys key)[] buttons =
        {
            (0, Buttons.A, Keys.A), (1, Buttons.B, Keys.B), (2, Buttons.X, Keys.X), (3, Buttons.Y, Keys.Y),
            (4, Buttons.Back, Keys.Escape), (6, Buttons.Start, Keys.Enter),
            (13, Buttons.DPadLeft, Keys.Left), (14, Buttons.DPadRight, Keys.Right),
        };

        static IntPtr joystick;
        static Buttons held;

        /// <summary>Attaches the pad to the SDL that the game started; SDL drops it when the game ends.</summary>
        internal static void PlugIn()
        {
            held = 0;
            joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(GameControllerType, AxisCount, ButtonCount, 0));
        }

        /// <summary>Holds the buttons down until Release; GamePad.GetState shows them at once.</summary>
        public static void Press(Buttons pressed)
        {
            held |= pressed;
            Apply(Keyboard.GetState());
        }

        public static void Release(Buttons released)
        {
            held &= ~released;
            Apply(Keyboard.GetState());
        }

        internal static void Apply(KeyboardState keys)
        {
            foreach (var b in buttons)
                SDL_JoystickSetVirtualButton(joystick, b.index, (byte)((held & b.button) != 0 || keys.IsKeyDown(b.key) ? 1 : 0));
            SDL_JoystickUpdate();
        }
    }
}
