// Stand-in for V2D's instance data (DDW.V2D.V2DInstance, V2DShape, SymbolImport), written from its callers.
// The Flash art is not rebuilt: a screen's view is a plain JSON file (Content/<name>.json) naming just the
// instances the game uses: name, definition, position, size, origin, colour, frames, frame range, children.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Microsoft.Xna.Framework;

namespace DDW.V2D
{
    public class V2DInstance
    {
        public string InstanceName;
        public string DefinitionName;
        public Vector2 Position;
        public Vector2 Size;
        public Vector2 Origin;
        public Vector2 Scale = Vector2.One;
        public float Rotation;
        public Color Color = Color.Transparent;
        public int FrameCount = 1;
        public int StartFrame;
        public int EndFrame = int.MaxValue;
        /// <summary>An animation clip: plays from its first frame whenever it comes on stage</summary>
        public bool Animated;
        public bool Visible = true;
        public int DepthGroup;
        public string Font;
        public string Text;
        /// <summary>"box" or "circle": the instance gets a physics body</summary>
        public string Shape;
        public List<V2DInstance> Children = new List<V2DInstance>();

        public V2DInstance Copy(string instanceName)
        {
            var copy = (V2DInstance)MemberwiseClone();
            copy.InstanceName = instanceName;
            return copy;
        }
    }

    public class V2DShape
    {
        public bool IsCircle;
        public float Radius;
        public float CenterX;
        public float CenterY;
    }

    /// <summary>
    /// The view of a screen, read from Content/fileName.json
    /// </summary>
    public class SymbolImport
    {
        static readonly Dictionary<string, V2DInstance> _Definitions = new Dictionary<string, V2DInstance>();

        public string FileName;
        public V2DInstance Root;

        public SymbolImport(string fileName)
        {
            FileName = fileName;
        }

        public void Load()
        {
            if (Root != null) return;
            using (var stream = File.OpenRead(Path.Combine("Content", FileName + ".json")))
            using (var doc = JsonDocument.Parse(stream))
            {
                var defs = new Dictionary<string, JsonElement>();
                JsonElement d;
                if (doc.RootElement.TryGetProperty("defs", out d))
                    foreach (var p in d.EnumerateObject())
                        defs[p.Name] = p.Value.Clone();
                Root = Read(doc.RootElement, defs, "_root");
            }
        }

        public static V2DInstance FindDefinition(string definitionName)
        {
            V2DInstance def;
            _Definitions.TryGetValue(definitionName ?? "", out def);
            return def;
        }

        static V2DInstance Read(JsonElement e, Dictionary<string, JsonElement> defs, string fallbackName)
        {
            var inst = new V2DInstance();
            JsonElement v;
            string defName = e.TryGetProperty("def", out v) ? v.GetString() : null;
            if (defName != null && defs.ContainsKey(defName))
                Apply(inst, defs[defName], defs);
            Apply(inst, e, defs);
            if (inst.InstanceName == null) inst.InstanceName = fallbackName;
            inst.DefinitionName = defName ?? inst.InstanceName;
            if (!_Definitions.ContainsKey(inst.DefinitionName))
                _Definitions[inst.DefinitionName] = inst;
            return inst;
        }

        static void Apply(V2DInstance inst, JsonElement e, Dictionary<string, JsonElement> defs)
        {
            foreach (var p in e.EnumerateObject())
            {
                var v = p.Value;
                switch (p.Name)
                {
                    case "name": inst.InstanceName = v.GetString(); break;
                    case "x": inst.Position.X = v.GetSingle(); break;
                    case "y": inst.Position.Y = v.GetSingle(); break;
                    case "w": inst.Size.X = v.GetSingle(); break;
                    case "h": inst.Size.Y = v.GetSingle(); break;
                    case "ox": inst.Origin.X = v.GetSingle(); break;
                    case "oy": inst.Origin.Y = v.GetSingle(); break;
                    case "scale": inst.Scale = Vector2.One * v.GetSingle(); break;
                    case "rotation": inst.Rotation = v.GetSingle(); break;
                    case "color": inst.Color = ParseColor(v.GetString()); break;
                    case "frames": inst.FrameCount = v.GetInt32(); break;
                    case "frame": inst.StartFrame = inst.EndFrame = v.GetInt32(); break;
                    case "from": inst.StartFrame = v.GetInt32(); break;
                    case "to": inst.EndFrame = v.GetInt32(); break;
                    case "anim": inst.Animated = v.GetBoolean(); break;
                    case "visible": inst.Visible = v.GetBoolean(); break;
                    case "group": inst.DepthGroup = v.GetInt32(); break;
                    case "font": inst.Font = v.GetString(); break;
                    case "text": inst.Text = v.GetString(); break;
                    case "shape": inst.Shape = v.GetString(); break;
                    case "children":
                        inst.Children = new List<V2DInstance>();
                        int n = 0;
                        foreach (var c in v.EnumerateArray())
                            inst.Children.Add(Read(c, defs, "child" + n++));
                        break;
                }
            }
        }

        static Color ParseColor(string hex)
        {
            hex = hex.TrimStart('#');
            uint rgba = Convert.ToUInt32(hex.Length == 6 ? hex + "ff" : hex, 16);
            return new Color((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
        }
    }
}
