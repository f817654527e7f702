// Stand-in for RhinoCommon: the application's command line output and input, read by the Rhino host stand-in.
using System;
using System.IO;

namespace Rhino
{
    public static class RhinoApp
    {
        internal static TextWriter Out = Console.Out;
        internal static TextReader In = Console.In;
        static readonly object outLock = new object();

        public static void WriteLine(string message)
        {
            lock (outLock)
            {
                Out.WriteLine(message);
                Out.Flush();
            }
        }

        public static void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(format, args));
        }

        // One line typed at the command line; null when the input has ended.
        internal static string ReadLine()
        {
            var line = In.ReadLine();
            return line?.Trim();
        }
    }

    /// <summary>
    /// Only Feet here; RhinoCommon's UnitSystem defines every unit.
    /// </summary>
    public enum UnitSystem
    {
        Feet = 9
    }
}
