// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace ControlLibrary;

/// <summary>
/// Pictures of the monitors (one PNG file each in the work folder), for a see-through
/// background.
/// </summary>
public class ScreenCapture
{
    private const int SRCCOPY = 0x00CC0020;
    private readonly string _workPath;
    private readonly Dictionary<string, (NativeMethods.RECT Rect, string File)> _screens = [];

    public ScreenCapture(string workPath)
    {
        _workPath = workPath;
    }

    /// <summary>
    /// Captures every monitor; with keep, only those that have no picture yet.
    /// </summary>
    public void CaptureAll(bool keep)
    {
        var monitors = new List<NativeMethods.MONITORINFOEX>();
        NativeMethods.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (IntPtr hMonitor, IntPtr hdc, ref NativeMethods.RECT rect, IntPtr data) =>
        {
            var info = NativeMethods.MonitorInfo(hMonitor);
            if (!string.IsNullOrEmpty(info.szDevice)) monitors.Add(info);
            return true;
        }, IntPtr.Zero);

        if (!keep) _screens.Clear();
        foreach (var monitor in monitors)
        {
            if (keep && _screens.ContainsKey(monitor.szDevice)) continue;
            var file = Path.Combine(_workPath, $"Screen{monitors.IndexOf(monitor)}.png");
            if (Capture(monitor.rcMonitor, file)) _screens[monitor.szDevice] = (monitor.rcMonitor, file);
        }
    }

    /// <summary>
    /// The picture of the monitor that hwnd is on (captured anew with capture); false if none.
    /// </summary>
    public bool Search(nint hwnd, out string file, bool capture)
    {
        file = string.Empty;
        var info = NativeMethods.MonitorInfo(NativeMethods.MonitorOf(hwnd));
        if (string.IsNullOrEmpty(info.szDevice)) return false;
        if (capture)
        {
            var path = Path.Combine(_workPath, $"Screen{_screens.Count}.png");
            if (_screens.TryGetValue(info.szDevice, out var known)) path = known.File;
            if (Capture(info.rcMonitor, path)) _screens[info.szDevice] = (info.rcMonitor, path);
        }
        if (!_screens.TryGetValue(info.szDevice, out var screen) || !File.Exists(screen.File)) return false;
        file = screen.File;
        return true;
    }

    private static bool Capture(NativeMethods.RECT rect, string file)
    {
        int width = rect.right - rect.left, height = rect.bottom - rect.top;
        if (width <= 0 || height <= 0) return false;
        var screen = NativeMethods.GetDC(IntPtr.Zero);
        var memory = NativeMethods.CreateCompatibleDC(screen);
        var bitmap = NativeMethods.CreateCompatibleBitmap(screen, width, height);
        var old = NativeMethods.SelectObject(memory, bitmap);
        try
        {
            if (!NativeMethods.BitBlt(memory, 0, 0, width, height, screen, rect.left, rect.top, SRCCOPY)) return false;
            NativeMethods.SelectObject(memory, old);
            var source = Imaging.CreateBitmapSourceFromHBitmap(bitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using var stream = new FileStream(file, FileMode.Create);
            encoder.Save(stream);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
        finally
        {
            NativeMethods.SelectObject(memory, old);
            NativeMethods.DeleteObject(bitmap);
            NativeMethods.DeleteDC(memory);
            NativeMethods.ReleaseDC(IntPtr.Zero, screen);
        }
    }
}
