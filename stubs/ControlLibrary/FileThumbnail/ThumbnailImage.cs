// Written in place of the missing FileThumbnail library (stubs/ControlLibrary, see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FileThumbnail;

/// <summary>One scene of a video: its time and its picture.</summary>
public class THUMB
{
    public TimeSpan time { get; set; }
    public ImageSource? Image { get; set; }
}

/// <summary>
/// The scenes of one video: vThumb2 the strip of evenly spaced scenes, vThumb1 the favourites
/// (at most max, in time order).
/// </summary>
public class ThumbnailImage
{
    public delegate void EndThumbnailHandler(object sender, bool ok);

    /// <summary>Thumbnail has ended: ok when the scenes were made.</summary>
    public event EndThumbnailHandler? EndThumbnail;

    /// <summary>
    /// When set, the strip and favourites come from here in one call: (path, times, width) to
    /// one picture or null a time (VideoLibrary runs ffmpeg there).
    /// </summary>
    public static event Func<string, IList<TimeSpan>, int, Task<IList<ImageSource?>>>? ToThumbnails;

    private const int SceneWidth = 200;
    private readonly int _max;
    private CancellationTokenSource _cancel = new();

    public ThumbnailImage(int max)
    {
        _max = max;
    }

    internal int Max => _max;
    public bool isThumb { get; private set; }
    public List<THUMB> vThumb1 { get; } = [];
    public List<THUMB> vThumb2 { get; } = [];

    /// <summary>
    /// Makes the strip of count scenes and the favourites at marks (ticks), each width pixels
    /// wide, then raises EndThumbnail.
    /// </summary>
    public async Task Thumbnail(string path, List<long> marks, int width, int count)
    {
        _cancel = new CancellationTokenSource();
        var token = _cancel.Token;
        isThumb = false;
        var ok = false;
        try
        {
            using var generator = new ImageGenerator(path);
            var length = await generator.Open();
            if (length > TimeSpan.Zero && !token.IsCancellationRequested)
            {
                var strip = Enumerable.Range(0, count).Select(i => TimeSpan.FromTicks(length.Ticks * (2 * i + 1) / (2 * count))).ToList();
                var favorites = marks.Take(_max).Select(TimeSpan.FromTicks).ToList();
                var times = strip.Concat(favorites).ToList();

                IList<ImageSource?> images;
                if (ToThumbnails != null)
                    images = await ToThumbnails(path, times, width);
                else
                {
                    images = [];
                    foreach (var time in times)
                    {
                        if (token.IsCancellationRequested) break;
                        images.Add(await generator.Scene(time, width));
                    }
                }

                if (!token.IsCancellationRequested && images.Count == times.Count)
                {
                    vThumb2.Clear();
                    vThumb2.AddRange(strip.Select((t, i) => new THUMB { time = t, Image = images[i] }));
                    vThumb1.Clear();
                    vThumb1.AddRange(favorites.Select((t, i) => new THUMB { time = t, Image = images[strip.Count + i] }).OrderBy(t => t.time));
                    isThumb = ok = true;
                }
            }
        }
        catch (Exception)
        {
            ok = false;
        }
        EndThumbnail?.Invoke(this, ok);
    }

    /// <summary>
    /// Adds the scene at time to the favourites, while there is room and it is not one already.
    /// </summary>
    public async void Favorite(string path, TimeSpan time)
    {
        if (vThumb1.Count >= _max || vThumb1.Any(t => t.time == time)) return;
        var thumb = new THUMB { time = time };
        vThumb1.Add(thumb);
        vThumb1.Sort((a, b) => a.time.CompareTo(b.time));
        try
        {
            thumb.Image = await ImageGenerator.SceneOf(path, time, SceneWidth);
        }
        catch (Exception)
        {
            // The favourite stays without its picture.
        }
    }

    /// <summary>Stops a Thumbnail that is running.</summary>
    public void Cancel()
    {
        _cancel.Cancel();
    }

    /// <summary>A file name (no extension) that stands for the path alone.</summary>
    public static string NameConvert(string path)
    {
        var full = Path.GetFullPath(path).ToLowerInvariant();
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(full)));
    }

    /// <summary>Writes the scene at time as workPath\NameConvert(path).png.</summary>
    public static async Task SceneToFile(string path, string workPath, TimeSpan time)
    {
        try
        {
            var image = await ImageGenerator.SceneOf(path, time, SceneWidth);
            SceneToFile(Path.Combine(workPath, NameConvert(path) + ".png"), image);
        }
        catch (Exception)
        {
            // No scene image: the menus show the extension's icon.
        }
    }

    /// <summary>Writes the picture as a PNG file; nothing without one.</summary>
    public static void SceneToFile(string file, ImageSource? image)
    {
        if (image is not BitmapSource bitmap) return;
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        using var stream = new FileStream(file, FileMode.Create);
        encoder.Save(stream);
    }
}
