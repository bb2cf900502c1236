using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Evvovik.Sidexis.Security.Authentication
{
    /// <summary>
    /// Reads JSON files embedded in this assembly, named by their path in the project
    /// (e.g. @"Authentication\RolesPermissionsMapping.json").
    /// </summary>
    internal static class JsonResourceReader
    {
        public static T GetContentFromEmbeddedResource<T>(string relativePath)
        {
            var assembly = typeof(JsonResourceReader).Assembly;
            // Manifest names use dots for folders, so
            // @"Authentication\RolesPermissionsMapping.json" becomes
            // ".Authentication.RolesPermissionsMapping.json". The leading dot stops "Mapping.json"
            // from matching that name.
            var suffix = "." + relativePath.Replace('\\', '.').Replace('/', '.');
            // The match ignores case. If several resources end with the suffix, the first one
            // listed wins.
            var resourceName = assembly.GetManifestResourceNames()
                .FirstOrDefault(name => name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
            if (resourceName == null)
            {
                throw new InvalidOperationException($"The embedded resource '{relativePath}' does not exist.");
            }

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }
    }
}
