using System;

namespace VelnoLin.Fundamentals.ApplicationManagement.Configuration
{
    /// <summary>
    /// One bindingRedirect entry of a configuration file: requests for the named assembly with a
    /// version from FromVersion to ToVersion (both inclusive) are redirected to TargetVersion.
    /// </summary>
    public class AssemblyBindingRedirect
    {
        public AssemblyBindingRedirect(string assemblyName, string publicKeyToken, string cultureName, Version fromVersion, Version toVersion, Version targetVersion)
        {
            AssemblyName = assemblyName;
            PublicKeyToken = publicKeyToken;
            CultureName = cultureName;
            FromVersion = fromVersion;
            ToVersion = toVersion;
            TargetVersion = targetVersion;
        }

        public string AssemblyName { get; }

        /// <summary>
        /// Hex text of the token as written in the configuration; "null" for an unsigned assembly.
        /// </summary>
        public string PublicKeyToken { get; }

        public string CultureName { get; }

        public Version FromVersion { get; }

        public Version ToVersion { get; }

        public Version TargetVersion { get; }
    }
}
