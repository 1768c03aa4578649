/*
 * Turns a status event's code and level into UTF-8 byte arrays and passes them, with the context
 * pointer, to AIR's FREDispatchStatusEventAsync.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FREInterface
{
    /// <summary>
    /// Sends status events to the AIR host through its C API.
    /// </summary>
    public class FREContextWrapper
    {
        [DllImport("FlashRuntimeExtensions", CallingConvention = CallingConvention.Cdecl)]
        static extern int FREDispatchStatusEventAsync(IntPtr ctx, byte[] code, byte[] level);

        public void dispatchEvent(IntPtr context, string code, string level)
        {
            FREDispatchStatusEventAsync(context, toUTF8(code), toUTF8(level));
        }

        private static byte[] toUTF8(string value)
        {
            // The appended "\0" ends the string, because the C API reads code and level as
            // null-terminated UTF-8 and takes no length.
            return Encoding.UTF8.GetBytes(value + "\0");
        }
    }
}
