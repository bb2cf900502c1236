using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// The display settings an acquisition gives a frame of its media (view filters, lookup table, brightness, contrast).
    /// </summary>
    public sealed class MediaFrameConfiguration
    {
        public MediaFrameConfiguration()
            : this(null, null, null, null, false, false, false)
        {
        }

        /// <param name="viewFilterParameter">The view filters to apply; null for none.</param>
        public MediaFrameConfiguration(IEnumerable<IFilterHandle> viewFilterParameter, ushort[] lut, double? brightness, double? contrast, bool applyInversion, bool applyPseudoColors, bool hasManualPostprocessing)
        {
            ViewFilterParameter = (viewFilterParameter ?? Enumerable.Empty<IFilterHandle>()).ToList();
            Lut = lut;
            Brightness = brightness;
            Contrast = contrast;
            ApplyInversion = applyInversion;
            ApplyPseudoColors = applyPseudoColors;
            HasManualPostprocessing = hasManualPostprocessing;
        }

        /// <summary>
        /// The settings an acquisition's processing hints give: the filters, the lookup table, brightness and contrast,
        /// and which device corrections (exposure control, gamma, object scatter) are enabled.
        /// </summary>
        public MediaFrameConfiguration(IEnumerable<IFilterHandle> filterHandles, ushort[] lutValues, double brightness, double contrast, bool aecCorrectionEnabled, bool gammaCorrectionEnabled, bool obsCorrectionEnabled)
            : this(filterHandles, lutValues, (double?)brightness, (double?)contrast, false, false, false)
        {
            AecCorrectionEnabled = aecCorrectionEnabled;
            GammaCorrectionEnabled = gammaCorrectionEnabled;
            ObsCorrectionEnabled = obsCorrectionEnabled;
        }

        public IReadOnlyList<IFilterHandle> ViewFilterParameter { get; }

        public bool AecCorrectionEnabled { get; }

        public bool GammaCorrectionEnabled { get; }

        public bool ObsCorrectionEnabled { get; }

        public ushort[] Lut { get; }

        public double? Brightness { get; }

        public double? Contrast { get; }

        public bool ApplyInversion { get; }

        public bool ApplyPseudoColors { get; }

        public bool HasManualPostprocessing { get; }
    }
}
