/*
 * Classifies file extensions against fixed lists of video, image, music and frame types, and
 * builds file-dialog filter strings from those lists. The filters are rebuilt on every property
 * read, so they always reflect the current array contents.
 */
using System;

namespace ImageTouch;

/// <summary>
/// 지원되는 미디어 포맷
/// </summary>
class MediaExtensions
{
    /// <summary>
    /// 지원되는 동영상 포맷
    /// </summary>
    public static readonly string[] Video = [".mp4", ".wmv", ".avi", ".flv"];

    /// <summary>
    /// 지원되는 사진 포맷
    /// </summary>
    public static readonly string[] Image = [".jpg", ".jpeg", ".bmp", ".png", ".gif"];

    /// <summary>
    /// 지원되는 음악 포맷
    /// </summary>
    public static readonly string[] Music = [".mp3", ".wma", ".wav"];

    /// <summary>
    /// 지원되는 프레임 포맷
    /// </summary>
    public static readonly string[] Frame = [".frame"];

    /// <summary>
    /// Matching is exact and case-sensitive, so callers must pass a dot-prefixed lowercase
    /// extension. ".JPG" or "jpg" returns false.
    /// </summary>
    public static bool isVideo(string ext) => 0 <= Array.IndexOf(Video, ext);
    public static bool isImage(string ext) => 0 <= Array.IndexOf(Image, ext);
    public static bool isMusic(string ext) => 0 <= Array.IndexOf(Music, ext);
    public static bool isFrame(string ext) => 0 <= Array.IndexOf(Frame, ext);
    public static bool isSupport(string ext) => isVideo(ext) || isImage(ext) || isMusic(ext) || isFrame(ext);

    /// <summary>
    /// Media 필터 
    /// </summary>
    public static string Filter
    {
        // Each list becomes "*ext;" pieces with the last semicolon trimmed. For example, Video
        // yields "*.mp4;*.wmv;*.avi;*.flv".
        get
        {
            string VideoExts = string.Empty;
            foreach (var ext in Video) VideoExts += $"*{ext};";
            VideoExts = VideoExts.TrimEnd(';');

            string ImageExts = string.Empty;
            foreach (var ext in Image) ImageExts += $"*{ext};";
            ImageExts = ImageExts.TrimEnd(';');


            string MusicExts = string.Empty;
            foreach (var ext in Music) MusicExts += $"*{ext};";
            MusicExts = MusicExts.TrimEnd(';');

            string FrameExts = string.Empty;
            foreach (var ext in Frame) FrameExts += $"*{ext};";
            FrameExts = FrameExts.TrimEnd(';');

            // Alternates display text and pattern separated by '|'. The image entries are
            // hard-coded, so a new extension added to Image reaches only the All Media entry.
            return $"All Media Files|{VideoExts};{MusicExts};{ImageExts};{FrameExts}|" +
                   $"Video Files({VideoExts})|{VideoExts}|" +
                   $"Music Files({MusicExts})|{MusicExts}|" +
                   "JPEG Files(*.jpg;*.jpeg)|*.jpg;*.jpeg|GIF Files(*.gif)|*.gif|BMP Files(*.bmp)|*.bmp|PNG Files(*.png)|*.png|" +
                   $"Frame Files({FrameExts})|{FrameExts}";
        }
    }

    /// <summary>
    /// 프레임 파일 필터
    /// </summary>
    public static string FrameFilter
    {
        // Uses the same pattern-building step as Filter, but offers only the frame entry, which
        // gives a filter limited to ".frame" files.
        get
        {
            string FrameExts = string.Empty;
            foreach (var ext in Frame) FrameExts += $"*{ext};";
            FrameExts = FrameExts.TrimEnd(';');

            return $"Frame Files({FrameExts})|{FrameExts}";
        }
    }
}
