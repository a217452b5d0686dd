// Stand-in for Easy Save 2: typed values written in order to files named by their id under persistentDataPath.
using System;
using System.IO;
using UnityEngine;

public static class ES2
{
    internal static string PathOf(string id)
    {
        return Path.Combine(Application.persistentDataPath, id);
    }

    public static bool Exists(string id)
    {
        return File.Exists(PathOf(id));
    }

    public static T Load<T>(string id)
    {
        using (var reader = ES2Reader.Create(id))
        {
            return reader.Read<T>();
        }
    }

    public static void Save<T>(T value, string id)
    {
        using (var writer = ES2Writer.Create(id))
        {
            writer.Write(value);
            writer.Save(false);
        }
    }
}

public class ES2Writer : IDisposable
{
    readonly string id;
    readonly MemoryStream stream = new MemoryStream();

    public BinaryWriter writer { get; private set; }

    ES2Writer(string id)
    {
        this.id = id;
        writer = new BinaryWriter(stream);
    }

    public static ES2Writer Create(string id)
    {
        return new ES2Writer(id);
    }

    public void Write<T>(T value)
    {
        object v = value;
        // Only int, float, bool, string and Vector3 are accepted here, written raw with no tag or
        // type header, and anything else throws NotSupportedException, whereas Easy Save 2 itself
        // handles many more types.
        if (v is int) writer.Write((int)v);
        else if (v is float) writer.Write((float)v);
        else if (v is bool) writer.Write((bool)v);
        else if (v is string) writer.Write((string)v);
        else if (v is Vector3)
        {
            var p = (Vector3)v;
            writer.Write(p.x);
            writer.Write(p.y);
            writer.Write(p.z);
        }
        else throw new NotSupportedException("ES2Writer cannot write " + typeof(T));
    }

    /// <summary>Writes everything written so far to the file.</summary>
    public void Save(bool checkForOverwrite)
    {
        writer.Flush();
        File.WriteAllBytes(ES2.PathOf(id), stream.ToArray());
    }

    public void Dispose()
    {
        writer.Dispose();
    }
}

public class ES2Reader : IDisposable
{
    readonly BinaryReader reader;

    ES2Reader(string id)
    {
        reader = new BinaryReader(new MemoryStream(File.ReadAllBytes(ES2.PathOf(id))));
    }

    public static ES2Reader Create(string id)
    {
        return new ES2Reader(id);
    }

    public T Read<T>()
    {
        object v;
        if (typeof(T) == typeof(int)) v = reader.ReadInt32();
        else if (typeof(T) == typeof(float)) v = reader.ReadSingle();
        else if (typeof(T) == typeof(bool)) v = reader.ReadBoolean();
        else if (typeof(T) == typeof(string)) v = reader.ReadString();
        else if (typeof(T) == typeof(Vector3)) v = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        else throw new NotSupportedException("ES2Reader cannot read " + typeof(T));
        return (T)v;
    }

    public void Dispose()
    {
        reader.Dispose();
    }
}
