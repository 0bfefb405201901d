using System;
using System.Threading.Tasks;
using System.Windows.Media;

namespace FileThumbnail;

public static class ImageGenerator
{
    public static event Func<string, TimeSpan, int, Task<ImageSource?>>? SceneToImage;
}
