// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ControlLibrary;

/// <summary>
/// A slider whose tooltip text comes from a method of its window, named by TipValue; while
/// the thumb is dragged the tip stays open above it and follows the value.
/// </summary>
public class UserSlider : Slider
{
    private readonly ToolTip _tip = new() { Placement = PlacementMode.Top };

    /// <summary>The name of the window's method (no parameters, returns string) that gives the tip.</summary>
    public string TipValue { get; set; } = string.Empty;

    private string? TipText()
    {
        if (string.IsNullOrEmpty(TipValue) || Window.GetWindow(this) is not Window window) return null;
        var method = window.GetType().GetMethod(TipValue, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, [], null);
        return method?.Invoke(window, null) as string;
    }

    protected override void OnValueChanged(double oldValue, double newValue)
    {
        base.OnValueChanged(oldValue, newValue);
        if (TipText() is not string text) return;
        ToolTip = text;
        _tip.Content = text;
    }

    protected override void OnThumbDragStarted(DragStartedEventArgs e)
    {
        base.OnThumbDragStarted(e);
        if (TipText() is not string text) return;
        _tip.Content = text;
        _tip.PlacementTarget = this;
        _tip.IsOpen = true;
    }

    protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
    {
        base.OnThumbDragCompleted(e);
        _tip.IsOpen = false;
    }
}
