using System;
using System.IO;

namespace ControlLibrary;

public class AboutDialog
{
    private readonly VersionInfo _info;

    public AboutDialog(VersionInfo info)
    {
        _info = info;
    }

    public void Show3(nint owner, Stream? text) => throw new NotImplementedException();
}
