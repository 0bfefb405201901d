// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using FileThumbnail;

namespace ControlLibrary;

/// <summary>
/// A popup list of the active video's favourite scenes; choosing one raises SceneSelected.
/// </summary>
public class ThumbList : Popup
{
    private ThumbnailImage? _thumb;
    private readonly TextBlock _title = new() { Foreground = Brushes.White, Margin = new Thickness(4, 2, 4, 2) };
    private readonly ListBox _list = new() { MaxHeight = 480, Background = Brushes.Black, BorderThickness = new Thickness(0) };

    /// <summary>The active video's path, for the list's title.</summary>
    public event Func<string?>? GetMediaPath;

    /// <summary>A favourite was chosen: its time.</summary>
    public event EventHandler<TimeSpan>? SceneSelected;

    public ThumbList()
    {
        StaysOpen = false;
        Placement = PlacementMode.Center;
        var panel = new StackPanel();
        panel.Children.Add(_title);
        panel.Children.Add(_list);
        Child = new Border { Background = Brushes.Black, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel };
        _list.SelectionChanged += (s, e) =>
        {
            if (_list.SelectedItem is not ListBoxItem { Tag: TimeSpan time }) return;
            IsOpen = false;
            SceneSelected?.Invoke(this, time);
        };
    }

    /// <summary>The scenes of the active video; null when none is active.</summary>
    public void Active(ThumbnailImage? thumb)
    {
        _thumb = thumb;
        if (thumb == null) IsOpen = false;
    }

    /// <summary>Opens the list over owner; a tip when there is no favourite yet.</summary>
    public void PopupMenu(Window owner)
    {
        if (_thumb == null || _thumb.vThumb1.Count == 0)
        {
            MsgBox.PopupTip(owner, Properties.Resources.M_NoFavorite, PlacementMode.Center, 2000, 12);
            return;
        }
        _title.Text = Path.GetFileName(GetMediaPath?.Invoke() ?? string.Empty);
        _list.Items.Clear();
        foreach (var thumb in _thumb.vThumb1)
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new Image { Source = thumb.Image, Width = 120, Stretch = Stretch.Uniform });
            panel.Children.Add(new TextBlock { Text = $"{thumb.time:hh\\:mm\\:ss}", Foreground = Brushes.White, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 0, 6, 0) });
            _list.Items.Add(new ListBoxItem { Content = panel, Tag = thumb.time });
        }
        PlacementTarget = owner;
        IsOpen = true;
    }

    /// <summary>
    /// Whether a favourite can be taken now: the scenes are made and there is room; else a tip
    /// says why.
    /// </summary>
    public bool isReady(Window owner)
    {
        string? why = null;
        if (_thumb == null || !_thumb.isThumb) why = Properties.Resources.M_NotReady;
        else if (_thumb.vThumb1.Count >= _thumb.Max) why = string.Format(Properties.Resources.M_FavoriteFull, _thumb.Max);
        if (why == null) return true;
        MsgBox.PopupTip(owner, why, PlacementMode.Center, 2000, 12);
        return false;
    }
}
