/*
 * Holds the start and end values of an animation's offset, rotation and scale, along with its
 * length, start delay and a cubic easing curve. Values change only through the constructor and the
 * three pair setters, and any pair left unset keeps its default of zero.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace ImageTouch;

public class FrameAnimate
{
    public Point offset_from { get; private set; }
    public Point offset_to { get; private set; }
    public double angle_from { get; private set; }
    public double angle_to { get; private set; }
    public Size scale_from { get; private set; }
    public Size scale_to { get; private set; }
    public Duration duration { get; private set; }
    public TimeSpan beginTime { get; private set; }
    public CubicEase ease { get; private set; } = new CubicEase();

    /// <summary>
    /// Both arguments are milliseconds. For example, (500, 200) gives a half-second animation that
    /// begins 0.2 s after it is started. Switching from CubicEase's default EaseOut to EaseIn makes
    /// motion start slowly and then accelerate.
    /// </summary>
    public FrameAnimate(int animationDuration, int delay)
    {
        this.duration = new Duration(TimeSpan.FromMilliseconds(animationDuration));
        this.beginTime = TimeSpan.FromMilliseconds(delay);
        this.ease.EasingMode = EasingMode.EaseIn;
    }

    public void Position(Point from, Point to)
    {
        offset_from = from;
        offset_to = to;
    }
    public void Angle(double from, double to)
    {
        angle_from = from;
        angle_to = to;
    }
    public void Scale(Size from, Size to)
    {
        scale_from = from;
        scale_to = to;
    }
}
