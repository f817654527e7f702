/*
 * Serves as the Rhino plug-in and the holder of shared state for the tools. Its constructor
 * creates the calculation assumptions, the observable tables, the massing goals and the dashboard
 * server, then publishes itself through the static Instance that other classes read. On load it
 * subscribes to document open and close. Opening a document switches it to feet, starts the
 * dashboard and may offer to restore the model; closing stops the dashboard. ScenarioCurrent and
 * SiteCurrent raise PropertyChanged only when their value changes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UDTools.Connectors;
using UDTools.Models;

namespace UDTools
{
    public class UDToolsPlugin : PlugIn, INotifyPropertyChanged
    {

        // Public Properties
        public DateTime BuildDate = GetBuildDate(Assembly.GetExecutingAssembly());
        public bool Enabled = true;
        public bool DashboardEnabled = true;
        public bool ZoomToSite = true;
        public int DashboardPort = 4649;
        public string ProxyUser = Environment.UserName;
        public string ProxyPass = "";
        public int ProxyPort = 8080;
        public string ProxyUrl = "proxy.example";
        public bool UseProxy;
        public CalcAssumptions Assumptions;
        public string SiteBounds;
        public Polyline SiteBoundsGeom;
        public MassingGoals MassingGoals;

        // Internal
        private int _ScenarioCurrent = 0;
        private int _SiteCurrent = 0;


        // Private Functions
        private static DateTime GetBuildDate(Assembly assembly)
        {
            var attribute = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();

            if (attribute?.InformationalVersion != null)
            {
                var value = attribute.InformationalVersion;
                var index = value.IndexOf("+build");
                // index > 0 rejects a match at position 0, so a version that starts with +build
                // also yields the default.
                if (index > 0)
                {
                    value = value.Substring(index + "+build".Length);
                    DateTime result;
                    if (DateTime.TryParseExact(value, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result))
                    {
                        return result;
                    }
                }
            }
            return default;
        }
        /// <summary>
        /// CallerMemberName fills in the name when a property calls this without arguments. Copying
        /// the event to a local keeps the null check and the invocation on the same delegate.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
        /// <summary>
        /// Assigns and notifies only when the default equality comparer sees a difference, so
        /// setting the same value raises nothing.
        /// </summary>
        protected void SetPropertyField<T>(string propertyName, ref T field, T newValue)
        {
            if (!EqualityComparer<T>.Default.Equals(field, newValue))
            {
                field = newValue;
                OnPropertyChanged(propertyName);
            }
        }



        // Overrides
        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            // The open handler runs after the initial view update of each opened document, and
            // both handlers stay subscribed for the plug-in's lifetime.
            Rhino.RhinoDoc.EndOpenDocumentInitialViewUpdate += new EventHandler<DocumentOpenEventArgs>(OnOpenDocument);
            Rhino.RhinoDoc.CloseDocument += new EventHandler<DocumentEventArgs>(OnCloseDocument);
            return Rhino.PlugIns.LoadReturnCode.Success;
        }

        /// <summary>
        /// True only for a full save that includes user data, so exports of geometry only or of
        /// selected objects skip WriteDocument.
        /// </summary>
        protected override bool ShouldCallWriteDocument(FileWriteOptions options)
        { return options.WriteUserData && !options.WriteGeometryOnly && !options.WriteSelectedObjectsOnly; }

        /// <summary>
        /// Persists the plug-in settings through SaveSettings and writes nothing to the archive.
        /// </summary>
        protected override void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
        {
            SaveSettings();
        }

        protected override void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
        {
            return;
        }

        // Events
        private void OnCloseDocument(object sender, DocumentEventArgs e)
        {
            // Stop is called only when the server reports that it is running.
            if (DashboardServer.IsRunning())
            {
                DashboardServer.Stop();
            }
        }

        private void OnOpenDocument(object sender, DocumentEventArgs e)
        {

            var doc = e.Document;
            // Passing false switches the unit system to feet without scaling existing geometry, so
            // coordinates keep their numbers and are read as feet.
            doc.AdjustModelUnitSystem(Rhino.UnitSystem.Feet, false);

            // Start is guarded the same way, so opening another document leaves a running
            // dashboard as it is.
            if (!DashboardServer.IsRunning())
            {
                DashboardServer.Start();
            }

            // A document string named UDToolsVersion marks a model made with these tools. Only its
            // presence is checked, not its value.
            var udToolsFlag = doc.Strings.GetValue("UDToolsVersion");
            if (udToolsFlag != null)
            {
                var buttons = ShowMessageButton.YesNo;
                var icon = ShowMessageIcon.Question;
                var message = String.Format("Model created with UDTools, run RestoreModel?");
                var rc = Dialogs.ShowMessage(message, "Restore Model", buttons, icon);

                if (rc == ShowMessageResult.Yes)
                {
                    // The restore runs only on Yes; No leaves the document as it was opened.
                    UDToolsServer.RestoreModel(doc);
                    RhinoApp.WriteLine("Restored model.");
                }
            }


        }

        // Public Functions

        public void ApplyScenario()
        {
            // Recalculates the geometries and envelopes of entire site and applies selected scenario
            foreach (Site site in this.SiteTable)
            {
                site.ApplyScenario();
            }
        }

        public int ScenarioCurrent
        {
            get { return _ScenarioCurrent; }
            set { this.SetPropertyField("ScenarioCurrent", ref _ScenarioCurrent, value); }
        }
        public int SiteCurrent
        {
            get { return _SiteCurrent; }
            set { this.SetPropertyField("SiteCurrent", ref _SiteCurrent, value); }
        }

        /// <summary>
        /// Observable collections let bindings see adds and removes. BuildingExisting.AddToModel
        /// appends to BuildingTable without checking for duplicates.
        /// </summary>
        public ObservableCollection<BuildingExisting> BuildingTable { get; set; }
        public ObservableCollection<TaxLot> TaxLotTable { get; set; }
        public ObservableCollection<Scenario> ScenarioTable { get; set; }
        public ObservableCollection<Site> SiteTable { get; set; }
        public ObservableCollection<Street> StreetTable { get; set; }
        public ObservableCollection<ZoningRules> ZoneRulesTable { get; set; }
        public ObservableCollection<ZoningDistrict> ZoneTable { get; set; }
        /// <summary>
        /// Set in the constructor, so it refers to the most recently constructed plug-in and is
        /// null before any construction.
        /// </summary>
        public static UDToolsPlugin Instance { get; private set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public UDToolsPlugin()
        {
            // Assumptions, the tables and MassingGoals are all assigned before Instance is
            // published, so code reading Instance finds them non-null.
            Assumptions = new CalcAssumptions();

            BuildingTable = new ObservableCollection<BuildingExisting>();
            TaxLotTable = new ObservableCollection<TaxLot>();
            SiteTable = new ObservableCollection<Site>();
            ScenarioTable = new ObservableCollection<Scenario>();
            StreetTable = new ObservableCollection<Street>();
            ZoneRulesTable = new ObservableCollection<ZoningRules>();
            ZoneTable = new ObservableCollection<ZoningDistrict>();
            MassingGoals = new MassingGoals();
            Instance = this;

            // Server config
            string defaultUrl = Helpers.FileHelpers.ReadResourceFile("UDTools.Connectors.UDToolsServerUrl.txt");
            // A non-empty UDToolsServerUrl setting overrides the URL read from the embedded
            // resource, and an empty setting falls back to the resource.
            string configUrl = Settings.GetString("UDToolsServerUrl", "");
            UDToolsServerUrl = configUrl.Length > 0 ? configUrl : defaultUrl;

            // Start the internal web server for the HTML dashboard
            DashboardServer = new UDTools.Connectors.DashboardServer();
            DashboardServer.Initialize();
        }
        /// <summary>
        /// Serializes the plug-in's public state with null values omitted. Reference loops are
        /// skipped instead of raising an error.
        /// </summary>
        public string SerializeToJson()
        {
            var jsonSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };
            return JsonConvert.SerializeObject(this, jsonSettings);
        }
        public DashboardServer DashboardServer { get; set; }
        public string UDToolsServerUrl { get; set; }
    }
}
