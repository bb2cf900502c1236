namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// Provides all data required for synchronization of volume properties in ClinicOffice.
    /// </summary>
    public class VolumeInfoSyncData
    {
        /// <summary>
        /// Every field is optional; null means the caller sends no value for that setting and
        /// HasPanData or the pose checks report it as absent.
        /// </summary>
        private readonly IReadOnlyCollection<System.Windows.Media.Media3D.Point3D> panoramaCurveControlPoints;
        private readonly double? panoramaCurveThickness;
        private readonly double? panoramaCurveRotationZ;
        private readonly Vector? panoramaCurveTranslationXy;
        private readonly Pose3D patientPose;
        private readonly Pose3D volumePose;

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeInfoSyncData" /> class.
        /// </summary>
        /// <param name="panoramaCurveControlPoints">The panorama curve control points.</param>
        /// <param name="panoramaCurveThickness">The panorama curve thickness.</param>
        /// <param name="panoramaCurveRotationZ">The panorama curve rotation z.</param>
        /// <param name="panoramaCurveTranslationXy">The panorama curve translation xy.</param>
        /// <param name="patientPose">The patient pose.</param>
        /// <param name="volumePose">The volume pose.</param>
        public VolumeInfoSyncData(IReadOnlyCollection<System.Windows.Media.Media3D.Point3D> panoramaCurveControlPoints = null, double? panoramaCurveThickness = null, double? panoramaCurveRotationZ = null, Vector? panoramaCurveTranslationXy = null, Pose3D patientPose = null, Pose3D volumePose = null)
        {
            // Thickness is validated only when given, so a null thickness skips the check, while a
            // given value such as -0.5 fails the assertion.
            if (panoramaCurveThickness.HasValue)
            {
                VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(panoramaCurveThickness >= 0, "panoramaCurveThickness must be >= 0.");
            }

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
        public double? PanoramaCurveThickness => this.panoramaCurveThickness;

        /// <summary>
        /// Gets the panorama curve rotation z.
        /// </summary>
        /// <value>The panorama curve rotation z.</value>
        public double? PanoramaCurveRotationZ => this.panoramaCurveRotationZ;

        /// <summary>
        /// Gets the panorama curve translation xy.
        /// </summary>
        /// <value>The panorama curve translation xy.</value>
        public Vector? PanoramaCurveTranslationXy => this.panoramaCurveTranslationXy;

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
        /// Returns whether this instance has data for panorama curve setting.
        /// </summary>
        /// <returns>True, if data is available.</returns>
        public bool HasPanData()
        {
            // An empty but non-null control point collection still returns true here.
            if (this.PanoramaCurveControlPoints != null)
            {
                return true;
            }

            if (this.PanoramaCurveRotationZ.HasValue)
            {
                return true;
            }

            if (this.PanoramaCurveThickness.HasValue)
            {
                return true;
            }

            return this.PanoramaCurveTranslationXy.HasValue;
        }

        /// <summary>
        /// Returns whether this instance has patient pose data.
        /// </summary>
        /// <returns>True, if data is available.</returns>
        public bool HasPatientPoseData()
        {
            return this.PatientPose != null;
        }

        /// <summary>
        /// Returns whether this instance has volume pose data.
        /// </summary>
        /// <returns>True, if data is available.</returns>
        public bool HasVolumePoseData()
        {
            return this.VolumePose != null;
        }
    }
}
