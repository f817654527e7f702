// Stand-in for the Rhino program: loads the plug-in, opens a document and runs the command line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;

namespace RhinoHost
{
    public class Host
    {
        readonly PlugIn plugIn;
        readonly List<Command> commands;

        // Usage: Rhino.exe <plug-in assembly> [model.3dm]
        public static void Main(string[] args)
        {
            var host = new Host(args[0]);
            host.Open(args.Length > 1 ? args[1] : null);
            host.Run(Console.In, Console.Out);
        }

        public Host(string plugInPath)
        {
            var assembly = Assembly.LoadFrom(plugInPath);
            var types = assembly.GetTypes().Where(t => !t.IsAbstract);
            plugIn = (PlugIn)Activator.CreateInstance(types.First(t => typeof(PlugIn).IsAssignableFrom(t)));
            commands = types.Where(t => typeof(Command).IsAssignableFrom(t)).Select(t => (Command)Activator.CreateInstance(t)).ToList();
            // The code that OnLoad returns is not checked, so the commands run even when the
            // plug-in reports a failed load; Rhino does not load such a plug-in.
            plugIn.Load();
        }

        public void Open(string path)
        {
            RhinoDoc.ActiveDoc?.Close();
            RhinoDoc.Open(path);
        }

        // Reads command lines until Exit or the end of input, then closes the document.
        public void Run(TextReader input, TextWriter output)
        {
            RhinoApp.In = input;
            RhinoApp.Out = output;
            if (RhinoDoc.ActiveDoc == null) Open(null);
            while (true)
            {
                RhinoApp.WriteLine("Command:");
                var line = RhinoApp.ReadLine();
                // Exit and the end of input close the document without asking to save changes,
                // which Rhino asks for a modified document.
                if (line == null || line.Equals("Exit", StringComparison.OrdinalIgnoreCase)) break;
                if (line.Length == 0) continue;
                try
                {
                    RunCommand(line);
                }
                catch (Exception ex)
                {
                    RhinoApp.WriteLine("Command failed: {0}", ex);
                }
            }
            RhinoDoc.ActiveDoc?.Close();
        }

        void RunCommand(string name)
        {
            if (name.Equals("Open", StringComparison.OrdinalIgnoreCase))
            {
                var path = AskPath("File to open:");
                if (path != null) Open(path);
                return;
            }
            if (name.Equals("Save", StringComparison.OrdinalIgnoreCase))
            {
                var doc = RhinoDoc.ActiveDoc;
                var path = doc.Path ?? AskPath("File to save:");
                if (path == null) return;
                plugIn.Write(doc);
                doc.Save(path);
                RhinoApp.WriteLine("Saved {0}", path);
                return;
            }
            var command = commands.FirstOrDefault(c => c.EnglishName.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (command == null)
            {
                RhinoApp.WriteLine("Unknown command: {0}", name);
                return;
            }
            RhinoApp.WriteLine("{0} finished: {1}", command.EnglishName, command.Run(RhinoDoc.ActiveDoc));
        }

        static string AskPath(string prompt)
        {
            RhinoApp.WriteLine(prompt);
            var path = RhinoApp.ReadLine();
            return string.IsNullOrEmpty(path) ? null : path;
        }
    }
}
