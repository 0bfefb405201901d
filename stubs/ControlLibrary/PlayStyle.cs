// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
namespace ControlLibrary;

/// <summary>
/// How a file with a stored resume point starts.
/// </summary>
public enum PlayStyle
{
    /// <summary>Ask whether to resume.</summary>
    Normal,
    /// <summary>Start from the top (/top).</summary>
    Top,
    /// <summary>Resume without asking (/chk).</summary>
    Check,
}
