/*
 * Reads the two custom assembly attributes into static properties that hide ApplicationInfo's
 * same-named members, so callers of this type get the extended values.
 */
namespace Evvovik.Sidexis.Business.Common.AssemblyAttributes;

using System;
using VelnoLin.Tools;

public class ExtendedApplicationInfo : ApplicationInfo
{
    #region Properties
    /// <summary>
    /// Set once during static initialization, passing string.Empty as the fallback value to
    /// GetApplicationAttributes.
    /// </summary>
    public static new string VersionForAboutDialog { get; private set; } = GetApplicationAttributes<AssemblyExtendedFileVersionAttribute, string>(attribute => attribute.Version, string.Empty);

    public static new string ProductForAboutDialog { get; private set; } = GetApplicationAttributes<AssemblyDisplayProductAttribute, string>(attribute => attribute.Product, string.Empty);
    #endregion
}
