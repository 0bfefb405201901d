using System;
using System.IO;
using System.Linq;

namespace PsAsm;

/// <summary>
/// dotnet run --project tools/PsAsm -- [folder or .psh files...]: writes NAME.ps beside each
/// NAME.psh (default folder: src/effect).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var inputs = args.Length == 0 ? ["src/effect"] : args;
        var files = inputs.SelectMany(a => Directory.Exists(a) ? Directory.GetFiles(a, "*.psh") : [a]).OrderBy(f => f).ToList();
        var failed = 0;
        foreach (var file in files)
        {
            try
            {
                var bytes = PsEncoder.Encode(File.ReadAllText(file));
                File.WriteAllBytes(Path.ChangeExtension(file, ".ps"), bytes);
                Console.WriteLine($"{file}: {bytes.Length} bytes");
            }
            catch (FormatException e)
            {
                Console.Error.WriteLine($"{file}: {e.Message}");
                failed++;
            }
        }
        return failed == 0 ? 0 : 1;
    }
}
