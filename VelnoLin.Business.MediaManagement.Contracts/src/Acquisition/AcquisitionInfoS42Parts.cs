using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>A view filter the acquisition recommends: its key and its raw parameter text.</summary>
    public class FilterInfoS42
    {
        public string FilterKey { get; set; }

        public string FilterParameter { get; set; }
    }

    /// <summary>Display hints of the acquisition: the recommended filters, brightness and contrast.</summary>
    public class ImageProcessingHints
    {
        public List<FilterInfoS42> FilterInfos { get; set; } = new List<FilterInfoS42>();

        public double Brightness { get; set; }

        public double Contrast { get; set; }
    }

    /// <summary>The gray value statistics of one material in a volume.</summary>
    public class MaterialParameter
    {
        public string DeveloperReadableName { get; set; }

        public float AttenuationAt50KeV { get; set; }

        public float Mean { get; set; }

        public float? Sigma { get; set; }
    }

    /// <summary>The head orientation recorded with a volume (degrees).</summary>
    public class HeadPoseS42
    {
        public double Roll { get; set; }

        public double Pitch { get; set; }

        public double Yaw { get; set; }
    }

    /// <summary>A panorama curve recorded with a volume: its control points (x, y) in mm, thickness and translation.</summary>
    public class PanCurve
    {
        public string Id { get; set; }

        public double Thickness { get; set; }

        public List<List<double>> Points { get; set; } = new List<List<double>>();

        public double TranslationX { get; set; }

        public double TranslationY { get; set; }
    }

    /// <summary>The panorama curves and head pose recorded with a volume.</summary>
    public class PanCurveInfo
    {
        public HeadPoseS42 HeadPose { get; set; }

        public List<PanCurve> PanCurves { get; set; }
    }

    /// <summary>The exposure meter reading of an acquisition and its target range.</summary>
    public class ExposureQuality
    {
        public double Low { get; set; }

        public double High { get; set; }

        public double Optimum { get; set; }

        public double Value { get; set; }
    }
}
