using System;
using System.Collections.Generic;
using System.Windows;

namespace ControlLibrary;

public static partial class Libs
{
    /// <summary>What a desktop shortcut or Send To link holds.</summary>
    public class ShortData
    {
        public string appName = string.Empty;
        public string linkFile = string.Empty;
        public string batchFile = string.Empty;
        public string description = string.Empty;
        public string argment = string.Empty;
        public bool japan;
        public int iconNo;
    }

    /// <summary>What a packaged install's link needs: its protocol, icon, files and batch text.</summary>
    public class StoreData
    {
        public string protocol = string.Empty;
        public string moduleIcon = string.Empty;
        public string files = string.Empty;
        public string cmd = string.Empty;
    }

    public static string SendToCmd => throw new NotImplementedException();

    public static bool GetStoreLocal(string exe, string package, out string localPath) => throw new NotImplementedException();

    public static IEnumerable<string> ArgumentSplit(string[] args, string protocol, out string target) => throw new NotImplementedException();

    public static DpiScale GetPrimaryScreenScale() => throw new NotImplementedException();

    public static DpiScale GetDpi(IntPtr hwnd) => throw new NotImplementedException();

    public static Rect GetScreen(IntPtr hwnd) => throw new NotImplementedException();

    public static void BorderSize(out double width, out double height) => throw new NotImplementedException();

    public static double CaptionHeight => throw new NotImplementedException();

    public static bool ExecutionCheck() => throw new NotImplementedException();

    public static void CreateShortCut(ShortData data, StoreData? store) => throw new NotImplementedException();

    public static void SendToFile(ShortData data, StoreData? store, bool delete, Window? owner) => throw new NotImplementedException();

    public static void CopyModuleIcon(string file, string packUri, bool overwrite) => throw new NotImplementedException();
}
