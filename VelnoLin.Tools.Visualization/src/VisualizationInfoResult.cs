namespace VelnoLin.Tools.Visualization
{
    /// <summary>
    /// What a frame reports about its current visualization when asked (TryGetVisualizationInfo);
    /// frames that cannot tell return null instead.
    /// </summary>
    public sealed class VisualizationInfoResult
    {
        public VisualizationInfoResult(CompiledCamera camera)
        {
            Camera = camera;
        }

        public CompiledCamera Camera { get; }
    }
}
