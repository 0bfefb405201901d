using System;

namespace ControlLibrary;

public class CurrentApp
{
    public bool CheckCurrent(string key, string data, bool send) => throw new NotImplementedException();

    public void Close() => throw new NotImplementedException();
}
