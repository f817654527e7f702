using System.IO;
using System.Reflection;

namespace UDTools.Helpers
{
    public class FileHelpers
    {
        public static string ReadResourceFile(string resourceName)
        {
            // To get resource path, "Update Rhino.Inside.CSproj"
            // Append a new local of <EmbeddedResource Include="Forward Adapter.json" />
            // More Info here: https://learn.microsoft.com/en-us/dotnet/core/extensions/embed-resources

            var assembly = Assembly.GetExecutingAssembly();
            // This is null when no resource has this exact manifest name, and the StreamReader
            // constructor then throws.
            var stream = assembly.GetManifestResourceStream(resourceName);
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }
    }
}
