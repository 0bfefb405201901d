// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ControlLibrary;

public static class Win32API
{
    private const int WM_NCRBUTTONUP = 0x00A5;
    private const int WM_SYSCHAR = 0x0106;
    private const int HTCAPTION = 2;
    private const int SW_SHOWNORMAL = 1;
    private const int SW_SHOWMINIMIZED = 2;
    private const int SW_SHOWMAXIMIZED = 3;
    private const int SW_MINIMIZE = 6;
    private const int SW_SHOWMINNOACTIVE = 7;

    /// <summary>SetProcessDpiAwarenessContext: -4 is per-monitor aware (version 2).</summary>
    public static bool SetProcessDpiAwarenessContext(int context)
    {
        return NativeMethods.SetProcessDpiAwarenessContext(new IntPtr(context));
    }

    /// <summary>The window's placement as WINDOWPLACEMENT.ToCsvString gives it.</summary>
    public static string GetWindowPosition(Window window)
    {
        var placement = new WINDOWPLACEMENT { length = Marshal.SizeOf<WINDOWPLACEMENT>() };
        if (!NativeMethods.GetWindowPlacement(new WindowInteropHelper(window).EnsureHandle(), ref placement)) return string.Empty;
        return placement.ToCsvString();
    }

    /// <summary>
    /// Applies a placement that GetWindowPosition gave; empty or bad text changes nothing. A
    /// maximized placement stays maximized only with maximized, a minimized one minimized only
    /// with minimized; otherwise the window shows normally.
    /// </summary>
    public static void SetWindowPosition(string csv, Window window, bool maximized, bool minimized)
    {
        var values = (csv ?? string.Empty).Split(',');
        var numbers = new int[values.Length];
        if (values.Length != 11 || values.Where((v, i) => !int.TryParse(v.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out numbers[i])).Any())
            return;

        var placement = new WINDOWPLACEMENT
        {
            length = Marshal.SizeOf<WINDOWPLACEMENT>(),
            flags = 0,
            showCmd = numbers[2],
            ptMinPosition_x = numbers[3],
            ptMinPosition_y = numbers[4],
            ptMaxPosition_x = numbers[5],
            ptMaxPosition_y = numbers[6],
            rcNormalPosition_left = numbers[7],
            rcNormalPosition_top = numbers[8],
            rcNormalPosition_right = numbers[9],
            rcNormalPosition_bottom = numbers[10],
        };
        if (placement.rcNormalPosition_right <= placement.rcNormalPosition_left || placement.rcNormalPosition_bottom <= placement.rcNormalPosition_top)
            return;
        if ((placement.showCmd == SW_SHOWMAXIMIZED && !maximized) ||
            ((placement.showCmd == SW_SHOWMINIMIZED || placement.showCmd == SW_MINIMIZE || placement.showCmd == SW_SHOWMINNOACTIVE) && !minimized))
            placement.showCmd = SW_SHOWNORMAL;
        NativeMethods.SetWindowPlacement(new WindowInteropHelper(window).EnsureHandle(), ref placement);
    }

    public static nint SendMessage(IntPtr hwnd, uint msg, nint wParam, nint lParam)
    {
        return NativeMethods.SendMessage(hwnd, msg, wParam, lParam);
    }

    /// <summary>
    /// For a window hook: calls show in place of the system menu, on Alt+Space (WM_SYSCHAR
    /// space) and on a right click on the caption, and marks the message handled.
    /// </summary>
    public static void SystemMenu(Action show, int msg, IntPtr wParam, ref bool handled)
    {
        if ((msg == WM_SYSCHAR && wParam.ToInt64() == ' ') || (msg == WM_NCRBUTTONUP && wParam.ToInt64() == HTCAPTION))
        {
            show();
            handled = true;
        }
    }

    /// <summary>The text of a WM_COPYDATA message (UTF-16, as CurrentApp sends it).</summary>
    public static string ReceiveString(IntPtr lParam)
    {
        var data = Marshal.PtrToStructure<NativeMethods.COPYDATASTRUCT>(lParam);
        if (data.lpData == IntPtr.Zero || data.cbData <= 0) return string.Empty;
        return Marshal.PtrToStringUni(data.lpData, data.cbData / 2).TrimEnd('\0');
    }
}

/// <summary>The Win32 WINDOWPLACEMENT, its points and rectangle flattened.</summary>
[StructLayout(LayoutKind.Sequential)]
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

    /// <summary>The eleven values in order, comma-separated.</summary>
    public string ToCsvString()
    {
        return string.Join(",", new[] { length, flags, showCmd, ptMinPosition_x, ptMinPosition_y, ptMaxPosition_x, ptMaxPosition_y,
            rcNormalPosition_left, rcNormalPosition_top, rcNormalPosition_right, rcNormalPosition_bottom }
            .Select(v => v.ToString(CultureInfo.InvariantCulture)));
    }
}

public static class Suppresses
{
    private const uint ES_CONTINUOUS = 0x80000000;
    private const uint ES_SYSTEM_REQUIRED = 0x00000001;
    private const uint ES_DISPLAY_REQUIRED = 0x00000002;

    /// <summary>
    /// on: no sleep (and with display, no screensaver or display off) until called with off.
    /// </summary>
    public static void Saver(bool on, bool display)
    {
        NativeMethods.SetThreadExecutionState(on
            ? ES_CONTINUOUS | ES_SYSTEM_REQUIRED | (display ? ES_DISPLAY_REQUIRED : 0)
            : ES_CONTINUOUS);
    }
}
