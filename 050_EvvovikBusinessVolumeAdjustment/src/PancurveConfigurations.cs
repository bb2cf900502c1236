/*
 * Holds named panorama curve presets as lists of control points in one global configuration
 * object, which the panorama curve editor model loads and indexes by name.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Business.Model.Contracts.Configuration;

// ReSharper disable once CheckNamespace
namespace Evvovik.Business.VolumeAdjustment
{
    public class PancurveConfiguration
    {
        public string Name { get; set; }

        public List<Point3D> ControlPoints { get; set; }
    }

    public class PancurveConfigurations : IVersionableSidexisConfiguration
    {
        public PancurveConfigurations()
        {
            // Starts as an empty list, so a fresh instance yields no presets.
            CurveConfigurations = new List<PancurveConfiguration>();
        }
        
        public List<PancurveConfiguration> CurveConfigurations { get; set; }

        public string TypeIdentifier => nameof(PancurveConfigurations);

        public bool IsRelevantForNotification => false;
    }
}
