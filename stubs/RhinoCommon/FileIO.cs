// Stand-in for RhinoCommon: the stand-in's .3dm file, one plain JSON document (not Rhino's format).
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.FileIO
{
    public class File3dmWriteOptions
    {
    }

    public class FileWriteOptions
    {
        public bool WriteUserData { get; set; }
        public bool WriteGeometryOnly { get; set; }
        public bool WriteSelectedObjectsOnly { get; set; }
    }

    public class FileReadOptions
    {
    }

    public class BinaryArchiveWriter
    {
    }

    public class BinaryArchiveReader
    {
    }

    public class File3dm
    {
        readonly JObject json;

        File3dm(JObject json)
        {
            this.json = json;
        }

        public static File3dm FromByteArray(byte[] bytes)
        {
            try
            {
                return new File3dm(JObject.Parse(Encoding.UTF8.GetString(bytes)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static File3dm Read(string path)
        {
            return new File3dm(JObject.Parse(File.ReadAllText(path)));
        }

        /// <summary>
        /// The options are ignored and true is always returned; a failed write throws instead of
        /// giving false as in RhinoCommon.
        /// </summary>
        public bool Write(string path, File3dmWriteOptions options)
        {
            File.WriteAllText(path, json.ToString());
            return true;
        }

        internal void CopyTo(RhinoDoc doc)
        {
            foreach (var s in (JObject)json["strings"] ?? new JObject())
            {
                doc.Strings.Values[s.Key] = (string)s.Value;
            }
            foreach (var l in json["layers"] ?? new JArray())
            {
                doc.Layers.FindOrAdd((string)l["path"]).Color = ColorTranslator.FromHtml((string)l["color"]);
            }
            foreach (var o in json["objects"] ?? new JArray())
            {
                var layer = doc.Layers.FindOrAdd((string)o["layer"]);
                var attributes = new ObjectAttributes { LayerIndex = layer.Index, Name = (string)o["name"] };
                doc.Objects.Insert(Guid.Parse((string)o["id"]), GeometryJson.Read((JObject)o["geometry"]), attributes);
            }
        }

        /// <summary>
        /// Layer visibility, lock state and color alpha are not written, so a reloaded layer comes
        /// back visible, unlocked and opaque, whereas a real .3dm keeps them.
        /// </summary>
        internal static File3dm FromDoc(RhinoDoc doc)
        {
            return new File3dm(new JObject
            {
                ["strings"] = JObject.FromObject(doc.Strings.Values),
                ["layers"] = new JArray(doc.Layers.Select(l => new JObject
                {
                    ["path"] = l.FullPath,
                    ["color"] = ColorTranslator.ToHtml(Color.FromArgb(l.Color.R, l.Color.G, l.Color.B))
                })),
                ["objects"] = new JArray(doc.Objects.Select(o => new JObject
                {
                    ["id"] = o.Id.ToString(),
                    ["name"] = o.Name,
                    ["layer"] = doc.Layers[o.Attributes.LayerIndex].FullPath,
                    ["geometry"] = GeometryJson.Write(o.Geometry)
                }))
            });
        }
    }
}
