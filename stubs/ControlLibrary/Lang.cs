// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace ControlLibrary;

public static class Lang
{
    /// <summary>
    /// Makes the named culture the thread's (and every new thread's) culture for text and
    /// resources; an empty name keeps the user's UI culture. Returns the culture in force.
    /// </summary>
    public static CultureInfo SetCultureInfo(string name)
    {
        var culture = string.IsNullOrEmpty(name) ? CultureInfo.CurrentUICulture : CultureInfo.GetCultureInfo(name);
        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        return culture;
    }
}

public static class AssemblyData
{
    /// <summary>
    /// The folder for settings, scene images and captures: localPath (a packaged install's
    /// LocalState) when given, else %APPDATA%\assembly name. The folder is created.
    /// </summary>
    public static string GetFilePath(Assembly assembly, string localPath)
    {
        var path = string.IsNullOrEmpty(localPath)
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), assembly.GetName().Name ?? "ControlLibrary")
            : localPath;
        Directory.CreateDirectory(path);
        return path;
    }
}
