using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using FileThumbnail;

namespace ControlLibrary;

public class ScenePopup : Popup
{
    public List<THUMB> ImageList { get; set; } = [];

    public void SetScene(Point pt, double width, double playTime, double dpi) => throw new NotImplementedException();
}
