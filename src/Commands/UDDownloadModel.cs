/*
 * Downloads a site model from the server for the plugin's current SiteBounds and saves it as a 3dm
 * file the user chooses. A command-line geometry mode sets the excluded layer types and a flatten
 * flag, which are sent as a JSON payload with the bounds. The response's byte data is loaded as a
 * File3dm before the save dialog opens, so an unusable response ends the command without asking
 * for a path.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using UDTools.Connectors;
using Newtonsoft.Json;
using Rhino.UI;
using Rhino.FileIO;

namespace UDTools.Commands
{
    public class UDDownloadModel : Command
    {
        public override string EnglishName => "UDDownloadModel";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UDToolsPlugin p = UDToolsPlugin.Instance;

            List<string> excludeTypes = new List<string>();
            bool isFlatten = false;

            byte[] data = new byte[0];

            // Check and handle the 3dm geometry creation options
            GetOption go = new GetOption();
            go.SetCommandPrompt("Model mode:");
            go.AcceptNothing(true);

            List<string> modelModes = new List<string> { "MapOnly", "NoGround", "Full" };
            int modelModeIndex = 0;
            int modelModeIndexOption = go.AddOptionList("Geometry", modelModes, modelModeIndex);
            while (true)
            {
                var get_rc = go.Get();
                if (go.CommandResult() != Result.Success)
                    return go.CommandResult();

                if (get_rc == GetResult.Option)
                {
                    if (go.OptionIndex() == modelModeIndexOption)
                    {
                        modelModeIndex = go.Option().CurrentListOptionIndex;
                    }
                    continue;
                }

                break;
            }

            // Mode index to request mapping: MapOnly sends exclude "existingbuilding,ground" with
            // flatten "false"; NoGround sends "ground" with flatten "true"; Full sends the literal
            // "none".
            if (modelModeIndex == 0)
            {
                excludeTypes.Add("existingbuilding");
                excludeTypes.Add("ground");
            }
            else if (modelModeIndex == 1)
            {
                excludeTypes.Add("ground");
                isFlatten = true;
            }
            else if (modelModeIndex == 2)
            {
                excludeTypes.Add("none");
            }

            string exclude = string.Join(",", excludeTypes);

            var serializeDict = new Dictionary<string, string>();
            // The bounds string is prefixed with a fixed SRID tag in the form "SRID=n;geometry".
            serializeDict["bounds"] = $"SRID=2263;{p.SiteBounds}";
            serializeDict["exclude"] = exclude;
            // bool.ToString gives "True" or "False", lowered here to "true" or "false", and still
            // sent as a JSON string.
            serializeDict["flatten"] = isFlatten.ToString().ToLower();
            var serializePayload = JsonConvert.SerializeObject(serializeDict);
            var response = UDToolsServer.PostRequest("/model", serializePayload);
            try
            {
                // A null response object or null data keeps the empty array. Malformed JSON is
                // logged, and execution continues with the same empty array.
                data = JsonConvert.DeserializeObject<SiteModelResponse>(response)?.data ?? data;
            }
            catch (JsonReaderException ex)
            {
                RhinoApp.WriteLine($"Invalid Model: {ex.Message}");
            }

            // A null file ends the command with Failure before any save dialog is shown.
            var file = File3dm.FromByteArray(data);
            if (file == null)
                return Result.Failure;

            // Save model to file ...
            SaveFileDialog saveDg = new SaveFileDialog
            {
                DefaultExt = ".3dm"
            };

            if (!saveDg.ShowSaveDialog())
                return Result.Cancel;

            string path = saveDg.FileName;

            // Writes with default write options to whatever path the dialog returned.
            file.Write(path, new File3dmWriteOptions());
            RhinoApp.WriteLine("Downloaded site model and saved to {0}", path);

            return Result.Success;

        }
    }
}
