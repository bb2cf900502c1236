namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    /// Provides all data for synchronization of volume properties in ClinicOffice. Use in ClinicOffice only.
    /// </summary>
    public class VolumeInfoSyncDataComplete
    {
        private readonly IReadOnlyCollection<System.Windows.Media.Media3D.Point3D> panoramaCurveControlPoints;
        private readonly double panoramaCurveThickness;
        private readonly double panoramaCurveRotationZ;
        private readonly Vector panoramaCurveTranslationXy;
        private readonly Pose3D patientPose;
        private readonly Pose3D volumePose;

        /// <summary>
        /// Internal construction keeps outside code from creating instances; the assertions below
        /// enforce the required values.
        /// </summary>
        internal VolumeInfoSyncDataComplete(IReadOnlyCollection<System.Windows.Media.Media3D.Point3D> panoramaCurveControlPoints, double panoramaCurveThickness, double panoramaCurveRotationZ, Vector panoramaCurveTranslationXy, Pose3D patientPose, Pose3D volumePose)
        {
            Assertion.NotNull(panoramaCurveControlPoints, () => panoramaCurveControlPoints);
            Assertion.IsTrue(panoramaCurveThickness >= 0, "panoramaCurveThickness must be >= 0.");
            // Vector is a value type, so this check never fails; it is kept for symmetry with the
            // other required arguments.
            Assertion.NotNull(panoramaCurveTranslationXy, () => panoramaCurveTranslationXy);
            Assertion.NotNull(patientPose, () => patientPose);

            this.panoramaCurveControlPoints = panoramaCurveControlPoints;
            this.panoramaCurveThickness = panoramaCurveThickness;
            this.panoramaCurveRotationZ = panoramaCurveRotationZ;
            this.panoramaCurveTranslationXy = panoramaCurveTranslationXy;
            this.patientPose = patientPose;
            this.volumePose = volumePose;
        }

        /// <summary>
        /// Gets the panorama curve control points.
        /// </summary>
        /// <value>The panorama curve control points.</value>
        public IReadOnlyCollection<System.Windows.Media.Media3D.Point3D> PanoramaCurveControlPoints => this.panoramaCurveControlPoints;

        /// <summary>
        /// Gets the panorama curve thickness.
        /// </summary>
        /// <value>The panorama curve thickness.</value>
        public double PanoramaCurveThickness => this.panoramaCurveThickness;

        /// <summary>
        /// Gets the panorama curve rotation z.
        /// </summary>
        /// <value>The panorama curve rotation z.</value>
        public double PanoramaCurveRotationZ => this.panoramaCurveRotationZ;

        /// <summary>
        /// Gets the panorama curve translation xy.
        /// </summary>
        /// <value>The panorama curve translation xy.</value>
        public Vector PanoramaCurveTranslationXy => this.panoramaCurveTranslationXy;

        /// <summary>
        /// Gets the patient pose.
        /// </summary>
        /// <value>The patient pose.</value>
        public Pose3D PatientPose => this.patientPose;

        /// <summary>
        /// Gets the volume pose.
        /// </summary>
        /// <value>The volume pose.</value>
        public Pose3D VolumePose => this.volumePose;

        /// <summary>
        /// Compares values for change detection; VolumePose is not part of the comparison, so two
        /// instances differing only in volume pose count as equal.
        /// </summary>
        internal bool ValuesEquals(VolumeInfoSyncDataComplete other)
        {
            // A null other turns the right side into null, which never equals an int, so null
            // returns false before other is dereferenced below.
            if (this.PanoramaCurveControlPoints.Count != other?.PanoramaCurveControlPoints.Count)
            {
                return false;
            }

            // Order matters: the same points in a different order compare as unequal. ElementAt on
            // a non-indexed collection walks from the start, so the loop can be quadratic in the
            // point count.
            for (var i = 0; i < this.PanoramaCurveControlPoints.Count; i++)
            {
                var controlPoint = this.PanoramaCurveControlPoints.ElementAt(i);
                var otherControlPoint = other.PanoramaCurveControlPoints.ElementAt(i);
                if (!controlPoint.Equals(otherControlPoint))
                {
                    return false;
                }
            }

            // Exact double comparison; a difference such as 1.0 against 1.0000001 counts as a
            // change.
            if (this.PanoramaCurveThickness != other.PanoramaCurveThickness)
            {
                return false;
            }

            if (this.PanoramaCurveRotationZ != other.PanoramaCurveRotationZ)
            {
                return false;
            }

            if (!this.PanoramaCurveTranslationXy.Equals(other.PanoramaCurveTranslationXy))
            {
                return false;
            }

            // Relies on Pose3D.Equals; with no override this is reference equality.
            return this.PatientPose.Equals(other.PatientPose);
        }
    }
}
