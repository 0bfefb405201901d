// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace ControlLibrary;

public static class MsgBox
{
    /// <summary>A message box over owner (over nothing when owner is null or not shown).</summary>
    public static MessageBoxResult Show(Window? owner, string text, string caption, MessageBoxButton button, MessageBoxImage image)
    {
        return owner != null && owner.IsVisible
            ? MessageBox.Show(owner, text, caption, button, image)
            : MessageBox.Show(text, caption, button, image);
    }

    /// <summary>A short tip over owner in size-point text that closes itself after msec.</summary>
    public static void PopupTip(Window owner, string text, PlacementMode placement, int msec, int size)
    {
        var popup = new Popup
        {
            PlacementTarget = owner,
            Placement = placement,
            AllowsTransparency = true,
            StaysOpen = true,
            Child = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0xE0, 0x20, 0x20, 0x20)),
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(12, 6, 12, 6),
                Child = new TextBlock { Text = text, FontSize = size * 96.0 / 72.0, Foreground = Brushes.White },
            },
        };
        popup.IsOpen = true;
        var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(msec) };
        timer.Tick += (s, e) =>
        {
            timer.Stop();
            popup.IsOpen = false;
        };
        timer.Start();
    }
}
