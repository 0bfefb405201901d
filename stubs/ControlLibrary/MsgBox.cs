using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ControlLibrary;

public static class MsgBox
{
    public static MessageBoxResult Show(Window? owner, string text, string caption, MessageBoxButton button, MessageBoxImage image) => throw new NotImplementedException();

    public static void PopupTip(Window owner, string text, PlacementMode placement, int msec, int size) => throw new NotImplementedException();
}
