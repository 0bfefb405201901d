using System;
using System.IO;
using System.Linq;
using PsAsm;
using Xunit;

namespace ImageTouch.Tests;

public class EffectShaderTests
{
    private static string EffectFolder()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "src", "effect"))) dir = dir.Parent;
        return Path.Combine(dir!.FullName, "src", "effect");
    }

    // The ten shaders EffectBox_SelectionChanged loads by pack URI.
    [Theory]
    [InlineData("Grayscale")]
    [InlineData("Sepia")]
    [InlineData("Mosaic")]
    [InlineData("Invert")]
    [InlineData("SobelFilter")]
    [InlineData("ZoomBlur")]
    [InlineData("Ripple")]
    [InlineData("Watery")]
    [InlineData("Wave")]
    [InlineData("Zoom")]
    public void EachEffectIsItsListingEncoded(string name)
    {
        var folder = EffectFolder();
        var listing = File.ReadAllText(Path.Combine(folder, name + ".psh"));

        Assert.Equal(PsEncoder.Encode(listing), File.ReadAllBytes(Path.Combine(folder, name + ".ps")));
    }

    [Fact]
    public void TokensFollowTheDocumentedLayout()
    {
        var bytes = PsEncoder.Encode("""
            ps_2_0
            def c3, 1, 0.5, 0, -2
            dcl t0.xy
            dcl_2d s0
            texld r0, t0, s0
            mad_sat r1.xyz, -r0, c3.y, r0.w
            mov r1.w, r0.w
            mov oC0, r1
            """);
        var words = Enumerable.Range(0, bytes.Length / 4).Select(i => BitConverter.ToUInt32(bytes, i * 4)).ToArray();

        Assert.Equal(new uint[]
        {
            0xFFFF0200,
            0x05000051, 0xA00F0003, 0x3F800000, 0x3F000000, 0x00000000, 0xC0000000,
            0x0200001F, 0x80000000, 0xB0030000,
            0x0200001F, 0x90000000, 0xA00F0800,
            0x03000042, 0x800F0000, 0xB0E40000, 0xA0E40800,
            0x04000004, 0x80170001, 0x81E40000, 0xA0550003, 0x80FF0000,
            0x02000001, 0x80080001, 0x80FF0000,
            0x02000001, 0x800F0800, 0x80E40001,
            0x0000FFFF,
        }, words);
    }

    [Theory]
    [InlineData("mad r1, r0, c3, c4")]                         // two c registers in one instruction
    [InlineData("mov r1.xy, r0.yx")]                           // a swizzle ps_2_0 lacks
    [InlineData("mov r1, r2")]                                 // r2 read before it is written
    [InlineData("add r1, r0, t0")]                             // t0 read beyond its dcl (.xy)
    [InlineData("texld r1.xy, t0, s0")]                        // texld writes a whole register
    [InlineData("sincos r1.y, r0.x, c3, c4")]                  // sincos without its constants
    [InlineData("mov r1, r0\nmov oC0, r1")]                    // oC0 written twice
    public void RejectsWhatPs20Forbids(string body)
    {
        var listing = "ps_2_0\ndef c3, 1, 1, 1, 1\ndef c4, 1, 1, 1, 1\ndcl t0.xy\ndcl_2d s0\ntexld r0, t0, s0\n" + body + "\nmov oC0, r0";

        Assert.Throws<FormatException>(() => PsEncoder.Encode(listing));
    }
}
