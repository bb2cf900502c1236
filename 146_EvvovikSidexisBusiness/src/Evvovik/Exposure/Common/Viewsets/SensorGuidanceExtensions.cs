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

namespace Evvovik.Exposure.Common.Viewsets
{
    public static class SensorGuidanceExtensions
    {
        private static readonly List<AnatomicRegionName> _anatomicRegionNames;
        private static readonly HashSet<Func<IReadOnlyCollection<IAnatomicRegion>, SensorOrientation, HolderSystemFileNameProvider, string>> _conditionsToEvaluate;
        
        
        public static BitmapSource TryGetSensorGuidance(this SensorOrientation sensorOrientation, SensorHolderSystem sensorHolderSystem, IReadOnlyCollection<IAnatomicRegion> anatomicRegions)
        {
            // Null or empty regions short-circuit before the holder system provider is looked up.
            if (anatomicRegions.IsNullOrEmpty()) return null;

            var fileName = TryGetSensorGuidanceFileName(sensorOrientation, sensorHolderSystem, anatomicRegions);

            return !string.IsNullOrWhiteSpace(fileName) ? TryGetImage(fileName) : null;
        }
        
        public static BitmapSource TryGetImage(string fileName)
        {
            var baseDrive = Path.GetDirectoryName(typeof(SensorGuidanceExtensions).Assembly.Location);
            var baseDirName = string.IsNullOrWhiteSpace(baseDrive) ? string.Empty : baseDrive;
            // Images are resolved under the assembly's own folder, so the image folder must be
            // deployed beside the assembly.
            var completePath = Path.Combine(baseDirName, "Viewsets\\SensorGuidance\\SensorGuidanceImages\\", fileName);
            
            // A missing file yields null rather than an exception, matching the other "Try" paths.
            if (!File.Exists(completePath)) return null;

            return new BitmapImage(new Uri(completePath));
        }

        public static string TryGetSensorGuidanceFileName(SensorOrientation sensorOrientation, SensorHolderSystem sensorHolderSystem, IReadOnlyCollection<IAnatomicRegion> anatomicRegions)
        {
            var index = 0;
            var fileName = string.Empty;
            var provider = HolderSystemFileNameProvider.Get(sensorHolderSystem);
            
            // Conditions are tried in set order until one yields a non-blank name, so an earlier
            // rule wins over a later one; an empty set returns null.
            while (string.IsNullOrWhiteSpace(fileName) && _conditionsToEvaluate.Count > index)
            {   
                
                // ElementAt on a HashSet enumerates from the start each pass, and its order
                // follows insertion while nothing is removed.
                fileName = _conditionsToEvaluate.ElementAt(index).Invoke(anatomicRegions, sensorOrientation, provider);
                index++;
            }
       
            return !string.IsNullOrWhiteSpace(fileName) ? fileName : null;
        }

        // ReSharper disable ParameterTypeCanBeEnumerable.Local
        // ReSharper disable PossibleMultipleEnumeration
        private static bool ContainsAnatomicRegions(IEnumerable<IAnatomicRegion> anatomicRegionCollection, params AnatomicRegionName[] anatomicRegionNames)
        {
            // True when any one of the given names occurs in the collection, not all of them; a
            // null argument gives false.
            return anatomicRegionNames != null && anatomicRegionCollection != null && anatomicRegionNames.Any(anatomicRegionName => anatomicRegionCollection.Any(anatomicRegion => anatomicRegion.LogicalName == anatomicRegionName));
        }

        // ReSharper disable once ParameterTypeCanBeEnumerable.Local
        private static AnatomicRegionName[] GetExclusionList(params AnatomicRegionName[] anatomicRegionNames)
        {
            var list = _anatomicRegionNames;

            // Returns every known region name except the given ones, or null when the static list
            // is null.
            return list?.Where(item => !anatomicRegionNames.Contains(item)).ToArray();
        }
    }
}
