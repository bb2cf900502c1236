/*
 * Turns finding DTOs into FindingInfo objects and merges a set of findings into one diagnosis
 * string, falling back to SlidaField.defaultValue when there is nothing to show.
 */
namespace Evvovik.Sidexis.SlidaCore.Findigs;

using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Types;
using SlidaCore.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Extensions;

public static class SlidaFindingExtensions
{
    public static string GetSlidaCompliantFindingDiagnosis(this IEnumerable<FindingInfo> findings)
    {
        if (findings == null)
        {
            return SlidaField.defaultValue;
        }
        
        // Each finding becomes its regions, each followed by ';', then a space and the
        // description: regions A and B with description x give 'A;B; x'. An empty region list
        // leaves a leading space, and blank results are dropped.
        var fullDescription = findings
            .Select(x => x.ClassicRegions != null ? string.Join(string.Empty, x.ClassicRegions.Select(r => $"{r};")) + " " + x.Description : x.Description)
            .Where(x => false == string.IsNullOrWhiteSpace(x));

        // Entries are joined with '|' and newlines become spaces, keeping the result on one line
        // before TryLimitAndFillRight applies the 4999 limit.
        var retVal = string.Join("|", fullDescription)
            .Replace(System.Environment.NewLine, " ")
            .Trim().TryLimitAndFillRight(4999, 3, '.') ?? SlidaField.defaultValue;

        return retVal;
    }

    /// <summary>
    /// Converts <see cref="FindingDto"/>s to <see cref="FindingInfo"/>s
    /// </summary>
    public static IEnumerable<FindingInfo> ToFindingInfo(this IEnumerable<FindingDto> findings)
    {
        return findings.Select(ToFindingInfo).ToArray();
    }
        
    /// <summary>
    /// Converts a <see cref="FindingDto"/> to a <see cref="FindingInfo"/>
    /// </summary>
    public static FindingInfo ToFindingInfo(this FindingDto finding)
    {
        Assertion.NotNull(finding, "finding");

        var anatomicRegions = new ClassicRegionCollection();
        // A blank AnatomicRegions leaves an empty, not null, collection, so the diagnosis takes
        // its regions branch.
        if (false == string.IsNullOrWhiteSpace(finding.AnatomicRegions))
        {
            anatomicRegions.AddRange(ClassicRegionCollection.SafeDeserialize(finding.AnatomicRegions));
        }

        return new FindingInfo
               {
                   Description    = finding.Description,
                   ClassicRegions = anatomicRegions,
               };
    }
}
