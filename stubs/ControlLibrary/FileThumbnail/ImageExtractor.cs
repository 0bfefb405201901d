// Written in place of the missing FileThumbnail library (stubs/ControlLibrary, see README.md).
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FileThumbnail;

public enum ThumbnailType
{
    /// <summary>Only the file's own picture (a music file's art), never its type's icon.</summary>
    Perfect,
}

/// <summary>
/// The shell's thumbnail of a file (IShellItemImageFactory).
/// </summary>
public static class ImageExtractor
{
    [Flags]
    private enum SIIGBF
    {
        BIGGERSIZEOK = 0x1,
        THUMBNAILONLY = 0x8,
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct SIZE
    {
        public int cx;
        public int cy;
    }

    [ComImport, Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IShellItemImageFactory
    {
        [PreserveSig]
        int GetImage(SIZE size, SIIGBF flags, out IntPtr phbm);
    }

    [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
    private static extern void SHCreateItemFromParsingName(string path, IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid riid,
        [MarshalAs(UnmanagedType.Interface)] out IShellItemImageFactory factory);

    [DllImport("gdi32.dll")]
    private static extern bool DeleteObject(IntPtr hObject);

    /// <summary>
    /// The file's thumbnail at most width x height (frozen), or null when it has none.
    /// </summary>
    public static Task<ImageSource?> GetThumbnailAsync(string path, int width, int height, ThumbnailType type)
    {
        ImageSource? image = null;
        try
        {
            SHCreateItemFromParsingName(path, IntPtr.Zero, typeof(IShellItemImageFactory).GUID, out var factory);
            // Perfect: the file's own picture only, so a file without one gives null.
            if (factory.GetImage(new SIZE { cx = width, cy = height }, SIIGBF.THUMBNAILONLY | SIIGBF.BIGGERSIZEOK, out var hbitmap) == 0 && hbitmap != IntPtr.Zero)
            {
                try
                {
                    var bitmap = Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    bitmap.Freeze();
                    image = bitmap;
                }
                finally
                {
                    DeleteObject(hbitmap);
                }
            }
            Marshal.ReleaseComObject(factory);
        }
        catch (Exception)
        {
            image = null;
        }
        return Task.FromResult(image);
    }
}
