// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.Reflection;
using System.Windows.Media;

namespace ControlLibrary;

/// <summary>
/// The version of an assembly and what the about box shows with it.
/// </summary>
public class VersionInfo
{
    public VersionInfo(Assembly assembly)
    {
        Version = assembly.GetName().Version ?? new Version(0, 0);
        Title = assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? assembly.GetName().Name ?? string.Empty;
        Copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;
    }

    public Version Version { get; }

    /// <summary>
    /// "major.minor.build", the revision left out.
    /// </summary>
    public string VersionStr => Version.ToString(Version.Build < 0 ? 2 : 3);

    public string Title { get; set; }
    public string VectorUrl { get; set; } = string.Empty;
    public string Copyright { get; set; }
    public ImageSource? IconImage { get; set; }
}
