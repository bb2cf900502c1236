namespace VelnoLin.Business.MediaManagement.Acquisition
{
    /// <summary>The automatic correction settings recorded with a classic image ("autcr" data).</summary>
    public class AutoCorrModel
    {
        /// <summary>No automatic correction recorded (version 0).</summary>
        public AutoCorrModel()
        {
        }

        public AutoCorrModel(int version, int[] filterIndices, string linLog, string externSharpness, string frameArea, double? maxGray, string brightness)
        {
            Version = version;
            FilterIndices = filterIndices;
            LinLog = linLog;
            ExternSharpness = externSharpness;
            FrameArea = frameArea;
            MaxGray = maxGray;
            Brightness = brightness;
        }

        public int Version { get; }

        public int[] FilterIndices { get; }

        public string LinLog { get; }

        public string ExternSharpness { get; }

        public string FrameArea { get; }

        public double? MaxGray { get; }

        public string Brightness { get; }

        /// <summary>True if any correction value was recorded.</summary>
        public bool HasValues => FilterIndices != null || LinLog != null || ExternSharpness != null || FrameArea != null || MaxGray != null || Brightness != null;
    }
}
