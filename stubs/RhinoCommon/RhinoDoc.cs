// Stand-in for RhinoCommon: the document, its tables and events, read from and written to the stand-in's .3dm files.
using System;
using System.IO;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;

namespace Rhino
{
    public class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs(RhinoDoc doc)
        {
            Document = doc;
        }

        public RhinoDoc Document { get; }
    }

    public class DocumentOpenEventArgs : DocumentEventArgs
    {
        internal DocumentOpenEventArgs(RhinoDoc doc) : base(doc)
        {
        }
    }

    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; private set; }

        public static event EventHandler<DocumentOpenEventArgs> EndOpenDocumentInitialViewUpdate;
        public static event EventHandler<DocumentEventArgs> CloseDocument;
        public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;
        public static event EventHandler<RhinoObjectEventArgs> AddRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;
        public static event EventHandler<RhinoModifyObjectAttributesEventArgs> ModifyObjectAttributes;

        RhinoDoc()
        {
            Layers = new LayerTable(this);
            Objects = new ObjectTable(this);
            Strings = new StringTable();
            Views = new ViewTable();
        }

        public LayerTable Layers { get; }
        public ObjectTable Objects { get; }
        public StringTable Strings { get; }
        public ViewTable Views { get; }
        public string Path { get; internal set; }
        /// <summary>
        /// Fixed at 0.01 here, unlike RhinoCommon, where the tolerance comes from the document's
        /// settings and can be set.
        /// </summary>
        public double ModelAbsoluteTolerance => 0.01;

        /// <summary>
        /// Only prints the new unit system and returns true here, ignoring scale; RhinoCommon
        /// changes the document's units and, when scale is true, scales its geometry.
        /// </summary>
        public bool AdjustModelUnitSystem(UnitSystem newUnitSystem, bool scale)
        {
            RhinoApp.WriteLine("Model units set to {0}.", newUnitSystem);
            return true;
        }

        // Rhino catches and prints an exception thrown by an event handler.
        internal static void Raise<T>(EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            if (handler == null) return;
            foreach (EventHandler<T> h in handler.GetInvocationList())
            {
                try
                {
                    h(sender, args);
                }
                catch (Exception ex)
                {
                    RhinoApp.WriteLine("Error in event handler: {0}", ex);
                }
            }
        }

        internal void RaiseAddObject() => Raise(AddRhinoObject, this, new RhinoObjectEventArgs());
        internal void RaiseDeselectAll() => Raise(DeselectAllObjects, this, new RhinoDeselectAllObjectsEventArgs());

        // Opens the document at path, or a new empty one when path is null, and raises the open events.
        internal static RhinoDoc Open(string path)
        {
            var doc = new RhinoDoc();
            if (path != null)
            {
                File3dm.Read(path).CopyTo(doc);
                doc.Path = System.IO.Path.GetFullPath(path);
            }
            ActiveDoc = doc;
            Raise(EndOpenDocumentInitialViewUpdate, null, new DocumentOpenEventArgs(doc));
            return doc;
        }

        internal void Save(string path)
        {
            File3dm.FromDoc(this).Write(path, new File3dmWriteOptions());
            Path = System.IO.Path.GetFullPath(path);
        }

        internal void Close()
        {
            Raise(CloseDocument, null, new DocumentEventArgs(this));
            if (ActiveDoc == this) ActiveDoc = null;
        }
    }

    public class PersistentSettings
    {
        readonly System.Collections.Generic.Dictionary<string, string> values;

        internal PersistentSettings(System.Collections.Generic.Dictionary<string, string> values)
        {
            this.values = values;
        }

        internal System.Collections.Generic.Dictionary<string, string> Values => values;

        public string GetString(string key)
        {
            return values[key];
        }

        public string GetString(string key, string defaultValue)
        {
            return values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public void SetString(string key, string value)
        {
            values[key] = value;
        }
    }
}
