using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Galapagos.Tests
{
    /// <summary>
    /// Sends real key presses and mouse clicks to the X server under test, the way a person would.
    /// </summary>
    static class XInput
    {
        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern int XFlush(IntPtr display);
        [DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
        [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool press, ulong delay);
        [DllImport("libXtst.so.6")] static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, ulong delay);
        [DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);

        static readonly IntPtr display = XOpenDisplay(IntPtr.Zero);

        public const int Control = 0xffe3, Shift = 0xffe1, Escape = 0xff1b, Left = 0xff51, Up = 0xff52, Right = 0xff53, Down = 0xff54;

        /// <summary>Presses and releases one key, leaving its delivery to the running message loop.</summary>
        public static void Type(int keysym)
        {
            XTestFakeKeyEvent(display, XKeysymToKeycode(display, (IntPtr)keysym), true, 0);
            XTestFakeKeyEvent(display, XKeysymToKeycode(display, (IntPtr)keysym), false, 0);
            XFlush(display);
        }

        /// <summary>Presses the keys in order, then releases them in reverse.</summary>
        public static void Keys(params int[] keysyms)
        {
            foreach (int k in keysyms) XTestFakeKeyEvent(display, XKeysymToKeycode(display, (IntPtr)k), true, 0);
            Pump();
            for (int i = keysyms.Length - 1; i >= 0; i--) XTestFakeKeyEvent(display, XKeysymToKeycode(display, (IntPtr)keysyms[i]), false, 0);
            Pump();
        }

        /// <summary>Moves the pointer to a screen point; keys go to the window under it.</summary>
        public static void Move(System.Drawing.Point screen)
        {
            XTestFakeMotionEvent(display, -1, screen.X, screen.Y, 0);
            Pump();
        }

        /// <summary>Clicks a mouse button (1 left, 3 right) at a screen point, holding the given keys.</summary>
        public static void Click(System.Drawing.Point screen, uint button = 1, params int[] held)
        {
            Move(screen);
            foreach (int k in held) XTestFakeKeyEvent(display, XKeysymToKeycode(display, (IntPtr)k), true, 0);
            XTestFakeButtonEvent(display, button, true, 0);
            XTestFakeButtonEvent(display, button, false, 0);
            Pump();
            foreach (int k in held) XTestFakeKeyEvent(display, XKeysymToKeycode(display, (IntPtr)k), false, 0);
            Pump();
        }

        /// <summary>Drags with a mouse button held from one screen point to another.</summary>
        public static void Drag(System.Drawing.Point from, System.Drawing.Point to, uint button)
        {
            XTestFakeMotionEvent(display, -1, from.X, from.Y, 0);
            XTestFakeButtonEvent(display, button, true, 0);
            Pump();
            XTestFakeMotionEvent(display, -1, to.X, to.Y, 0);
            Pump();
            XTestFakeButtonEvent(display, button, false, 0);
            Pump();
        }

        /// <summary>Lets the X server and the form's message loop deliver what was sent.</summary>
        public static void Pump(int milliseconds = 200)
        {
            XFlush(display);
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(5); }
        }
    }
}
