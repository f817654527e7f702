using System;
using System.Collections.Generic;
using WebSocketSharp;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.FileIO;
using Rhino.Display;
using Rhino.UI;
using UDTools.Connectors;

using Newtonsoft.Json;

namespace UDTools.Commands
{
    /// <summary>
    /// Command to pull site model from UD Tools API
    /// </summary>
    public class UDImportServerModel : Command
    {
        /// <summary>
        /// Users type UDImportModel, not the class name.
        /// </summary>
        public override string EnglishName => "UDImportModel";

        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UDToolsPlugin uDToolsPlugin = UDToolsPlugin.Instance;

            // geometry limiting parameters
            List<string> layerTypes = new List<string>();
            bool flatten_terrain = false;

            byte[] modelBytes = new byte[] { };

            GetOption geometryModeOption = new GetOption();
            geometryModeOption.SetCommandPrompt("Select import mode:");
            geometryModeOption.AcceptNothing(true);

            //The way rhinocommon does getoption is really wierd -- the getoption object keeps track of the option it's 
            //given, unless you ask it to create its own options, at which point you can enact your change and re-request
            //the get until an acceptable input comes along...

            string[] geometryModes = new string[] { "MapOnly", "NoGround", "Full" };
            int currentGeometryMode = 0;
            int geometryModeIdx = geometryModeOption.AddOptionList("Geometry", geometryModes, currentGeometryMode);

            // Same pattern as the other commands: option picks re-prompt, and Enter keeps the
            // current mode.
            while (true)
            {
                GetResult res = geometryModeOption.Get();
                if (geometryModeOption.CommandResult() != Result.Success)
                    return geometryModeOption.CommandResult();
                if (res == GetResult.Option)
                {
                    if (geometryModeOption.OptionIndex() == geometryModeIdx)
                    {
                        currentGeometryMode = geometryModeOption.Option().CurrentListOptionIndex;
                    }
                    continue;
                }
                break;
            }

            //MapOnly, NoGround, Full
            //MapOnly: excludes existing buildings and ground
            //NoGround: excludes ground and flattens terrain
            //Full: excludes "none"
            if (currentGeometryMode == 0)
            {
                layerTypes.Add("existingbuilding");
                layerTypes.Add("ground");
            }
            else if (currentGeometryMode == 1)
            {
                layerTypes.Add("ground");
                flatten_terrain = true;
            }
            else if (currentGeometryMode == 2)
            {
                layerTypes.Add("none");
            }

            // For example, MapOnly gives "existingbuilding,ground".
            string layerTypeString = String.Join(",", layerTypes);
            // bool.ToString() sends "True" or "False" with a capital letter, unlike the lowercase
            // value UDDownloadModel sends.
            string jsonText = JsonConvert.SerializeObject(new Dictionary<string, string>()
            {
                { "bounds", string.Format("SRID=2263;{0}", uDToolsPlugin.SiteBounds) },
                { "exclude", layerTypeString },
                { "flatten", flatten_terrain.ToString() }
            });

            string response = UDToolsServer.PostRequest("/model", jsonText, "");

            try
            {
                // A null response object or null data keeps modelBytes empty. Only
                // JsonReaderException is caught.
                var deserializedResponse = JsonConvert.DeserializeObject<SiteModelResponse>(response);
                modelBytes = deserializedResponse?.data ?? modelBytes;
            }
            catch (JsonReaderException ex)
            {
                // A soft error message to warn that the site model was not 
                // fully imported
                RhinoApp.WriteLine("Invalid Model: {0}", ex.Message);
            }

            // Parse through the site-model
            //  Since the API is reliant on 3dm as a standard for other services, you can 
            // directly convert the bytes from the API into 3dms without analyzing.
            // 
            //  Once the *.3dm is downloaded, a dialog will prompt user to save location

            File3dm file3Dm = File3dm.FromByteArray(modelBytes);
            // The command ends before the save dialog when no 3dm can be built from the bytes.
            if (file3Dm == null)
                return Result.Failure;

            // Open file dialog to save to disk
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = ".3dm";
            if (!saveFileDialog.ShowSaveDialog())
                return Result.Cancel;

            string filepath = saveFileDialog.FileName;
            file3Dm.Write(filepath, new File3dmWriteOptions());

            RhinoApp.WriteLine("Downloaded site model and saved to {0}", filepath);

            return Result.Success;
        }


    }
}
