// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;

namespace ControlLibrary;

/// <summary>
/// The system's light or dark app mode on a window's title bar, the menus and the combo boxes.
/// </summary>
public class ColorTheme
{
    private const int WM_SETTINGCHANGE = 0x001A;
    private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

    private delegate int SetPreferredAppModeProc(int mode);
    private delegate void FlushMenuThemesProc();
    private static IntPtr _uxtheme;

    /// <summary>
    /// Lets the process's menus follow the app mode (uxtheme's unnamed exports 135 and 136):
    /// dark forces dark menus, follow follows the system.
    /// </summary>
    public static void DllHook(bool dark, bool follow)
    {
        _uxtheme = NativeMethods.LoadLibrary("uxtheme.dll");
        if (_uxtheme == IntPtr.Zero) return;
        var setMode = NativeMethods.GetProcAddress(_uxtheme, new IntPtr(135));
        var flush = NativeMethods.GetProcAddress(_uxtheme, new IntPtr(136));
        if (setMode == IntPtr.Zero || flush == IntPtr.Zero) return;
        // 0 default, 1 allow dark (follow the system), 2 force dark.
        Marshal.GetDelegateForFunctionPointer<SetPreferredAppModeProc>(setMode)(dark ? 2 : follow ? 1 : 0);
        Marshal.GetDelegateForFunctionPointer<FlushMenuThemesProc>(flush)();
    }

    public static void DllFree()
    {
        if (_uxtheme != IntPtr.Zero) NativeMethods.FreeLibrary(_uxtheme);
        _uxtheme = IntPtr.Zero;
    }

    /// <summary>The system's app mode is dark (as last read).</summary>
    public bool DarkMode { get; private set; }

    /// <summary>Reads the app mode and gives the window's title bar its colours.</summary>
    public void Setup(Window window)
    {
        using var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize");
        DarkMode = key?.GetValue("AppsUseLightTheme") is int light && light == 0;
        int value = DarkMode ? 1 : 0;
        NativeMethods.DwmSetWindowAttribute(new WindowInteropHelper(window).EnsureHandle(), DWMWA_USE_IMMERSIVE_DARK_MODE, ref value, sizeof(int));
    }

    /// <summary>
    /// For a window hook: on the theme change notice (WM_SETTINGCHANGE "ImmersiveColorSet")
    /// applies the mode again and returns true; with onlyChanged only when the mode changed.
    /// </summary>
    public bool CheckTheme(Window window, int msg, IntPtr lParam, bool onlyChanged)
    {
        if (msg != WM_SETTINGCHANGE || lParam == IntPtr.Zero || Marshal.PtrToStringUni(lParam) != "ImmersiveColorSet") return false;
        var old = DarkMode;
        Setup(window);
        return !onlyChanged || old != DarkMode;
    }

    /// <summary>
    /// Dark combo boxes (on background) for the whole application, or the default look again.
    /// </summary>
    public static void ComboBoxTheme(bool dark, Color background)
    {
        if (Application.Current == null) return;
        var resources = Application.Current.Resources;
        resources.Remove(typeof(ComboBox));
        resources.Remove(typeof(ComboBoxItem));
        if (!dark) return;
        var back = new SolidColorBrush(background.A == 0 ? Color.FromRgb(0x2B, 0x2B, 0x2B) : background);
        foreach (var type in new[] { typeof(ComboBox), typeof(ComboBoxItem) })
        {
            var style = new Style(type);
            style.Setters.Add(new Setter(Control.BackgroundProperty, back));
            style.Setters.Add(new Setter(Control.ForegroundProperty, Brushes.White));
            resources[type] = style;
        }
    }
}
