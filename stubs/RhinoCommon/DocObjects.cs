// Stand-in for RhinoCommon: layers, objects and references to them.
using System;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class Layer
    {
        public Layer()
        {
            Id = Guid.NewGuid();
            IsVisible = true;
            Color = Color.Black;
            Index = -1;
        }

        public string Name { get; set; }
        public Guid Id { get; internal set; }
        public Guid ParentLayerId { get; set; }
        public int Index { get; internal set; }
        public string FullPath { get; internal set; }
        public bool IsLocked { get; set; }
        public bool IsVisible { get; set; }
        public Color Color { get; set; }

        public Layer[] GetChildren()
        {
            var children = RhinoDoc.ActiveDoc.Layers.Where(l => l.ParentLayerId == Id).ToArray();
            return children.Length > 0 ? children : null;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class ObjectAttributes
    {
        public int LayerIndex { get; set; }
        public string Name { get; set; }
    }

    public class RhinoObject
    {
        internal RhinoObject(Guid id, GeometryBase geometry, ObjectAttributes attributes)
        {
            Id = id;
            Geometry = geometry;
            Attributes = attributes;
        }

        public Guid Id { get; }
        public GeometryBase Geometry { get; }
        public ObjectAttributes Attributes { get; }
        public string Name => Attributes.Name;
    }

    public class ObjRef
    {
        public ObjRef(Guid id)
        {
            ObjectId = id;
        }

        /// <summary>
        /// The document is ignored here; Object() looks the id up in whichever document is active.
        /// </summary>
        public ObjRef(RhinoDoc doc, Guid id) : this(id)
        {
        }

        public ObjRef(RhinoObject obj) : this(obj.Id)
        {
        }

        public Guid ObjectId { get; }

        public RhinoObject Object()
        {
            return RhinoDoc.ActiveDoc?.Objects.Find(ObjectId);
        }

        public Curve Curve()
        {
            return Object()?.Geometry as Curve;
        }
    }

    public class RhinoObjectEventArgs : EventArgs
    {
    }

    public class RhinoDeselectAllObjectsEventArgs : EventArgs
    {
    }

    public class RhinoModifyObjectAttributesEventArgs : EventArgs
    {
    }
}

namespace Rhino.DocObjects.Tables
{
    using System.Collections;
    using System.Collections.Generic;
    using Rhino.Display;

    public class LayerTable : IEnumerable<Layer>
    {
        readonly List<Layer> layers = new List<Layer>();

        internal LayerTable(RhinoDoc doc)
        {
        }

        public Layer this[int index] => layers[index];

        public Layer FindIndex(int index)
        {
            return index >= 0 && index < layers.Count ? layers[index] : null;
        }

        public int FindByFullPath(string layerPath, int notFoundReturnValue)
        {
            var layer = layers.FirstOrDefault(l => l.FullPath == layerPath);
            return layer != null ? layer.Index : notFoundReturnValue;
        }

        /// <summary>
        /// Names are not checked here, so an empty or duplicate name is added with a new index,
        /// where RhinoCommon's Add returns -1.
        /// </summary>
        public int Add(Layer layer)
        {
            var parent = layers.FirstOrDefault(l => l.Id == layer.ParentLayerId);
            layer.FullPath = parent != null ? parent.FullPath + "::" + layer.Name : layer.Name;
            layer.Index = layers.Count;
            layers.Add(layer);
            return layer.Index;
        }

        // Finds or creates the layer at a full path, with its parents.
        internal Layer FindOrAdd(string fullPath)
        {
            Layer parent = null;
            foreach (var name in fullPath.Split(new[] { "::" }, StringSplitOptions.None))
            {
                var path = parent == null ? name : parent.FullPath + "::" + name;
                var index = FindByFullPath(path, -1);
                parent = index >= 0 ? layers[index] : layers[Add(new Layer { Name = name, ParentLayerId = parent?.Id ?? Guid.Empty })];
            }
            return parent;
        }

        public IEnumerator<Layer> GetEnumerator() => layers.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly RhinoDoc doc;
        readonly List<RhinoObject> objects = new List<RhinoObject>();

        internal ObjectTable(RhinoDoc doc)
        {
            this.doc = doc;
        }

        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            // The geometry object is kept as given, not copied, so later changes to it show in the
            // document, unlike RhinoCommon, which adds a copy; the attributes are copied.
            var obj = Insert(Guid.NewGuid(), geometry, attributes);
            doc.RaiseAddObject();
            return obj.Id;
        }

        internal RhinoObject Insert(Guid id, GeometryBase geometry, ObjectAttributes attributes)
        {
            var obj = new RhinoObject(id, geometry, new ObjectAttributes { LayerIndex = attributes.LayerIndex, Name = attributes.Name });
            objects.Add(obj);
            return obj;
        }

        public RhinoObject Find(Guid id)
        {
            return objects.FirstOrDefault(o => o.Id == id);
        }

        public RhinoObject[] FindByLayer(Layer layer)
        {
            return objects.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();
        }

        /// <summary>
        /// Always returns 0 here, while RhinoCommon returns how many objects were unselected.
        /// </summary>
        public int UnselectAll()
        {
            doc.RaiseDeselectAll();
            return 0;
        }

        public IEnumerator<RhinoObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class StringTable
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public string GetValue(string key)
        {
            return Values.TryGetValue(key, out var value) ? value : null;
        }
    }

    public class ViewTable : IEnumerable<RhinoView>
    {
        readonly List<RhinoView> views = new List<RhinoView> { new RhinoView() };

        public void Redraw()
        {
            foreach (var view in views)
            {
                view.Draw();
            }
        }

        public IEnumerator<RhinoView> GetEnumerator() => views.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
