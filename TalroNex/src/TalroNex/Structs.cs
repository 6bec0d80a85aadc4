/*
 * Declares plain structs with sequential layout, so each one's fields sit in memory in declared
 * order and can be passed to native code unchanged.
 */
using System.Runtime.InteropServices;

namespace TalroNex
{
    /// <summary>
    /// The Desktop Window Manager's interop structs that the application viewer hands to dwmapi.dll.
    /// </summary>
    internal class Structs
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct PSIZE
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public Rect(int left, int top, int right, int bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
            }
        }

        /// <summary>
        /// With sequential layout the two Rect values are embedded whole, each as four consecutive
        /// ints, and the bool fields marshal by default as four-byte values rather than single
        /// bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct DWM_THUMBNAIL_PROPERTIES
        {
            public int dwFlags;
            public Rect rcDestination;
            public Rect rcSource;
            public byte opacity;
            public bool fVisible;
            public bool fSourceClientAreaOnly;
        }
    }
}
