using System;
using System.Windows;
using System.Windows.Media;

namespace ControlLibrary;

public class ColorTheme
{
    public static void DllHook(bool dark, bool menu) => throw new NotImplementedException();

    public static void DllFree() => throw new NotImplementedException();

    public bool DarkMode { get; private set; }

    public void Setup(Window window) => throw new NotImplementedException();

    public bool CheckTheme(Window window, int msg, IntPtr lParam, bool always) => throw new NotImplementedException();

    public static void ComboBoxTheme(bool dark, Color background) => throw new NotImplementedException();
}
