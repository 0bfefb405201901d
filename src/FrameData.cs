/*
 * Mutable per-frame record of media path, pause flag, playback position, transform values and long
 * marks.
 */
using System;
using System.Collections.Generic;

namespace ImageTouch;

public class FrameData
{
    public string path;
    public bool pause;
    public TimeSpan position;
    public double offsetX, offsetY, angle, scaleX, scaleY;
    public List<long> vMark = [];
}
