namespace VelnoLin.Business.MediaManagement.TransferFunction
{
    /// <summary>
    /// One region of a transfer curve: the control points at its lower and upper end (the
    /// plateau of the region's color) and the share of the value range (0..1) the region takes.
    /// </summary>
    public class RegionData
    {
        public ControlPointModel LowerControlPoint { get; set; }

        public ControlPointModel UpperControlPoint { get; set; }

        public double RegionWidth { get; set; }
    }
}
