// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;

namespace ControlLibrary;

public static partial class Libs
{
    /// <summary>What a desktop shortcut or Send To link holds.</summary>
    public class ShortData
    {
        public string appName = string.Empty;
        /// <summary>The link's file; for Send To its name in the SendTo folder.</summary>
        public string linkFile = string.Empty;
        /// <summary>The batch file a packaged install's Send To link runs.</summary>
        public string batchFile = string.Empty;
        public string description = string.Empty;
        public string argment = string.Empty;
        /// <summary>Say what was done in Japanese.</summary>
        public bool japan;
        /// <summary>The icon's index in the program file.</summary>
        public int iconNo;
    }

    /// <summary>
    /// What a packaged install's link needs: it opens protocol + switches + "?" + files, which
    /// ArgumentSplit unpacks; files is a ["path",...] list, or the batch's %PRM%.
    /// </summary>
    public class StoreData
    {
        public string protocol = string.Empty;
        public string moduleIcon = string.Empty;
        public string files = string.Empty;
        /// <summary>The batch text (SendToCmd), {0} standing for the address.</summary>
        public string cmd = string.Empty;
    }

    /// <summary>
    /// The Send To batch of a packaged install: gathers the files it is given as "a*b*" in PRM
    /// and opens the address {0}.
    /// </summary>
    public static string SendToCmd =>
        "@echo off\r\n" +
        "set \"PRM=\"\r\n" +
        ":next\r\n" +
        "if \"%~1\"==\"\" goto open\r\n" +
        "set \"PRM=%PRM%%~1*\"\r\n" +
        "shift\r\n" +
        "goto next\r\n" +
        ":open\r\n" +
        "start \"\" \"{0}\"\r\n";

    private const int APPMODEL_ERROR_NO_PACKAGE = 15700;

    /// <summary>
    /// Whether the program runs as a packaged (Store) install, and then its LocalState folder.
    /// The package family comes from Windows, or from package when exe lies under WindowsApps.
    /// </summary>
    public static bool GetStoreLocal(string exe, string package, out string localPath)
    {
        localPath = string.Empty;
        string family;
        try
        {
            int length = 0;
            if (NativeMethods.GetCurrentPackageFamilyName(ref length, null) == APPMODEL_ERROR_NO_PACKAGE) return false;
            var name = new char[length];
            if (NativeMethods.GetCurrentPackageFamilyName(ref length, name) != 0) return false;
            family = new string(name, 0, Math.Max(0, length - 1));
        }
        catch (EntryPointNotFoundException)
        {
            if (!exe.Contains(@"\WindowsApps\", StringComparison.OrdinalIgnoreCase)) return false;
            family = package;
        }
        localPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages", family, "LocalState");
        return true;
    }

    /// <summary>
    /// The switches of the command line, other arguments as they are; an argument that starts
    /// with protocol is unpacked: its switches returned, its existing files put into target
    /// as "a*b*".
    /// </summary>
    public static IEnumerable<string> ArgumentSplit(string[] args, string protocol, out string target)
    {
        target = string.Empty;
        var result = new List<string>();
        foreach (var arg in args)
        {
            if (!arg.StartsWith(protocol, StringComparison.OrdinalIgnoreCase))
            {
                result.Add(arg);
                continue;
            }
            var rest = arg.Substring(protocol.Length);
            var mark = rest.IndexOf('?');
            var switches = Uri.UnescapeDataString(mark < 0 ? rest : rest.Substring(0, mark));
            var files = mark < 0 ? string.Empty : Uri.UnescapeDataString(rest.Substring(mark + 1));
            result.AddRange(switches.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            var paths = files.TrimStart().StartsWith('[')
                ? Regex.Matches(files, "\"([^\"]*)\"").Select(m => m.Groups[1].Value)
                : files.Split('*', StringSplitOptions.RemoveEmptyEntries);
            foreach (var path in paths)
                if (File.Exists(path)) target += path + "*";
        }
        return result;
    }

    /// <summary>The primary monitor's scale (1.0 at 96 dpi).</summary>
    public static DpiScale GetPrimaryScreenScale()
    {
        var monitor = NativeMethods.MonitorFromPoint(new NativeMethods.POINT(), 1 /* MONITOR_DEFAULTTOPRIMARY */);
        if (NativeMethods.GetDpiForMonitor(monitor, 0 /* MDT_EFFECTIVE_DPI */, out var x, out var y) != 0) x = y = 96;
        return new DpiScale(x / 96.0, y / 96.0);
    }

    /// <summary>The scale of the monitor the window is on.</summary>
    public static DpiScale GetDpi(IntPtr hwnd)
    {
        var dpi = hwnd == IntPtr.Zero ? 0 : NativeMethods.GetDpiForWindow(hwnd);
        if (dpi == 0) return GetPrimaryScreenScale();
        return new DpiScale(dpi / 96.0, dpi / 96.0);
    }

    /// <summary>The bounds of the monitor the window is on, in pixels.</summary>
    public static Rect GetScreen(IntPtr hwnd)
    {
        var rect = NativeMethods.MonitorInfo(NativeMethods.MonitorOf(hwnd)).rcMonitor;
        return new Rect(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);
    }

    private const int SM_CYCAPTION = 4;
    private const int SM_CXSIZEFRAME = 32;
    private const int SM_CYSIZEFRAME = 33;
    private const int SM_CXPADDEDBORDER = 92;

    /// <summary>
    /// From a sizable window's outer corner to its client area, in pixels: the left border,
    /// and the top border with the caption.
    /// </summary>
    public static void BorderSize(out double width, out double height)
    {
        var padding = NativeMethods.GetSystemMetrics(SM_CXPADDEDBORDER);
        width = NativeMethods.GetSystemMetrics(SM_CXSIZEFRAME) + padding;
        height = NativeMethods.GetSystemMetrics(SM_CYSIZEFRAME) + padding + NativeMethods.GetSystemMetrics(SM_CYCAPTION);
    }

    /// <summary>The caption's height in pixels: where a maximized window's client area starts.</summary>
    public static double CaptionHeight => NativeMethods.GetSystemMetrics(SM_CYCAPTION);

    /// <summary>ps_2_0 pixel shaders render here, in hardware or in software.</summary>
    public static bool ExecutionCheck()
    {
        return RenderCapability.IsPixelShaderVersionSupported(2, 0) || RenderCapability.IsPixelShaderVersionSupportedInSoftware(2, 0);
    }

    /// <summary>
    /// Writes a shortcut at linkFile: to the program with argment, or for a packaged install
    /// to its protocol address (with the files) through explorer.
    /// </summary>
    public static void CreateShortCut(ShortData data, StoreData? store)
    {
        if (store == null)
            SaveProgramLink(data.linkFile, data);
        else
            SaveLink(data.linkFile, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe"),
                "\"" + store.protocol + Uri.EscapeDataString(data.argment.Trim()) + "?" + Uri.EscapeDataString(store.files) + "\"",
                data.description, store.moduleIcon, 0, 1);
    }

    /// <summary>
    /// Puts the link linkFile into the user's SendTo folder (to the program, or for a packaged
    /// install to a batch that opens its protocol address), or with delete takes it away.
    /// With an owner it says what it did.
    /// </summary>
    public static void SendToFile(ShortData data, StoreData? store, bool delete, Window? owner)
    {
        var link = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SendTo), data.linkFile);
        if (delete)
        {
            File.Delete(link);
            if (!string.IsNullOrEmpty(data.batchFile)) File.Delete(data.batchFile);
        }
        else if (store == null)
            SaveProgramLink(link, data);
        else
        {
            File.WriteAllText(data.batchFile, string.Format(CultureInfo.InvariantCulture, store.cmd,
                store.protocol + data.argment.Trim() + "?" + store.files));
            // 7: SW_SHOWMINNOACTIVE, so the console does not flash up.
            SaveLink(link, data.batchFile, string.Empty, data.description, store.moduleIcon, 0, 7);
        }
        if (owner == null) return;
        var culture = CultureInfo.GetCultureInfo(data.japan ? "ja-JP" : "en-US");
        var text = Properties.Resources.ResourceManager.GetString(delete ? "M_SendToRemoved" : "M_SendToAdded", culture) ?? string.Empty;
        MsgBox.Show(owner, string.Format(text, Path.GetFileNameWithoutExtension(data.linkFile)), data.appName, MessageBoxButton.OK, MessageBoxImage.Information);
    }

    /// <summary>Copies a pack URI resource (an icon) to file; an existing file only with overwrite.</summary>
    public static void CopyModuleIcon(string file, string packUri, bool overwrite)
    {
        if (!overwrite && File.Exists(file)) return;
        var resource = Application.GetResourceStream(new Uri(packUri));
        if (resource == null) return;
        using var source = resource.Stream;
        using var target = new FileStream(file, FileMode.Create);
        source.CopyTo(target);
    }

    [ComImport, Guid("00021401-0000-0000-C000-000000000046")]
    private class ShellLink
    {
    }

    [ComImport, Guid("000214F9-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IShellLinkW
    {
        void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder file, int max, IntPtr findData, int flags);
        void GetIDList(out IntPtr idl);
        void SetIDList(IntPtr idl);
        void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder name, int max);
        void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string name);
        void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder dir, int max);
        void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string dir);
        void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder args, int max);
        void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string args);
        void GetHotkey(out short hotkey);
        void SetHotkey(short hotkey);
        void GetShowCmd(out int showCmd);
        void SetShowCmd(int showCmd);
        void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder path, int max, out int icon);
        void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string path, int icon);
        void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string path, int reserved);
        void Resolve(IntPtr hwnd, int flags);
        void SetPath([MarshalAs(UnmanagedType.LPWStr)] string file);
    }

    /// <summary>A link to this program with the data's switches and icon.</summary>
    private static void SaveProgramLink(string linkFile, ShortData data)
    {
        var program = Environment.ProcessPath ?? string.Empty;
        SaveLink(linkFile, program, data.argment.Trim(), data.description, program, data.iconNo, 1);
    }

    private static void SaveLink(string linkFile, string target, string arguments, string description, string icon, int iconNo, int showCmd)
    {
        var link = (IShellLinkW)new ShellLink();
        try
        {
            link.SetPath(target);
            link.SetArguments(arguments);
            link.SetDescription(description);
            link.SetWorkingDirectory(Path.GetDirectoryName(target) ?? string.Empty);
            link.SetIconLocation(icon, iconNo);
            link.SetShowCmd(showCmd);
            ((IPersistFile)link).Save(linkFile, true);
        }
        finally
        {
            Marshal.ReleaseComObject(link);
        }
    }
}
