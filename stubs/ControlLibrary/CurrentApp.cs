// Written in place of the missing ControlLibrary library (stubs/ControlLibrary, see README.md).
using System;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading;

namespace ControlLibrary;

/// <summary>
/// One running instance a key: the first holds a named mutex and publishes its process id;
/// a later one can hand it text as WM_COPYDATA.
/// </summary>
public class CurrentApp
{
    private const int SW_RESTORE = 9;
    private Mutex? _mutex;
    private MemoryMappedFile? _owner;

    /// <summary>
    /// True when this process is the only one holding key (kept until Close). Otherwise false,
    /// and with send the running one's window gets data and comes forward.
    /// </summary>
    public bool CheckCurrent(string key, string data, bool send)
    {
        var mutex = new Mutex(true, key, out var createdNew);
        if (createdNew)
        {
            _mutex = mutex;
            _owner = MemoryMappedFile.CreateOrOpen(key + ".Owner", sizeof(int));
            using var view = _owner.CreateViewAccessor();
            view.Write(0, Environment.ProcessId);
            return true;
        }
        mutex.Dispose();
        if (send) Send(key, data);
        return false;
    }

    private static void Send(string key, string data)
    {
        try
        {
            int pid;
            using (var owner = MemoryMappedFile.OpenExisting(key + ".Owner"))
            using (var view = owner.CreateViewAccessor())
                pid = view.ReadInt32(0);

            using var process = Process.GetProcessById(pid);
            // The running instance may still be making its window.
            var hwnd = IntPtr.Zero;
            for (int i = 0; i < 50 && hwnd == IntPtr.Zero; i++)
            {
                process.Refresh();
                hwnd = process.MainWindowHandle;
                if (hwnd == IntPtr.Zero) Thread.Sleep(100);
            }
            if (hwnd == IntPtr.Zero) return;

            var text = Marshal.StringToHGlobalUni(data + "\0");
            try
            {
                var copy = new NativeMethods.COPYDATASTRUCT { dwData = IntPtr.Zero, cbData = (data.Length + 1) * 2, lpData = text };
                NativeMethods.SendMessage(hwnd, NativeMethods.WM_COPYDATA, IntPtr.Zero, ref copy);
            }
            finally
            {
                Marshal.FreeHGlobal(text);
            }
            if (NativeMethods.IsIconic(hwnd)) NativeMethods.ShowWindow(hwnd, SW_RESTORE);
            NativeMethods.SetForegroundWindow(hwnd);
        }
        catch (Exception)
        {
            // The running instance went away meanwhile: nothing to hand on.
        }
    }

    /// <summary>Gives the key up.</summary>
    public void Close()
    {
        _owner?.Dispose();
        _owner = null;
        if (_mutex == null) return;
        _mutex.ReleaseMutex();
        _mutex.Dispose();
        _mutex = null;
    }
}
