// Written in place of the missing FileThumbnail library (stubs/ControlLibrary, see README.md).
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FileThumbnail;

/// <summary>
/// Takes scenes out of one video with WPF's MediaPlayer (muted, paused, scrubbing), or with
/// whatever SceneToImage was handed (VideoLibrary runs ffmpeg there).
/// </summary>
public sealed class ImageGenerator : IDisposable
{
    /// <summary>When set, scenes come from here: (path, time, width) to a picture or null.</summary>
    public static event Func<string, TimeSpan, int, Task<ImageSource?>>? SceneToImage;

    private readonly string _path;
    private MediaPlayer? _player;

    public ImageGenerator(string path)
    {
        _path = path;
    }

    /// <summary>
    /// Opens the video; its length, or zero when it does not open within ten seconds.
    /// </summary>
    public async Task<TimeSpan> Open()
    {
        var player = new MediaPlayer { IsMuted = true, ScrubbingEnabled = true };
        var opened = new TaskCompletionSource<bool>();
        player.MediaOpened += (s, e) => opened.TrySetResult(true);
        player.MediaFailed += (s, e) => opened.TrySetResult(false);
        player.Open(ControlLibrary.Libs.MediaUri(_path));
        _player = player;
        if (await Task.WhenAny(opened.Task, Task.Delay(10000)) != opened.Task || !opened.Task.Result)
            return TimeSpan.Zero;
        player.Pause();
        return player.NaturalDuration.HasTimeSpan ? player.NaturalDuration.TimeSpan : TimeSpan.Zero;
    }

    /// <summary>
    /// The scene at time, width pixels wide (frozen), or null.
    /// </summary>
    public async Task<ImageSource?> Scene(TimeSpan time, int width)
    {
        if (SceneToImage != null) return await SceneToImage(_path, time, width);
        if (_player == null || _player.NaturalVideoWidth == 0 || _player.NaturalVideoHeight == 0) return null;

        _player.Position = time;
        // MediaPlayer tells nobody when a seek has shown its frame: give it time.
        await Task.Delay(300);

        int height = Math.Max(1, width * _player.NaturalVideoHeight / _player.NaturalVideoWidth);
        var visual = new DrawingVisual();
        using (var dc = visual.RenderOpen())
            dc.DrawVideo(_player, new Rect(0, 0, width, height));
        var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        bitmap.Freeze();
        return bitmap;
    }

    public void Dispose()
    {
        _player?.Close();
        _player = null;
    }

    /// <summary>One scene of a video, or null.</summary>
    public static async Task<ImageSource?> SceneOf(string path, TimeSpan time, int width)
    {
        using var generator = new ImageGenerator(path);
        if (SceneToImage == null && await generator.Open() == TimeSpan.Zero) return null;
        return await generator.Scene(time, width);
    }
}
