// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using FileThumbnail;

namespace ControlLibrary;

/// <summary>
/// The scene under the pointer, shown above the position slider.
/// </summary>
public class ScenePopup : Popup
{
    private readonly Image _image = new() { Stretch = Stretch.Uniform };
    private readonly TextBlock _time = new() { HorizontalAlignment = HorizontalAlignment.Center, Foreground = Brushes.White };

    /// <summary>The strip of scenes of the active video.</summary>
    public List<THUMB> ImageList { get; set; } = [];

    public ScenePopup()
    {
        var panel = new StackPanel();
        panel.Children.Add(_image);
        panel.Children.Add(_time);
        Child = new Border { Background = Brushes.Black, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Padding = new Thickness(2), Child = panel };
        IsHitTestVisible = false;
    }

    /// <summary>
    /// Shows the scene nearest pt.X / width of playTime (ms), centred over pt.X; a scene is drawn
    /// one image pixel a screen pixel (dpi is the screen's scale).
    /// </summary>
    public void SetScene(Point pt, double width, double playTime, double dpi)
    {
        if (ImageList.Count == 0 || width <= 0 || playTime <= 0)
        {
            Child.Visibility = Visibility.Collapsed;
            return;
        }
        var time = TimeSpan.FromMilliseconds(Math.Clamp(pt.X / width, 0.0, 1.0) * playTime);
        var scene = ImageList.MinBy(t => Math.Abs((t.time - time).Ticks))!;

        Child.Visibility = Visibility.Visible;
        _image.Source = scene.Image;
        if (scene.Image is ImageSource source && dpi > 0) _image.Width = source.Width / dpi;
        _time.Text = $"{time:hh\\:mm\\:ss}";
        HorizontalOffset = pt.X - (_image.Width > 0 ? _image.Width : 0) / 2;
    }
}
