using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Business.MediaManagement.Contracts.Configuration.PresentationConfiguration
{
    /// <summary>
    /// The station specific presentation settings of the media display.
    /// </summary>
    public class SidexisPresentationConfiguration : IVersionableConfiguration
    {
        /// <summary>
        /// How the 3D visualization renders.
        /// </summary>
        public enum VisualizationPerformanceMode
        {
            Disabled,
            UseD2D,
            UseOpenGl,
        }

        public string TypeIdentifier => "SidexisPresentationConfiguration";

        public VisualizationPerformanceMode PerformanceMode { get; set; }

        public bool IsGraphicsCardSufficent { get; set; }
    }
}
