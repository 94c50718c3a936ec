// Packs the content that MonoGame's content builder can't make here into .xnb files beside
// the built content: the GLSL pixel shaders as MonoGame effects (mgfxc needs Wine), and silent
// placeholder music as sound effects (mgcb's audio import needs FFmpeg). The build runs it as
// an MSBuild task, before the content is copied to the output.
using System.IO;
using System.Text;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

public class ContentPacker : Task
{
    /// <summary>The built content folder.</summary>
    [Required]
    public string OutputDir { get; set; }

    /// <summary>
    /// GLSL pixel shaders; metadata Floats (the effect's float parameters, in the order of the
    /// shader's ps_uniforms_vec4 array) and Textures (texture parameters, on samplers ps_s1 on).
    /// </summary>
    public ITaskItem[] Shaders { get; set; }

    /// <summary>Names of the silent placeholder music tracks.</summary>
    public string[] SilentTracks { get; set; }

    public override bool Execute()
    {
        int key = 0x4543;
        foreach (ITaskItem shader in Shaders ?? new ITaskItem[0])
        {
            byte[] effect = packEffect(File.ReadAllText(shader.ItemSpec), split(shader.GetMetadata("Floats")),
                split(shader.GetMetadata("Textures")), key++);
            writeXnb(Path.Combine(OutputDir, "Shaders", Path.GetFileNameWithoutExtension(shader.ItemSpec) + ".xnb"),
                "Microsoft.Xna.Framework.Content.EffectReader", w => { w.Write(effect.Length); w.Write(effect); });
        }
        foreach (string track in SilentTracks ?? new string[0])
            writeXnb(Path.Combine(OutputDir, "Music", track + ".xnb"), "Microsoft.Xna.Framework.Content.SoundEffectReader", writeSilence);
        return true;
    }

    static string[] split(string list)
    {
        return list.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>An MGFX effect (version 10, OpenGL) with one pass that has only this pixel shader.</summary>
    static byte[] packEffect(string glsl, string[] floats, string[] textures, int key)
    {
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream, Encoding.UTF8);
        w.Write(Encoding.ASCII.GetBytes("MGFX"));
        w.Write((byte)10);
        w.Write((byte)0);
        w.Write(key);

        // Parameters: the floats, then the textures, then the sprite's own texture.
        int spriteTexture = floats.Length + textures.Length;
        w.Write(floats.Length > 0 ? 1 : 0);
        if (floats.Length > 0)
        {
            w.Write("ps_uniforms_vec4");
            w.Write((short)(16 * floats.Length));
            w.Write(floats.Length);
            for (int i = 0; i < floats.Length; i++)
            {
                w.Write(i);
                w.Write((ushort)(16 * i));
            }
        }

        w.Write(1);
        w.Write(false);
        byte[] code = Encoding.ASCII.GetBytes(glsl);
        w.Write(code.Length);
        w.Write(code);
        w.Write((byte)(textures.Length + 1));
        for (int slot = 0; slot <= textures.Length; slot++)
        {
            w.Write((byte)0);
            w.Write((byte)slot);
            w.Write((byte)slot);
            w.Write(false);
            w.Write("ps_s" + slot);
            w.Write((byte)(slot == 0 ? spriteTexture : floats.Length + slot - 1));
        }
        w.Write((byte)(floats.Length > 0 ? 1 : 0));
        if (floats.Length > 0)
            w.Write((byte)0);
        w.Write((byte)0);

        w.Write(spriteTexture + 1);
        foreach (string name in floats)
        {
            writeParameter(w, 0, 3, name, 1);
            w.Write(0f);
        }
        foreach (string name in textures)
            writeParameter(w, 3, 7, name, 0);
        writeParameter(w, 3, 7, "Texture", 0);

        w.Write(1);
        w.Write("Technique1");
        w.Write(0);
        w.Write(1);
        w.Write("Pass1");
        w.Write(0);
        w.Write(-1);
        w.Write(0);
        w.Write(false);
        w.Write(false);
        w.Write(false);

        w.Write(Encoding.ASCII.GetBytes("MGFX"));
        return stream.ToArray();
    }

    static void writeParameter(BinaryWriter w, byte parameterClass, byte type, string name, byte size)
    {
        w.Write(parameterClass);
        w.Write(type);
        w.Write(name);
        w.Write("");
        w.Write(0);
        w.Write(size);
        w.Write(size);
        w.Write(0);
        w.Write(0);
    }

    /// <summary>A tenth of a second of 16-bit mono silence at 22050 Hz.</summary>
    static void writeSilence(BinaryWriter w)
    {
        const int rate = 22050, samples = rate / 10;
        w.Write(18);
        w.Write((ushort)1);
        w.Write((ushort)1);
        w.Write(rate);
        w.Write(rate * 2);
        w.Write((ushort)2);
        w.Write((ushort)16);
        w.Write((ushort)0);
        w.Write(samples * 2);
        w.Write(new byte[samples * 2]);
        w.Write(0);
        w.Write(samples);
        w.Write(100);
    }

    /// <summary>An .xnb for DesktopGL holding one object, read by the named content reader.</summary>
    static void writeXnb(string path, string reader, System.Action<BinaryWriter> writeObject)
    {
        var body = new MemoryStream();
        var w = new BinaryWriter(body, Encoding.UTF8);
        w.Write((byte)1);
        w.Write(reader);
        w.Write(0);
        w.Write((byte)0);
        w.Write((byte)1);
        writeObject(w);

        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (var file = new BinaryWriter(File.Create(path)))
        {
            file.Write(Encoding.ASCII.GetBytes("XNBd"));
            file.Write((byte)5);
            file.Write((byte)0);
            file.Write((int)(10 + body.Length));
            file.Write(body.ToArray());
        }
    }
}
