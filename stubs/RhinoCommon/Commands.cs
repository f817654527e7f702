// Stand-in for RhinoCommon: commands and the plug-in base class, loaded by the Rhino host stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Rhino.FileIO;

namespace Rhino.Commands
{
    public enum Result
    {
        Success = 0,
        Cancel = 1,
        Nothing = 2,
        Failure = 3
    }

    public enum RunMode
    {
        Interactive = 0
    }

    public abstract class Command
    {
        public abstract string EnglishName { get; }

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        /// <summary>
        /// Commands always run with RunMode.Interactive here; Rhino passes Scripted when a script
        /// runs them.
        /// </summary>
        internal Result Run(RhinoDoc doc) => RunCommand(doc, RunMode.Interactive);
    }
}

namespace Rhino.PlugIns
{
    public enum LoadReturnCode
    {
        Success = 1
    }

    public abstract class PlugIn
    {
        protected PlugIn()
        {
            var values = File.Exists(SettingsPath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(SettingsPath))
                : new Dictionary<string, string>();
            Settings = new PersistentSettings(values);
        }

        // Plug-in settings live in a file under the user's application-data folder.
        string SettingsPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Rhino", GetType().Assembly.GetName().Name + ".settings.json");

        public PersistentSettings Settings { get; }

        public string Version => GetType().Assembly.GetName().Version.ToString();

        public void SaveSettings()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
            File.WriteAllText(SettingsPath, JsonConvert.SerializeObject(Settings.Values));
        }

        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

        protected virtual bool ShouldCallWriteDocument(FileWriteOptions options) => false;

        protected virtual void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
        {
        }

        protected virtual void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
        {
        }

        internal LoadReturnCode Load()
        {
            string message = "";
            return OnLoad(ref message);
        }

        // Called by the host when it saves a document.
        internal void Write(RhinoDoc doc)
        {
            var options = new FileWriteOptions { WriteUserData = true };
            // The archive passed on has no members, so plug-in data never reaches the saved file,
            // as it would in Rhino.
            if (ShouldCallWriteDocument(options)) WriteDocument(doc, new BinaryArchiveWriter(), options);
        }
    }
}
