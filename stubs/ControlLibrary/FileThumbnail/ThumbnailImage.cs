using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;

namespace FileThumbnail;

/// <summary>One scene of a video: its time and its picture.</summary>
public class THUMB
{
    public TimeSpan time { get; set; }
    public ImageSource? Image { get; set; }
}

public class ThumbnailImage
{
    public delegate void EndThumbnailHandler(object sender, bool ok);
    public event EndThumbnailHandler? EndThumbnail;

    public static event Func<string, IList<TimeSpan>, int, Task<IList<ImageSource?>>>? ToThumbnails;

    public ThumbnailImage(int max) => throw new NotImplementedException();

    public bool isThumb { get; private set; }
    public List<THUMB> vThumb1 { get; } = [];
    public List<THUMB> vThumb2 { get; } = [];

    public Task Thumbnail(string path, List<long> marks, int width, int count) => throw new NotImplementedException();

    public void Favorite(string path, TimeSpan time) => throw new NotImplementedException();

    public void Cancel() => throw new NotImplementedException();

    public static string NameConvert(string path) => throw new NotImplementedException();

    public static Task SceneToFile(string path, string workPath, TimeSpan time) => throw new NotImplementedException();

    public static void SceneToFile(string file, ImageSource? image) => throw new NotImplementedException();
}
