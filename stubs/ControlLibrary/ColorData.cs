// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System.Windows.Media;

namespace ControlLibrary;

/// <summary>
/// One entry of a colour list: the colour and its name.
/// </summary>
public class ColorData
{
    public ColorData(Color code, string name)
    {
        Code = code;
        Name = name;
    }

    public Color Code { get; }
    public string Name { get; }
}

public static class ColorCheck
{
    /// <summary>
    /// The colour with each of red, green and blue turned over; alpha stays.
    /// </summary>
    public static Color Inverted(Color color)
    {
        return Color.FromArgb(color.A, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
    }

    /// <summary>
    /// Black on a light background, white on a dark one (by perceived brightness).
    /// </summary>
    public static Color chooseTextColor(Color background)
    {
        double brightness = 0.299 * background.R + 0.587 * background.G + 0.114 * background.B;
        return 128.0 <= brightness ? Colors.Black : Colors.White;
    }
}
