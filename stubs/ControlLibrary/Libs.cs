// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Windows.Media;

namespace ControlLibrary;

/// <summary>
/// Helpers shared by the program: setting values, media paths, and the Windows side of the
/// screen, shortcuts and the command line (Libs.Windows.cs).
/// </summary>
public static partial class Libs
{
    /// <summary>
    /// The setting text as a Version, or value when the text is not one.
    /// </summary>
    public static Version CheckValue(string text, Version value)
    {
        return Version.TryParse(text, out var result) ? result : value;
    }

    /// <summary>
    /// The setting text, or value when it is empty.
    /// </summary>
    public static string CheckValue(string text, string value)
    {
        return string.IsNullOrEmpty(text) ? value : text;
    }

    /// <summary>
    /// The setting text as a number, read in the culture it was written in (the current one)
    /// or else the invariant one; value when it is neither.
    /// </summary>
    public static double CheckValue(string text, double value)
    {
        if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var result)) return result;
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : value;
    }

    public static bool CheckValue(string text, bool value)
    {
        return bool.TryParse(text, out var result) ? result : value;
    }

    /// <summary>
    /// The setting text ("#AARRGGBB" or a colour name) as a Color, or value when it is not one.
    /// </summary>
    public static Color CheckValue(string text, Color value)
    {
        try
        {
            return ColorConverter.ConvertFromString(text) is Color color ? color : value;
        }
        catch (FormatException)
        {
            return value;
        }
    }

    /// <summary>
    /// An absolute file URI for a media path, relative paths taken from the current folder.
    /// </summary>
    public static Uri MediaUri(string path)
    {
        return new Uri(Path.GetFullPath(path), UriKind.Absolute);
    }
}

/// <summary>
/// Window messages the program tells apart.
/// </summary>
public enum DpiHelper
{
    /// <summary>WM_DPICHANGED</summary>
    DpiChanged = 0x02E0,
}
