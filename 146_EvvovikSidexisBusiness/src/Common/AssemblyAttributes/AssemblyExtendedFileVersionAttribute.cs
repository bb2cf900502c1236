/*
 * Assembly-level attribute holding a version string that ExtendedApplicationInfo reads to fill
 * VersionForAboutDialog.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.AssemblyAttributes;

[AttributeUsage(AttributeTargets.Assembly)]
public class AssemblyExtendedFileVersionAttribute : Attribute
{
    #region Properties
    public string Version { get; private set; }
    #endregion

    #region Constructor
    /// <summary>
    /// The string is kept as given, without parsing or validation.
    /// </summary>
    public AssemblyExtendedFileVersionAttribute(string version)
    {
        Version = version;
    }
    #endregion
}
