// Stand-in for RhinoCommon: getters that print their prompt and options and read the answer from the command line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Rhino.Input
{
    public enum GetResult
    {
        NoResult,
        Cancel,
        Nothing,
        Option,
        Number,
        Point,
        String,
        Object
    }

    public static class RhinoGet
    {
        public static Result GetString(string prompt, bool acceptNothing, ref string outputString)
        {
            var gs = new GetString();
            gs.SetCommandPrompt(prompt);
            gs.AcceptNothing(acceptNothing);
            if (gs.Get() == GetResult.String) outputString = gs.StringResult();
            return gs.CommandResult();
        }

        public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber, double lowerLimit, double upperLimit)
        {
            var gn = new GetNumber(outputNumber, lowerLimit, upperLimit);
            gn.SetCommandPrompt(prompt);
            gn.AcceptNothing(acceptNothing);
            if (gn.Get() == GetResult.Number) outputNumber = gn.Number;
            return gn.CommandResult();
        }
    }
}

namespace Rhino.Input.Custom
{
    public class OptionToggle
    {
        internal readonly string OffValue;
        internal readonly string OnValue;

        public OptionToggle(bool initialValue, string offValue, string onValue)
        {
            CurrentValue = initialValue;
            OffValue = offValue;
            OnValue = onValue;
        }

        public bool CurrentValue { get; set; }
    }

    public class CommandLineOption
    {
        internal string Name;
        internal string[] List;
        internal OptionToggle Toggle;

        public int CurrentListOptionIndex { get; internal set; }

        internal string Text()
        {
            if (Toggle != null) return Name + "=" + (Toggle.CurrentValue ? Toggle.OnValue : Toggle.OffValue);
            if (List != null) return Name + "=" + List[CurrentListOptionIndex];
            return Name;
        }
    }

    public abstract class GetBaseClass
    {
        readonly List<CommandLineOption> options = new List<CommandLineOption>();
        string prompt = "";
        bool acceptNothing;
        Result commandResult = Result.Success;
        int optionIndex = -1;

        public void SetCommandPrompt(string prompt) => this.prompt = prompt;
        public void AcceptNothing(bool enable) => acceptNothing = enable;
        /// <summary>
        /// Does nothing here, unlike RhinoCommon, where it decides whether Enter can finish a
        /// selection; in this stub GetMultiple lets Enter end a selection once the minimum count is
        /// reached, whatever is set.
        /// </summary>
        public void AcceptEnterWhenDone(bool enable) { }
        public Result CommandResult() => commandResult;
        public int OptionIndex() => optionIndex + 1;
        public CommandLineOption Option() => optionIndex >= 0 ? options[optionIndex] : null;

        public int AddOption(string englishOption) => Add(new CommandLineOption { Name = englishOption });

        public int AddOptionToggle(string englishName, ref OptionToggle toggleValue) =>
            Add(new CommandLineOption { Name = englishName, Toggle = toggleValue });

        public int AddOptionList(string englishOptionName, IEnumerable<string> listValues, int listCurrentIndex) =>
            Add(new CommandLineOption { Name = englishOptionName, List = listValues.ToArray(), CurrentListOptionIndex = listCurrentIndex });

        public int AddOptionEnumList<T>(string englishOptionName, T defaultValue) where T : struct, Enum =>
            AddOptionList(englishOptionName, Enum.GetNames(typeof(T)), Array.IndexOf(Enum.GetValues(typeof(T)), defaultValue));

        int Add(CommandLineOption option)
        {
            options.Add(option);
            return options.Count;
        }

        // Prints the prompt, reads lines until one is an answer: Enter, "!" (cancel), an option, or what parse accepts.
        protected GetResult Ask(Func<string, GetResult> parse)
        {
            while (true)
            {
                var shown = options.Count > 0 ? " ( " + string.Join(" ", options.Select(o => o.Text())) + " )" : "";
                RhinoApp.WriteLine(prompt + Default() + shown);
                var line = RhinoApp.ReadLine();
                if (line == null || line == "!")
                {
                    commandResult = Result.Cancel;
                    return GetResult.Cancel;
                }
                if (line.Length == 0 && acceptNothing) return GetResult.Nothing;
                var name = line.Split('=')[0];
                var option = options.FindIndex(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));
                if (option >= 0)
                {
                    if (SetOption(options[option], line.Contains('=') ? line.Substring(name.Length + 1) : null))
                    {
                        optionIndex = option;
                        return GetResult.Option;
                    }
                    continue;
                }
                var result = parse(line);
                if (result != GetResult.NoResult) return result;
                RhinoApp.WriteLine("Unknown input: {0}", line);
            }
        }

        protected virtual string Default() => "";

        static bool SetOption(CommandLineOption option, string value)
        {
            if (option.Toggle != null)
            {
                option.Toggle.CurrentValue = value == null ? !option.Toggle.CurrentValue
                    : string.Equals(value, option.Toggle.OnValue, StringComparison.OrdinalIgnoreCase);
                return true;
            }
            if (option.List == null) return true;
            if (value == null)
            {
                RhinoApp.WriteLine("{0} <{1}> ( {2} )", option.Name, option.List[option.CurrentListOptionIndex], string.Join(" ", option.List));
                value = RhinoApp.ReadLine() ?? "";
            }
            var index = Array.FindIndex(option.List, v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                RhinoApp.WriteLine("Unknown {0}: {1}", option.Name, value);
                return false;
            }
            option.CurrentListOptionIndex = index;
            return true;
        }
    }

    public class GetOption : GetBaseClass
    {
        public GetResult Get() => Ask(line => GetResult.NoResult);
    }

    public class GetString : GetBaseClass
    {
        string result = "";

        public GetResult Get() => Ask(line =>
        {
            result = line;
            return GetResult.String;
        });

        public string StringResult() => result;
    }

    public class GetNumber : GetBaseClass
    {
        readonly double lower;
        readonly double upper;

        /// <summary>
        /// Internal and taking the default and limits at once, unlike RhinoCommon's public
        /// parameterless GetNumber with setter methods, so in this stub only RhinoGet.GetNumber
        /// builds one.
        /// </summary>
        internal GetNumber(double defaultNumber, double lowerLimit, double upperLimit)
        {
            Number = defaultNumber;
            lower = lowerLimit;
            upper = upperLimit;
        }

        /// <summary>
        /// An internal property here, where RhinoCommon has a public Number() method.
        /// </summary>
        internal double Number { get; private set; }

        protected override string Default() => " <" + Number.ToString(CultureInfo.InvariantCulture) + ">";

        // Enter keeps the default number, as in Rhino.
        public GetResult Get() => Ask(line =>
        {
            if (line.Length == 0) return GetResult.Number;
            if (!double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out var n)) return GetResult.NoResult;
            if (n < lower || n > upper)
            {
                RhinoApp.WriteLine("Number must be between {0} and {1}.", lower, upper);
                return GetResult.NoResult;
            }
            Number = n;
            return GetResult.Number;
        });
    }

    public class GetPoint : GetBaseClass
    {
        Point3d point;

        public GetResult Get() => Ask(line =>
        {
            var parts = line.Split(',');
            var xyz = new double[3];
            if (parts.Length < 2 || parts.Length > 3) return GetResult.NoResult;
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out xyz[i])) return GetResult.NoResult;
            }
            point = new Point3d(xyz[0], xyz[1], xyz[2]);
            return GetResult.Point;
        });

        public Point3d Point() => point;
    }

    public class GetObject : GetBaseClass
    {
        readonly List<ObjRef> selected = new List<ObjRef>();

        public ObjectType GeometryFilter { get; set; }
        /// <summary>
        /// Only stored: GetObject here never reads it, whereas in RhinoCommon it clears the
        /// selection before objects are picked.
        /// </summary>
        public bool DeselectAllBeforePostSelect { get; set; }
        public int ObjectCount => selected.Count;

        /// <summary>
        /// Both do nothing here, unlike RhinoCommon, where they govern preselected objects on entry
        /// and the selection on exit; GetMultiple clears its list on each call anyway.
        /// </summary>
        public void EnableClearObjectsOnEntry(bool enable) { }
        public void EnableUnselectObjectsOnExit(bool enable) { }

        public ObjRef[] Objects() => selected.ToArray();
        public ObjRef Object(int index) => selected[index];

        public GetResult Get() => GetMultiple(1, 1);

        // Objects are picked by name or id, several to a line; Enter ends the selection.
        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            selected.Clear();
            AcceptNothing(true);
            while (true)
            {
                var result = Ask(line =>
                {
                    foreach (var token in line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var obj = RhinoDoc.ActiveDoc.Objects.FirstOrDefault(o =>
                            (o.Id.ToString() == token || o.Name == token) && Accepts(o.Geometry)
                            && !selected.Any(s => s.ObjectId == o.Id));
                        if (obj == null)
                        {
                            RhinoApp.WriteLine("No object {0} to select.", token);
                            continue;
                        }
                        selected.Add(new ObjRef(obj));
                    }
                    return GetResult.Object;
                });
                if (result != GetResult.Object) return result == GetResult.Nothing && selected.Count >= minimumNumber ? GetResult.Object : result;
                if (maximumNumber > 0 && selected.Count >= maximumNumber) return GetResult.Object;
            }
        }

        bool Accepts(GeometryBase geometry)
        {
            if (GeometryFilter == ObjectType.None || (GeometryFilter & geometry.ObjectType) != 0) return true;
            return GeometryFilter.HasFlag(ObjectType.PolysrfFilter) && geometry.HasBrepForm;
        }
    }
}
