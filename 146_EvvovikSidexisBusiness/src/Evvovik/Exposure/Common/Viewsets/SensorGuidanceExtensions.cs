/*
 * Chooses a sensor guidance picture for an X-ray sensor from its orientation, holder system and
 * the anatomic regions of the exposure, and loads it from disk. The static constructor builds
 * twelve rule delegates, one per picture. Each rule returns a file name from the holder system's
 * provider when the orientation fits and the regions contain at least one of the picture's regions
 * and none outside it. TryGetSensorGuidanceFileName walks the rules by index and keeps the first
 * non-blank name, and TryGetSensorGuidance then loads that file through TryGetImage.
 */
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.Viewsets.SensorGuidance;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using static VelnoLin.Tools.Types.AnatomicRegionName;

namespace Evvovik.Exposure.Common.Viewsets
{
    public static class SensorGuidanceExtensions
    {
        /// <summary>
        /// Every value of AnatomicRegionName, used as the full set from which each picture's
        /// exclusion list is taken.
        /// </summary>
        private static readonly List<AnatomicRegionName> _anatomicRegionNames;
        /// <summary>
        /// Rule delegates, each giving a file name for a match or null otherwise.
        /// </summary>
        private static readonly HashSet<Func<IReadOnlyCollection<IAnatomicRegion>, SensorOrientation, HolderSystemFileNameProvider, string>> _conditionsToEvaluate;

        static SensorGuidanceExtensions()
        {
            _anatomicRegionNames = Enum.GetValues(typeof(AnatomicRegionName)).Cast<AnatomicRegionName>().ToList();

            // Each picture's regions: its jaw region and the teeth (FDI) of its jaw, side and segment, grouped as the
            // viewset template orients its boxes (front teeth upright, back teeth across).
            var maxillaryAnteriorLeft = new[] { MaxillaAnterior, Tooth21, Tooth22, Tooth23, Tooth61, Tooth62 };
            var maxillaryAnteriorRight = new[] { MaxillaAnterior, Tooth11, Tooth12, Tooth13, Tooth51, Tooth52 };
            // Besides the permanent teeth, each group also lists the primary teeth of the same
            // quadrant (FDI quadrants 5 to 8).
            var maxillaryPosteriorLeft = new[] { MaxillaLeftPosterior, Tooth24, Tooth25, Tooth26, Tooth27, Tooth28, Tooth63, Tooth64, Tooth65 };
            var maxillaryPosteriorRight = new[] { MaxillaRightPosterior, Tooth14, Tooth15, Tooth16, Tooth17, Tooth18, Tooth53, Tooth54, Tooth55 };
            var mandibularAnteriorLeft = new[] { MandibleAnterior, Tooth31, Tooth32, Tooth33, Tooth71, Tooth72 };
            var mandibularAnteriorRight = new[] { MandibleAnterior, Tooth41, Tooth42, Tooth43, Tooth81, Tooth82 };
            var mandibularPeriapicalLeft = new[] { MandibleLeftPosterior, Tooth34, Tooth35, Tooth36, Tooth37, Tooth38, Tooth73, Tooth74, Tooth75 };
            var mandibularPeriapicalRight = new[] { MandibleRightPosterior, Tooth44, Tooth45, Tooth46, Tooth47, Tooth48, Tooth83, Tooth84, Tooth85 };
            // A bitewing takes the back teeth of both jaws of its side.
            var bitewingLeft = maxillaryPosteriorLeft.Concat(mandibularPeriapicalLeft).Concat(new[] { BitewingLeft }).ToArray();
            // Because of this, bitewing groups hold both posterior jaw regions as well as the
            // bitewing region itself.
            var bitewingRight = maxillaryPosteriorRight.Concat(mandibularPeriapicalRight).Concat(new[] { BitewingRight }).ToArray();

            // The exclusion list is rebuilt from the full enum on every call of the returned
            // delegate. Example: vertical with regions {Tooth21, Tooth11} fails the anterior-left
            // rule because Tooth11 lies outside it, and fails the anterior-right rule because
            // Tooth21 does.
            Func<IReadOnlyCollection<IAnatomicRegion>, SensorOrientation, HolderSystemFileNameProvider, string> Picture(
                Func<SensorOrientation, bool> orientationFits, AnatomicRegionName[] regionNames, Func<HolderSystemFileNameProvider, string> fileName)
            {
                // The regions fit when they hold one of the picture's regions and no other.
                return (anatomicRegions, sensorOrientation, provider) => orientationFits(sensorOrientation)
                    && ContainsAnatomicRegions(anatomicRegions, regionNames) && !ContainsAnatomicRegions(anatomicRegions, GetExclusionList(regionNames))
                        ? fileName(provider)
                        : null;
            }

            // Only these two values count as vertical and only the next two as horizontal; any
            // other value matches no rule.
            bool IsVertical(SensorOrientation sensorOrientation) => sensorOrientation == SensorOrientation.VerticalBottom || sensorOrientation == SensorOrientation.VerticalTop;
            bool IsHorizontal(SensorOrientation sensorOrientation) => sensorOrientation == SensorOrientation.HorizontalLeft || sensorOrientation == SensorOrientation.HorizontalRight;

            // The one-jaw pictures come first, so back teeth of one jaw get their periapical picture and not the bitewing.
            _conditionsToEvaluate = new HashSet<Func<IReadOnlyCollection<IAnatomicRegion>, SensorOrientation, HolderSystemFileNameProvider, string>>
            {
                Picture(IsVertical, maxillaryAnteriorLeft, provider => provider.SensorMaxillaryAnteriorLeftImageFileName),
                Picture(IsVertical, maxillaryAnteriorRight, provider => provider.SensorMaxillaryAnteriorRightImageFileName),
                Picture(IsHorizontal, maxillaryPosteriorLeft, provider => provider.SensorMaxillaryPosteriorLeftImageFileName),
                Picture(IsHorizontal, maxillaryPosteriorRight, provider => provider.SensorMaxillaryPosteriorRightImageFileName),
                Picture(IsVertical, mandibularAnteriorLeft, provider => provider.SensorMandibularAnteriorLeftImageFileName),
                Picture(IsVertical, mandibularAnteriorRight, provider => provider.SensorMandibularAnteriorRightImageFileName),
                Picture(IsHorizontal, mandibularPeriapicalLeft, provider => provider.SensorMandibularPeriapicalLeftImageFileName),
                Picture(IsHorizontal, mandibularPeriapicalRight, provider => provider.SensorMandibularPeriapicalRightImageFileName),
                Picture(IsHorizontal, bitewingLeft, provider => provider.SensorHorizontalBitewingLeftImageFileName),
                Picture(IsHorizontal, bitewingRight, provider => provider.SensorHorizontalBitewingRightImageFileName),
                Picture(IsVertical, bitewingLeft, provider => provider.SensorVerticalBitewingLeftImageFileName),
                Picture(IsVertical, bitewingRight, provider => provider.SensorVerticalBitewingRightImageFileName)
            };
        }

        /// <summary>
        /// Returns null when IsNullOrEmpty holds for the regions, when no rule gives a name, or
        /// when the named file is missing.
        /// </summary>
        public static BitmapSource TryGetSensorGuidance(this SensorOrientation sensorOrientation, SensorHolderSystem sensorHolderSystem, IReadOnlyCollection<IAnatomicRegion> anatomicRegions)
        {
            if (anatomicRegions.IsNullOrEmpty()) return null;

            var fileName = TryGetSensorGuidanceFileName(sensorOrientation, sensorHolderSystem, anatomicRegions);

            return !string.IsNullOrWhiteSpace(fileName) ? TryGetImage(fileName) : null;
        }
        
        public static BitmapSource TryGetImage(string fileName)
        {
            // Images are looked up under <assembly
            // folder>\Viewsets\SensorGuidance\SensorGuidanceImages\. A null or blank folder falls
            // back to an empty base, which leaves a relative path.
            var baseDrive = Path.GetDirectoryName(typeof(SensorGuidanceExtensions).Assembly.Location);
            var baseDirName = string.IsNullOrWhiteSpace(baseDrive) ? string.Empty : baseDrive;
            var completePath = Path.Combine(baseDirName, "Viewsets\\SensorGuidance\\SensorGuidanceImages\\", fileName);
            
            // A missing file yields null instead of letting the bitmap load fail.
            if (!File.Exists(completePath)) return null;

            return new BitmapImage(new Uri(completePath));
        }

        public static string TryGetSensorGuidanceFileName(SensorOrientation sensorOrientation, SensorHolderSystem sensorHolderSystem, IReadOnlyCollection<IAnatomicRegion> anatomicRegions)
        {
            var index = 0;
            var fileName = string.Empty;
            // The provider is resolved once per call and handed to every rule, so all names come
            // from the same holder system.
            var provider = HolderSystemFileNameProvider.Get(sensorHolderSystem);
            
            // Stops at the first non-blank name or after the last rule. A rule that returns an
            // empty or whitespace name counts as no match, and the search continues.
            while (string.IsNullOrWhiteSpace(fileName) && _conditionsToEvaluate.Count > index)
            {   
                
                fileName = _conditionsToEvaluate.ElementAt(index).Invoke(anatomicRegions, sensorOrientation, provider);
                index++;
            }
       
            // Blank results are turned into null, so callers only need to check for null.
            return !string.IsNullOrWhiteSpace(fileName) ? fileName : null;
        }

        // ReSharper disable ParameterTypeCanBeEnumerable.Local
        // ReSharper disable PossibleMultipleEnumeration
        private static bool ContainsAnatomicRegions(IEnumerable<IAnatomicRegion> anatomicRegionCollection, params AnatomicRegionName[] anatomicRegionNames)
        {
            // True when any given name equals the LogicalName of any region. It is false when
            // either argument is null or no names are given.
            return anatomicRegionNames != null && anatomicRegionCollection != null && anatomicRegionNames.Any(anatomicRegionName => anatomicRegionCollection.Any(anatomicRegion => anatomicRegion.LogicalName == anatomicRegionName));
        }

        // ReSharper disable once ParameterTypeCanBeEnumerable.Local
        private static AnatomicRegionName[] GetExclusionList(params AnatomicRegionName[] anatomicRegionNames)
        {
            // Gives every enum value not in the given list, i.e. the regions whose presence rules
            // a picture out.
            return _anatomicRegionNames?.Where(item => !anatomicRegionNames.Contains(item)).ToArray();
        }
    }
}
