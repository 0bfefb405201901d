// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System.Resources;

namespace ControlLibrary.Properties;

/// <summary>
/// The library's own texts (Resources.resx, Resources.ja.resx), in the thread's UI culture.
/// </summary>
public static class Resources
{
    private static ResourceManager? resourceMan;

    public static ResourceManager ResourceManager =>
        resourceMan ??= new ResourceManager("ControlLibrary.Properties.Resources", typeof(Resources).Assembly);

    /// <summary>Effects cannot be rendered here.</summary>
    public static string W_ResEmpty => ResourceManager.GetString(nameof(W_ResEmpty)) ?? string.Empty;

    /// <summary>The recent-files menu's item that opens the file dialog.</summary>
    public static string M_OpenFile => ResourceManager.GetString(nameof(M_OpenFile)) ?? string.Empty;

    /// <summary>Recent files that are gone were dropped.</summary>
    public static string M_MruGone => ResourceManager.GetString(nameof(M_MruGone)) ?? string.Empty;

    /// <summary>The video has no favourite scene yet.</summary>
    public static string M_NoFavorite => ResourceManager.GetString(nameof(M_NoFavorite)) ?? string.Empty;

    /// <summary>The video's scenes are still being made.</summary>
    public static string M_NotReady => ResourceManager.GetString(nameof(M_NotReady)) ?? string.Empty;

    /// <summary>The favourites are full ({0}: how many).</summary>
    public static string M_FavoriteFull => ResourceManager.GetString(nameof(M_FavoriteFull)) ?? string.Empty;
}
