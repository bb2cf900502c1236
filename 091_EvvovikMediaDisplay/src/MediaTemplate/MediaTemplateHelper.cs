/*
 * Shares one fixed set of anatomic region names between media template modules; the class is
 * abstract, so the set is read through the type name.
 */
namespace Evvovik.MediaDisplay.MediaTemplate;

using System.Collections.Generic;
using VelnoLin.Tools.Types;

/// <summary>
/// Helper class to share logic and data between media template modules.
/// </summary>
public abstract class MediaTemplateHelper
{
    /// <summary>
    /// Eight regions: the anterior, left posterior and right posterior regions of both maxilla and
    /// mandible, plus the left and right bitewing.
    /// </summary>
    public static readonly IEnumerable<AnatomicRegionName> NonNumericAnatomicRegions = new[]
    {
        AnatomicRegionName.MaxillaAnterior,
        AnatomicRegionName.MaxillaLeftPosterior,
        AnatomicRegionName.MaxillaRightPosterior,
        AnatomicRegionName.MandibleAnterior,
        AnatomicRegionName.MandibleLeftPosterior,
        AnatomicRegionName.MandibleRightPosterior,
        AnatomicRegionName.BitewingLeft,
        AnatomicRegionName.BitewingRight
    };
}
