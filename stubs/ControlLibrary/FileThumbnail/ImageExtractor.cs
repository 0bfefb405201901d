using System;
using System.Threading.Tasks;
using System.Windows.Media;

namespace FileThumbnail;

public enum ThumbnailType
{
    Perfect,
}

public static class ImageExtractor
{
    public static Task<ImageSource?> GetThumbnailAsync(string path, int width, int height, ThumbnailType type) => throw new NotImplementedException();
}
