using System;

namespace ControlLibrary;

public class ScreenCapture
{
    public ScreenCapture(string workPath) => throw new NotImplementedException();

    public void CaptureAll(bool wait) => throw new NotImplementedException();

    public bool Search(nint hwnd, out string file, bool capture) => throw new NotImplementedException();
}
