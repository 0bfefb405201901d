// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Shell;

namespace ControlLibrary;

/// <summary>
/// The process's AppUserModelID and its jump list of recent files.
/// </summary>
public static class JumpAPI
{
    [ComImport, Guid("12337d35-94c6-48a0-bce7-6a9c69d4d600"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IApplicationDestinations
    {
        void SetAppID([MarshalAs(UnmanagedType.LPWStr)] string appId);
        void RemoveDestination([MarshalAs(UnmanagedType.IUnknown)] object item);
        void RemoveAllDestinations();
    }

    [ComImport, Guid("86c14003-4d6b-4ef3-a7b4-0506663b2e68")]
    private class ApplicationDestinations
    {
    }

    /// <summary>Gives the process the id and a jump list that shows its recent files.</summary>
    public static void CreateJumpList(string appId)
    {
        NativeMethods.SetCurrentProcessExplicitAppUserModelID(appId);
        var list = new JumpList { ShowRecentCategory = true };
        JumpList.SetJumpList(Application.Current, list);
        list.Apply();
    }

    /// <summary>Empties the recent files of the id's jump list.</summary>
    public static void ClearJumpList(string appId)
    {
        try
        {
            var destinations = (IApplicationDestinations)new ApplicationDestinations();
            destinations.SetAppID(appId);
            destinations.RemoveAllDestinations();
            Marshal.ReleaseComObject(destinations);
        }
        catch (COMException)
        {
            // Nothing recorded for the id yet.
        }
    }
}
