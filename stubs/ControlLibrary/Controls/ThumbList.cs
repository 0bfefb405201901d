using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using FileThumbnail;

namespace ControlLibrary;

public class ThumbList : Popup
{
    public event Func<string?>? GetMediaPath;
    public event EventHandler<TimeSpan>? SceneSelected;

    public void Active(ThumbnailImage? thumb) => throw new NotImplementedException();

    public void PopupMenu(Window owner) => throw new NotImplementedException();

    public bool isReady(Window owner) => throw new NotImplementedException();
}
