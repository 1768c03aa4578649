using System;

namespace nativewebviewlibrary
{
    /// <summary>
    /// Win32 values for the WinAPI wrappers, with the members this library uses.
    /// </summary>
    public enum ShowWindowCommands : int
    {
        SW_HIDE = 0,
        SW_SHOWNORMAL = 1,
        SW_SHOW = 5
    }

    [Flags]
    public enum WindowPositionFlags : uint
    {
        SWP_NOSIZE = 0x0001,
        SWP_NOMOVE = 0x0002
    }

    [Flags]
    public enum TouchWindowFlags : uint
    {
    }

    [Flags]
    public enum LayeredWindowAttributeFlag : uint
    {
    }

    public enum DeviceCap : int
    {
        VERTRES = 10,
        DESKTOPVERTRES = 117
    }
}
