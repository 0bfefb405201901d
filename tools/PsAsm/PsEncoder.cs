using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace PsAsm;

/// <summary>
/// Encodes a ps_2_0 assembly listing into Direct3D 9 shader bytecode (the token stream that
/// WPF's PixelShader loads), checking the listing against ps_2_0's rules on the way.
/// Only the instructions the effect listings use are known.
/// </summary>
public static class PsEncoder
{
    private const uint VersionToken = 0xFFFF0200;
    private const uint EndToken = 0x0000FFFF;
    private const uint DclOpcode = 31;
    private const uint DefOpcode = 81;

    // D3DSHADER_PARAM_REGISTER_TYPE
    private const int Temp = 0;
    private const int Const = 2;
    private const int Texture = 3;
    private const int ColorOut = 8;
    private const int Sampler = 10;

    private sealed record Op(uint Code, int Sources, int Slots, bool IsTexture = false);

    private static readonly Dictionary<string, Op> Ops = new()
    {
        ["mov"] = new(1, 1, 1),
        ["add"] = new(2, 2, 1),
        ["mad"] = new(4, 3, 1),
        ["mul"] = new(5, 2, 1),
        ["rcp"] = new(6, 1, 1),
        ["rsq"] = new(7, 1, 1),
        ["dp3"] = new(8, 2, 1),
        ["min"] = new(10, 2, 1),
        ["frc"] = new(19, 1, 1),
        ["sincos"] = new(37, 3, 8),
        ["dp2add"] = new(90, 3, 2),
        ["texld"] = new(66, 2, 1, true),
    };

    private static readonly Dictionary<string, (int Type, int Count)> Registers = new()
    {
        ["r"] = (Temp, 12),
        ["c"] = (Const, 32),
        ["t"] = (Texture, 8),
        ["s"] = (Sampler, 16),
        ["oC"] = (ColorOut, 4),
    };

    /// <summary>Identity, the four replicates, and the three rotations ps_2_0 allows.</summary>
    private static readonly uint[] Swizzles = [0xE4, 0x00, 0x55, 0xAA, 0xFF, 0xC9, 0xD2, 0x1B];

    private static readonly float[] SinCosConst1 = [-1.5500992e-006f, -2.1701389e-005f, 0.0026041667f, 0.00026041668f];
    private static readonly float[] SinCosConst2 = [-0.020833334f, -0.12500000f, 1.0f, 0.50000000f];

    private sealed record Operand(int Type, int Number, uint Mask, uint Swizzle, bool Negate);

    private static readonly Regex OperandPattern = new(@"^(-?)(oC|r|c|t|s)(\d+)(?:\.([xyzw]{1,4}))?$");

    public static byte[] Encode(string listing)
    {
        var tokens = new List<uint>();
        var defined = new Dictionary<int, float[]>();
        var texcoords = new Dictionary<int, uint>();
        var samplers = new HashSet<int>();
        var written = new uint[12];
        int arithmetic = 0, texture = 0, outputs = 0;
        bool version = false, body = false;

        var lines = listing.Split('\n');
        for (int n = 0; n < lines.Length; n++)
        {
            var line = lines[n];
            var comment = line.IndexOf("//", StringComparison.Ordinal);
            if (comment >= 0) line = line.Substring(0, comment);
            line = line.Trim();
            if (line.Length == 0) continue;

            try
            {
                var space = line.IndexOfAny([' ', '\t']);
                var name = space < 0 ? line : line.Substring(0, space);
                var args = space < 0 ? [] : line.Substring(space + 1).Split(',').Select(a => a.Trim()).ToArray();

                if (!version)
                {
                    if (line != "ps_2_0") throw new FormatException("the listing must start with ps_2_0");
                    tokens.Add(VersionToken);
                    version = true;
                    continue;
                }

                if (name == "def")
                {
                    if (body) throw new FormatException("def must come before the instructions");
                    if (args.Length != 5) throw new FormatException("def takes a register and four numbers");
                    var reg = Parse(args[0], true);
                    if (reg.Type != Const || reg.Mask != 0xF) throw new FormatException("def defines a whole c register");
                    if (!defined.TryAdd(reg.Number, args.Skip(1).Select(a => float.Parse(a, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray()))
                        throw new FormatException($"c{reg.Number} is defined twice");
                    tokens.Add(DefOpcode | 5u << 24);
                    tokens.Add(Dst(reg, 0));
                    tokens.AddRange(defined[reg.Number].Select(BitConverter.SingleToUInt32Bits));
                    continue;
                }

                if (name == "dcl" || name == "dcl_2d")
                {
                    if (body) throw new FormatException("dcl must come before the instructions");
                    if (args.Length != 1) throw new FormatException("dcl takes one register");
                    var reg = Parse(args[0], true);
                    tokens.Add(DclOpcode | 2u << 24);
                    if (name == "dcl" && reg.Type == Texture && texcoords.TryAdd(reg.Number, reg.Mask))
                        tokens.Add(0x80000000);
                    else if (name == "dcl_2d" && reg.Type == Sampler && reg.Mask == 0xF && samplers.Add(reg.Number))
                        tokens.Add(0x80000000 | 2u << 27); // D3DSTT_2D
                    else
                        throw new FormatException("dcl declares a t register once, dcl_2d a whole s register once");
                    tokens.Add(Dst(reg, 0));
                    continue;
                }

                var parts = name.Split('_');
                if (!Ops.TryGetValue(parts[0], out var op)) throw new FormatException($"unknown instruction {name}");
                uint modifier = 0;
                foreach (var part in parts.Skip(1))
                    modifier |= part switch
                    {
                        "sat" => 1u,
                        "pp" => 2u,
                        _ => throw new FormatException($"unknown modifier _{part}"),
                    };
                if (args.Length != op.Sources + 1) throw new FormatException($"{parts[0]} takes {op.Sources + 1} operands");
                body = true;

                var dst = Parse(args[0], true);
                var sources = args.Skip(1).Select(a => Parse(a, false)).ToArray();
                Check(parts[0], op, dst, sources, modifier, written, texcoords, samplers, defined);

                if (dst.Type == ColorOut) outputs++;
                if (outputs > 1) throw new FormatException("oC0 is written once");
                if (dst.Type == Temp)
                    written[dst.Number] = parts[0] == "sincos" ? (written[dst.Number] & ~0x7u) | dst.Mask : written[dst.Number] | dst.Mask;

                if (op.IsTexture) texture += op.Slots;
                else arithmetic += op.Slots;

                tokens.Add(op.Code | (uint)(1 + op.Sources) << 24);
                tokens.Add(Dst(dst, modifier));
                tokens.AddRange(sources.Select(Src));
            }
            catch (FormatException e)
            {
                throw new FormatException($"line {n + 1}: {e.Message}", e);
            }
        }

        if (!version) throw new FormatException("the listing is empty");
        if (outputs != 1) throw new FormatException("oC0 is never written");
        if (arithmetic > 64) throw new FormatException($"{arithmetic} arithmetic slots, ps_2_0 has 64");
        if (texture > 32) throw new FormatException($"{texture} texture instructions, ps_2_0 has 32");
        tokens.Add(EndToken);
        return tokens.SelectMany(BitConverter.GetBytes).ToArray();
    }

    private static Operand Parse(string text, bool destination)
    {
        var match = OperandPattern.Match(text);
        if (!match.Success) throw new FormatException($"bad operand {text}");
        var (type, count) = Registers[match.Groups[2].Value];
        var number = int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
        if (number >= count) throw new FormatException($"{text}: only {count} such registers");
        var letters = match.Groups[4].Value.Select(c => "xyzw".IndexOf(c)).ToArray();

        if (destination)
        {
            if (match.Groups[1].Value == "-") throw new FormatException($"{text}: a destination takes no modifier");
            uint mask = letters.Length == 0 ? 0xFu : 0u;
            for (int i = 0; i < letters.Length; i++)
            {
                if (i > 0 && letters[i] <= letters[i - 1]) throw new FormatException($"{text}: a write mask keeps the order xyzw");
                mask |= 1u << letters[i];
            }
            return new Operand(type, number, mask, 0, false);
        }

        uint swizzle = 0;
        for (int i = 0; i < 4; i++)
            swizzle |= (uint)(letters.Length == 0 ? i : letters[Math.Min(i, letters.Length - 1)]) << (2 * i);
        if (!Swizzles.Contains(swizzle)) throw new FormatException($"{text}: ps_2_0 has no such swizzle");
        return new Operand(type, number, 0, swizzle, match.Groups[1].Value == "-");
    }

    private static void Check(string name, Op op, Operand dst, Operand[] sources, uint modifier,
        uint[] written, Dictionary<int, uint> texcoords, HashSet<int> samplers, Dictionary<int, float[]> defined)
    {
        if (dst.Type == ColorOut && (name != "mov" || dst.Mask != 0xF || dst.Number != 0 || modifier != 0 || sources[0].Swizzle != 0xE4 || sources[0].Negate))
            throw new FormatException("oC0 is written whole by a plain mov of a plain register");
        if (dst.Type != Temp && dst.Type != ColorOut) throw new FormatException("only r and oC0 registers are written");

        if (op.IsTexture)
        {
            if (dst.Type != Temp || dst.Mask != 0xF || modifier != 0) throw new FormatException("texld writes a whole r register");
            if (sources[0].Type is not (Texture or Temp) || sources[0].Swizzle != 0xE4 || sources[0].Negate)
                throw new FormatException("texld reads its coordinates from a plain t or r register");
            if (sources[1].Type != Sampler || sources[1].Swizzle != 0xE4 || sources[1].Negate)
                throw new FormatException("texld samples a plain s register");
            if (!samplers.Contains(sources[1].Number)) throw new FormatException($"s{sources[1].Number} has no dcl");
        }
        else if (sources.Any(s => s.Type == Sampler)) throw new FormatException("only texld reads an s register");

        var constants = sources;
        if (name == "sincos")
        {
            if (dst.Type != Temp || dst.Mask is not (1 or 2 or 3)) throw new FormatException("sincos writes r.x, r.y or r.xy");
            if (sources[1].Type != Const || sources[2].Type != Const || sources[1].Number == sources[2].Number)
                throw new FormatException("sincos takes two different c registers");
            if (!defined.TryGetValue(sources[1].Number, out var c1) || !c1.SequenceEqual(SinCosConst1) ||
                !defined.TryGetValue(sources[2].Number, out var c2) || !c2.SequenceEqual(SinCosConst2))
                throw new FormatException("sincos's c registers hold D3DSINCOSCONST1 and D3DSINCOSCONST2");
            constants = sources.Take(1).ToArray();
        }
        if ((name is "rcp" or "rsq" or "sincos") && !IsReplicate(sources[0].Swizzle))
            throw new FormatException($"{name} reads one component (.x, .y, .z or .w)");
        if ((name is "rcp" or "rsq") && dst.Mask is not (1 or 2 or 4 or 8))
            throw new FormatException($"{name} writes one component");
        if (name == "dp2add" && !IsReplicate(sources[2].Swizzle))
            throw new FormatException("dp2add adds one component (.x, .y, .z or .w)");

        // Read ports: three r, one c (read at most twice), one t (read once) an instruction.
        if (sources.Where(s => s.Type == Temp).Select(s => s.Number).Distinct().Count() > 3)
            throw new FormatException("more than three r registers read");
        var consts = constants.Where(s => s.Type == Const).ToList();
        if (consts.Select(s => s.Number).Distinct().Count() > 1 || consts.Count > 2)
            throw new FormatException("one c register, read at most twice, an instruction");
        if (sources.Count(s => s.Type == Texture) > 1) throw new FormatException("one t register read an instruction");

        for (int i = 0; i < sources.Length; i++)
        {
            var source = sources[i];
            if (source.Type is not (Temp or Texture)) continue;
            var read = ReadMask(name, i, source, dst.Mask);
            if (source.Type == Temp && (written[source.Number] & read) != read)
                throw new FormatException($"r{source.Number} is read before it is written");
            if (source.Type == Texture && (!texcoords.TryGetValue(source.Number, out var declared) || (declared & read) != read))
                throw new FormatException($"t{source.Number} is read beyond its dcl");
        }
    }

    private static bool IsReplicate(uint swizzle) => swizzle is 0x00 or 0x55 or 0xAA or 0xFF;

    /// <summary>The components of a source that an instruction reads.</summary>
    private static uint ReadMask(string name, int index, Operand source, uint dstMask)
    {
        IEnumerable<int> components = name switch
        {
            "dp3" => [0, 1, 2],
            "dp2add" => index < 2 ? [0, 1] : [0],
            "rcp" or "rsq" or "sincos" => [0],
            "texld" => [0, 1],
            _ => Enumerable.Range(0, 4).Where(c => (dstMask & (1u << c)) != 0),
        };
        uint mask = 0;
        foreach (var c in components) mask |= 1u << (int)((source.Swizzle >> (2 * c)) & 3);
        return mask;
    }

    private static uint Register(int type, int number)
    {
        return 0x80000000u | (uint)(type & 7) << 28 | (uint)(type & 0x18) << 8 | (uint)number;
    }

    private static uint Dst(Operand dst, uint modifier) => Register(dst.Type, dst.Number) | dst.Mask << 16 | modifier << 20;

    private static uint Src(Operand src) => Register(src.Type, src.Number) | src.Swizzle << 16 | (src.Negate ? 1u << 24 : 0);
}
