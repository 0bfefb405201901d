using System.IO;
using System.Linq;
using Xunit;

namespace ImageTouch.Tests;

public class MediaExtensionsTests
{
    [Theory]
    [InlineData(@"C:\Movies\Clip.MP4", true, false, false, false)]
    [InlineData(@"C:\Pictures\photo.jpeg", false, true, false, false)]
    [InlineData(@"C:\Pictures\anim.GIF", false, true, false, false)]
    [InlineData(@"C:\Music\song.wma", false, false, true, false)]
    [InlineData(@"C:\Layouts\desk.frame", false, false, false, true)]
    public void OpenedFileFallsIntoItsOneList(string path, bool video, bool image, bool music, bool frame)
    {
        // The program checks Path.GetExtension(path).ToLower(), as OpenMedia and MediaFrame do.
        var ext = Path.GetExtension(path).ToLower();

        Assert.Equal(video, MediaExtensions.isVideo(ext));
        Assert.Equal(image, MediaExtensions.isImage(ext));
        Assert.Equal(music, MediaExtensions.isMusic(ext));
        Assert.Equal(frame, MediaExtensions.isFrame(ext));
        Assert.True(MediaExtensions.isSupport(ext));
    }

    [Theory]
    [InlineData(".MP4")]
    [InlineData("mp4")]
    [InlineData(".txt")]
    [InlineData("")]
    public void CheckWantsLowercaseExtensionWithDot(string ext)
    {
        Assert.False(MediaExtensions.isSupport(ext));
    }

    [Fact]
    public void FilterPairsLabelsWithPatternsCoveringEveryList()
    {
        var parts = MediaExtensions.Filter.Split('|');
        Assert.Equal(0, parts.Length % 2);

        var patterns = Enumerable.Range(0, parts.Length / 2).Select(i => parts[i * 2 + 1].Split(';')).ToList();
        var all = patterns[0];
        foreach (var ext in MediaExtensions.Video.Concat(MediaExtensions.Image).Concat(MediaExtensions.Music).Concat(MediaExtensions.Frame))
        {
            Assert.Contains("*" + ext, all);
            // Each extension also has a filter of its own kind after "All Media Files".
            Assert.Contains(patterns.Skip(1), p => p.Contains("*" + ext));
        }
        Assert.All(patterns.SelectMany(p => p), p => Assert.StartsWith("*.", p));
    }

    [Fact]
    public void FrameFilterOffersOnlyFrameFiles()
    {
        var parts = MediaExtensions.FrameFilter.Split('|');

        Assert.Equal(2, parts.Length);
        Assert.Equal(MediaExtensions.Frame.Select(e => "*" + e), parts[1].Split(';'));
    }
}
