/*
 * Builds the twelve image file names for one sensor holder system, one for each region and side,
 * such as mandibular anterior left or maxillary posterior right. Get is the only way to obtain an
 * instance: it creates a new object, sets every property once and returns it, with no caching
 * between calls. Each name is the holder system's formatted text, then dot-separated region parts
 * and side, then a png extension. The setters are private, so the names cannot change after Get
 * returns.
 */
using System.Globalization;
using VelnoLin.Tools;

namespace Evvovik.Sidexis.Business.Common.Viewsets.SensorGuidance
{
    internal sealed class HolderSystemFileNameProvider
    {
        public string SensorHorizontalBitewingLeftImageFileName { get; private set; }

        public string SensorHorizontalBitewingRightImageFileName { get; private set; }

        public string SensorVerticalBitewingLeftImageFileName { get; private set; }

        public string SensorVerticalBitewingRightImageFileName { get; private set; }

        public string SensorMandibularAnteriorLeftImageFileName { get; private set; }

        public string SensorMandibularAnteriorRightImageFileName { get; private set; }

        public string SensorMandibularPeriapicalLeftImageFileName { get; private set; }

        public string SensorMandibularPeriapicalRightImageFileName { get; private set; }

        public string SensorMaxillaryAnteriorLeftImageFileName { get; private set; }

        public string SensorMaxillaryAnteriorRightImageFileName { get; private set; }

        public string SensorMaxillaryPosteriorLeftImageFileName { get; private set; }

        public string SensorMaxillaryPosteriorRightImageFileName { get; private set; }

        /// <summary>
        /// Private so that instances come only from Get, which sets all twelve names before handing
        /// the object out.
        /// </summary>
        private HolderSystemFileNameProvider()
        {

        }

        /// <summary>
        /// Each call builds a separate provider; the holder system value is only formatted into the
        /// names, and nothing here checks that a matching image exists.
        /// </summary>
        public static HolderSystemFileNameProvider Get(SensorHolderSystem sensorHolderSystem)
        {
            var holderSystemFileNameProvider = new HolderSystemFileNameProvider();

            // For a holder system whose text is X, this gives X.Horizontal.Bitewing.Left.png; the
            // invariant culture keeps the formatted value independent of the current thread
            // culture.
            holderSystemFileNameProvider.SensorHorizontalBitewingLeftImageFileName = string.Format(CultureInfo.InvariantCulture, "{0}.Horizontal.Bitewing.Left.{1}", sensorHolderSystem, "png");
            holderSystemFileNameProvider.SensorHorizontalBitewingRightImageFileName = string.Format(CultureInfo.InvariantCulture, "{0}.Horizontal.Bitewing.Right.{1}", sensorHolderSystem, "png");

            // Bitewing names put the orientation before the word Bitewing, whereas the names below
            // put the jaw first and then the region.
            holderSystemFileNameProvider.SensorVerticalBitewingLeftImageFileName = string.Format(CultureInfo.InvariantCulture, "{0}.Vertical.Bitewing.Left.{1}", sensorHolderSystem, "png");
            holderSystemFileNameProvider.SensorVerticalBitewingRightImageFileName = string.Format(CultureInfo.InvariantCulture, "{0}.Vertical.Bitewing.Right.{1}", sensorHolderSystem, "png");

            holderSystemFileNameProvider.SensorMandibularAnteriorLeftImageFileName = string.Format(CultureInfo.InvariantCulture, "{0}.Mandibular.Anterior.Left.{1}", sensorHolderSystem, "png");
            holderSystemFileNameProvider.SensorMandibularAnteriorRightImageFileName = string.Format(CultureInfo.InvariantCulture, "{0}.Mandibular.Anterior.Right.{1}", sensorHolderSystem, "png");

            holderSystemFileNameProvider.SensorMandibularPeriapicalLeftImageFileName = string.Format(CultureInfo.InvariantCulture, "{0}.Mandibular.Periapical.Left.{1}", sensorHolderSystem, "png");
            holderSystemFileNameProvider.SensorMandibularPeriapicalRightImageFileName = string.Format(CultureInfo.InvariantCulture, "{0}.Mandibular.Periapical.Right.{1}", sensorHolderSystem, "png");

            holderSystemFileNameProvider.SensorMaxillaryAnteriorLeftImageFileName = string.Format(CultureInfo.InvariantCulture, "{0}.Maxillary.Anterior.Left.{1}", sensorHolderSystem, "png");
            holderSystemFileNameProvider.SensorMaxillaryAnteriorRightImageFileName = string.Format(CultureInfo.InvariantCulture, "{0}.Maxillary.Anterior.Right.{1}", sensorHolderSystem, "png");

            holderSystemFileNameProvider.SensorMaxillaryPosteriorLeftImageFileName = string.Format(CultureInfo.InvariantCulture, "{0}.Maxillary.Posterior.Left.{1}", sensorHolderSystem, "png");
            holderSystemFileNameProvider.SensorMaxillaryPosteriorRightImageFileName = string.Format(CultureInfo.InvariantCulture, "{0}.Maxillary.Posterior.Right.{1}", sensorHolderSystem, "png");

            return holderSystemFileNameProvider;
        }
    }
}
