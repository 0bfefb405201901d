using System;

namespace ControlLibrary;

public static class JumpAPI
{
    public static void CreateJumpList(string appId) => throw new NotImplementedException();

    public static void ClearJumpList(string appId) => throw new NotImplementedException();
}
