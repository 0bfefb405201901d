using System;
using System.Windows;

namespace ControlLibrary;

public static class Win32API
{
    public static bool SetProcessDpiAwarenessContext(int context) => throw new NotImplementedException();

    public static string GetWindowPosition(Window window) => throw new NotImplementedException();

    public static void SetWindowPosition(string csv, Window window, bool maximized, bool minimized) => throw new NotImplementedException();

    public static nint SendMessage(IntPtr hwnd, uint msg, nint wParam, nint lParam) => throw new NotImplementedException();

    public static void SystemMenu(Action show, int msg, IntPtr wParam, ref bool handled) => throw new NotImplementedException();

    public static string ReceiveString(IntPtr lParam) => throw new NotImplementedException();
}

/// <summary>The Win32 WINDOWPLACEMENT, its points and rectangle flattened.</summary>
public struct WINDOWPLACEMENT
{
    public int length;
    public int flags;
    public int showCmd;
    public int ptMinPosition_x;
    public int ptMinPosition_y;
    public int ptMaxPosition_x;
    public int ptMaxPosition_y;
    public int rcNormalPosition_left;
    public int rcNormalPosition_top;
    public int rcNormalPosition_right;
    public int rcNormalPosition_bottom;

    public string ToCsvString() => throw new NotImplementedException();
}

public static class Suppresses
{
    public static void Saver(bool on, bool display) => throw new NotImplementedException();
}
