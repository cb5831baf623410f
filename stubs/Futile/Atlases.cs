// Stand-in for Futile: the Futile statics, FScreen, and atlases (FAtlasManager, FAtlas, FAtlasElement) read from files
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Futile
{
    public static FAtlasManager atlasManager = new FAtlasManager();
    public static string resourceSuffix = "";
    public static FScreen screen = new FScreen();
    public static FContainer stage = new FContainer();
}

public class FScreen
{
    /// <summary>
    /// Fixed at 1366 by 768 in this stub, whereas Futile's FScreen takes these sizes from the real
    /// screen.
    /// </summary>
    public float pixelWidth = 1366f, pixelHeight = 768f, originX, originY;
}

public class FAtlasElement
{
    public string name;
    public FAtlas atlas;
    public Vector2 sourcePixelSize;
}

public class FAtlas
{
    public readonly string name;
    public readonly List<FAtlasElement> elements = new List<FAtlasElement>();

    public FAtlas(string name) { this.name = name; }

    public FAtlasElement AddElement(string elementName, float w, float h)
    {
        var e = new FAtlasElement { name = elementName, atlas = this, sourcePixelSize = new Vector2(w, h) };
        elements.Add(e);
        return e;
    }
}

// Atlas text (<dataPath>.txt): JSON {"frames": {"Name.png": {"frame": {"x":0,"y":0,"w":8,"h":8}}, ...}}; element = frame name less ".png".
public class FAtlasManager
{
    public static Func<string, string> ResolvePath = p => p;

    readonly List<FAtlas> _atlases = new List<FAtlas>();
    readonly Dictionary<string, FAtlasElement> _elements = new Dictionary<string, FAtlasElement>();

    public FAtlasManager()
    {
        var builtIn = new FAtlas("Futile");
        builtIn.AddElement("Futile_White", 16f, 16f);
        builtIn.AddElement("pixel", 1f, 1f);
        builtIn.AddElement("Circle20", 20f, 20f);
        AddAtlas(builtIn);
    }

    public void AddAtlas(FAtlas atlas)
    {
        _atlases.Add(atlas);
        foreach (var e in atlas.elements) _elements[e.name] = e;
    }

    public FAtlas GetAtlasWithName(string name) => _atlases.Find(a => a.name == name);
    public bool DoesContainAtlas(string name) => GetAtlasWithName(name) != null;
    public bool DoesContainElementWithName(string name) => _elements.ContainsKey(name);

    /// <summary>
    /// A missing name throws KeyNotFoundException in this stub, while Futile throws its own
    /// FutileException.
    /// </summary>
    public FAtlasElement GetElementWithName(string name)
        => _elements.TryGetValue(name, out var e) ? e : throw new KeyNotFoundException("Couldn't find element named '" + name + "'");

    public FAtlas LoadAtlas(string atlasPath)
        => ActuallyLoadAtlasOrImage(Path.GetFileNameWithoutExtension(atlasPath), atlasPath + Futile.resourceSuffix, atlasPath + Futile.resourceSuffix);

    // Later atlases shadow earlier elements of the same name. An empty dataPath loads <imagePath>.png as one element called name.
    public FAtlas ActuallyLoadAtlasOrImage(string name, string imagePath, string dataPath)
    {
        var atlas = GetAtlasWithName(name);
        if (atlas != null) return atlas;
        // This stub reads only element names and sizes and loads no texture, whereas Futile loads
        // the image as a texture for the atlas.
        string png = ResolvePath(imagePath + ".png");
        if (!File.Exists(png)) throw new FileNotFoundException("Couldn't load the atlas image " + png, png);
        atlas = new FAtlas(name);
        if (string.IsNullOrEmpty(dataPath))
        {
            var b = File.ReadAllBytes(png);
            atlas.AddElement(name, b.Length >= 24 ? b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19] : 0, b.Length >= 24 ? b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23] : 0);
        }
        else
        {
            string text = File.ReadAllText(ResolvePath(dataPath + ".txt"));
            foreach (Match m in Regex.Matches(text, "\"([^\"]+)\"\\s*:\\s*\\{\\s*\"frame\"\\s*:\\s*\\{([^}]*)\\}"))
            {
                string n = m.Groups[1].Value, f = m.Groups[2].Value;
                if (n.EndsWith(".png")) n = n.Substring(0, n.Length - 4);
                atlas.AddElement(n, Size(f, "w"), Size(f, "h"));
            }
        }
        AddAtlas(atlas);
        return atlas;
    }

    static float Size(string frame, string key)
    {
        var m = Regex.Match(frame, "\"" + key + "\"\\s*:\\s*(\\d+)");
        return m.Success ? int.Parse(m.Groups[1].Value) : 0f;
    }

    public void UnloadAtlas(string name)
    {
        var atlas = GetAtlasWithName(name);
        if (atlas == null) return;
        _atlases.Remove(atlas);
        _elements.Clear();
        foreach (var a in _atlases) foreach (var e in a.elements) _elements[e.name] = e;
    }
}
