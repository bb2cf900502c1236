/*
 * Keeps a volume slice whose plane an endo layout interaction can rotate about its own U, V or
 * normal axis through the focus point, and titles the slice as oblique once its normal tilts more
 * than 45 degrees from the base slice normal. In ROI mode, starting an interaction zeroes the
 * gesture state. Each perform callback assigns an AxisRotationRequest, whose angle is added to a
 * running total and whose setter recomputes EffectiveSlice. Finishing folds the gesture rotation
 * into SliceTransform, the only state the metadata mapper persists.
 */
using System;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Rotation = VelnoLin.Tools.Extensions.Rotation;


namespace Evvovik.Sidexis.Business.Common.MediaFrame
{
    [MediaFrameDtoTypeKey("SidexisMediaFrameSlice")]
    public class SidexisMediaFrameSlice : MediaFrameVolSliceModel, ISidexisMediaFrameSlice
    {
        #region Fields

        /// <summary>
        /// About 0.7071, which is both the sine and the cosine of 45 degrees.
        /// CheckObliqueSliceState compares it against the dot product of two normals, treated as
        /// the cosine of their tilt.
        /// </summary>
        private static readonly double _sin45Degrees = Math.Sqrt(2.0) / 2.0;

        private static readonly string _isObliqueText =
            Evvovik.Sidexis.Common.Resources.Properties.Resources.MediaFrame_IsOblique;

        /// <summary>
        /// Rotation of the current gesture only, rebuilt from _currentAngle on each update rather
        /// than composed step by step; it is identity between gestures and is appended to
        /// SliceTransform when the gesture finishes.
        /// </summary>
        private Matrix3D _ongoingRotation = Matrix3D.Identity;

        /// <summary>
        /// Sum of all request angles since the gesture started; for example, three requests of 2
        /// give 6, and the rotation is rebuilt at 6 degrees.
        /// </summary>
        private double _currentAngle;

        /// <summary>
        /// Scratch copy: Matrix3D is a struct and Append mutates in place, so calling Append on the
        /// SliceTransform property would only change a temporary copy.
        /// </summary>
        private Matrix3D _sliceTransformHelper;

        /// <summary>
        /// Composition of all finished gestures; it is applied after the ROI transform on every
        /// update.
        /// </summary>
        private Matrix3D _sliceTransform = Matrix3D.Identity;

        private RangeWithDefault<double> _rotationAngleRange = new RangeWithDefault<double>();

        /// <summary>
        /// Zero-angle request assigned at finish; it fails the non-zero check in
        /// UpdateEffectiveSlice, so the slice is recomputed from SliceTransform alone.
        /// </summary>
        private AxisRotationRequest _defaultRotationRequest = new AxisRotationRequest(RotationAxis.X, 0);

        private AxisRotationRequest _userRotationRequest;

        private AxisRotationRequest _rotationSynchroRequest;

        private Point3D _axisReferencePoint;

        /// <summary>
        /// While false, SliceRotationFinished folds the gesture rotation; each call resets it to
        /// false at its end.
        /// </summary>
        private bool _isRotationFinished;

        private bool _isAxisRotationOngoing;

        private bool _isFocusPointMovementOngoing;

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or privately sets the transformation that must be applied before further transformations are
        ///     done on the slice.
        /// </summary>
        public Matrix3D SliceTransform
        {
            get => _sliceTransform;
            private set => _sliceTransform = value;
        }

        /// <summary>
        ///     Gets or sets a flag that is used to distinguish wether the slice state is temporary or finished.
        /// </summary>
        public bool IsRotationFinished
        {
            get => _isRotationFinished;
            set
            {
                _isRotationFinished = value;
                RaisePropertyChanged(nameof(IsRotationFinished));
            }
        }

        /// <summary>
        ///     Gets or sets the axis rotation request to be performed with this slice.
        /// </summary>
        public AxisRotationRequest AxisRotationRequest
        {
            get => _userRotationRequest;
            set
            {
                // Assigning recomputes EffectiveSlice at once, and because _currentAngle
                // accumulates, assigning the same non-zero request twice applies its angle twice.
                _userRotationRequest = value;
                RaisePropertyChanged(nameof(AxisRotationRequest));
                UpdateEffectiveSlice();
            }
        }

        /// <summary>
        ///     Gets or sets the axis rotation angles for this slice.
        /// </summary>
        public Rotation AxisRotationAngles
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the angle range that this slice can be rotated around the given axes.
        /// </summary>
        public RangeWithDefault<double> RotationAngleRange
        {
            get => _rotationAngleRange;
            set => _rotationAngleRange = value;
        }

        /// <summary>
        ///     Gets or sets the rotation synchronization request for this slice.
        /// </summary>
        public AxisRotationRequest RotationSynchroRequest
        {
            get => _rotationSynchroRequest;
            set
            {
                _rotationSynchroRequest = value;
                RaisePropertyChanged(nameof(RotationSynchroRequest));
            }
        }

        /// <summary>
        /// Origin of the effective slice, moved along the slice normal into the plane that contains
        /// the focus point.
        /// </summary>
        public Point3D AxisReferencePoint
        {
            get => _axisReferencePoint;
            set
            {
                _axisReferencePoint = value;
                RaisePropertyChanged(nameof(AxisReferencePoint));
            }
        }

        /// <summary>
        ///     Is possible to be set true by an EndoInteraction
        /// </summary>
        public bool IsAxisRotationOngoing
        {
            get => _isAxisRotationOngoing;
            private set => CompareSetRaiseProperty(ref _isAxisRotationOngoing, value, nameof(IsAxisRotationOngoing));
        }

        /// <summary>
        ///     Is possible to be set true by an EndoInteraction that moves the focus point
        /// </summary>
        public bool IsFocusPointMovementOngoing
        {
            get => _isFocusPointMovementOngoing;
            private set => CompareSetRaiseProperty(ref _isFocusPointMovementOngoing, value,
                nameof(IsFocusPointMovementOngoing));
        }

        /// <summary>
        /// Untransformed base normal, used as the zero-tilt reference for the oblique title.
        /// </summary>
        private Vector3D ReferenceNormal => Slice.Normal;

        #endregion

        #region Methods

        /// <inheritdoc />
        public override bool CanHandleInteraction(IInteraction interaction)
        {
            // Endo interactions are accepted here before falling back to the base checks.
            if (interaction is EndoLayoutInteraction)
                return true;
            return base.CanHandleInteraction(interaction);
        }

        /// <summary>
        ///     Resets the transformation of this slice.
        ///     This means, that the rotations that have been applied to this slice up to now are neutralized with an identity
        ///     transformation.
        /// </summary>
        public void ResetSliceRotation()
        {
            // Clears the gesture and all finished rotations, then recomputes so EffectiveSlice
            // reflects the base slice again.
            _currentAngle = 0;
            _ongoingRotation = Matrix3D.Identity;
            SliceTransform = Matrix3D.Identity;
            UpdateEffectiveSlice();
        }

        /// <summary>
        ///     Notifies this slice, that a rotation around an axis has been started.
        /// </summary>
        public void SliceRotationStarted()
        {
            // A new gesture starts at zero so angles from an earlier gesture are not added again;
            // SliceTransform is kept.
            _currentAngle = 0;

            _ongoingRotation = Matrix3D.Identity;
        }

        /// <summary>
        ///     Notifies this slice, that a rotation around an axis is finished.
        /// </summary>
        public void SliceRotationFinished()
        {
            if (!_isRotationFinished)
            {
                // Append puts the gesture rotation after the existing transform, so later gestures
                // rotate the already rotated plane.
                _sliceTransformHelper = SliceTransform;
                _sliceTransformHelper.Append(_ongoingRotation);
                SliceTransform = _sliceTransformHelper;

                _currentAngle = 0;
                _ongoingRotation = Matrix3D.Identity;

                // SliceTransform is updated first, so the recomputation this setter triggers
                // already sees the folded transform, not an empty gesture on top of the old one.
                AxisRotationRequest = _defaultRotationRequest;
                IsRotationFinished = true;
            }

            // Cleared without a change notification, so the next finish folds again.
            _isRotationFinished = false;

            var normalSpace = EffectiveSlice;
            var originalNormal = normalSpace.U;
            normalSpace = EffectiveSlice;
            // U cross V of the effective slice is its current normal, used to refresh the title
            // after the fold.
            var currentNormal = Vector3D.CrossProduct(originalNormal, normalSpace.V);
            CheckObliqueSliceState(ReferenceNormal, currentNormal);
        }


        /// <summary>
        ///     Deregisters the axis rotation callbacks.
        /// </summary>
        /// <param name="endoInteraction">The interaction.</param>
        public void DeregisterEndoInteractionCallbacks(EndoLayoutInteraction endoInteraction)
        {
            // A null interaction is ignored.
            if (endoInteraction == null)
                return;

            endoInteraction.InteractionStarted -= OnEndoInteractionStarted;
            endoInteraction.InteractionFinished -= OnEndoInteractionFinished;
            endoInteraction.PerformInteraction -= OnEndoInteractionOngoing;
        }

        /// <inheritdoc />
        protected override void InteractionChanged(IInteraction oldInteraction, IInteraction newInteraction)
        {
            // A new endo interaction gets all three callbacks and the method returns, so the old
            // interaction is not inspected on this path.
            if (newInteraction is EndoLayoutInteraction end)
            {
                end.InteractionStarted += OnEndoInteractionStarted;
                end.PerformInteraction += OnEndoInteractionOngoing;
                end.InteractionFinished += OnEndoInteractionFinished;
                return;
            }

            if (oldInteraction is EndoLayoutInteraction endoLayoutInteraction)
            {
                DeregisterEndoInteractionCallbacks(endoLayoutInteraction);
            }

            // A NoSpecificInteraction is replaced with a fresh EndoLayoutInteraction, so the slice
            // falls back to endo handling.
            if (newInteraction is NoSpecificInteraction)
                SetInteraction(new EndoLayoutInteraction());
        }

        /// <inheritdoc />
        protected override void UpdateEffectiveSlice()
        {
            // Base slice axes are moved by the ROI transform and normalized, and the focus point
            // is taken in world coordinates.
            var roiMatrix = FocusPoint.Roi.CurrentTransform.GetFinalMatrix();
            var sliceU = roiMatrix.Transform(Slice.U);
            sliceU.Normalize();
            var sliceV = roiMatrix.Transform(Slice.V);
            sliceV.Normalize();
            var focusPoint = FocusPoint.Roi.RoiToWorld(FocusPoint.RoiPosition);

            // SliceTransform acts after the ROI transform; the normal is U cross V of the
            // transformed axes.
            var u = SliceTransform.Transform(sliceU);
            var v = SliceTransform.Transform(sliceV);
            var normal = Vector3D.CrossProduct(u, v);
            var origin = SliceTransform.Transform(Slice.P);

            // Without a request, or with an angle of exactly zero, the unrotated path below is
            // taken.
            if (AxisRotationRequest != null && Math.Abs(AxisRotationRequest.Angle) > 0.0)
            {
                var axis = AxisRotationRequest.RotationAxis;
                _currentAngle += AxisRotationRequest.Angle;

                // X rotates about u, Y about v, and any other axis about the normal; the center is
                // the focus point and the angle, in degrees, is the accumulated total.
                var rotationVector = axis == RotationAxis.X ? u : axis == RotationAxis.Y ? v : normal;
                var rotation = new RotateTransform3D(new AxisAngleRotation3D(rotationVector, _currentAngle), focusPoint);
                _ongoingRotation = rotation.Value;

                var rotatedU = u;
                // A vector on the rotation axis is unchanged by the rotation, so it is kept as is
                // instead of being transformed and renormalized.
                if (axis != RotationAxis.X)
                {
                    rotatedU = rotation.Transform(u);
                    rotatedU.Normalize();
                }

                var rotatedV = v;
                if (axis != RotationAxis.Y)
                {
                    rotatedV = rotation.Transform(v);
                    rotatedV.Normalize();
                }

                var rotatedOrigin = rotation.Transform(origin);
                // A rotation about the normal leaves the normal unchanged, so it is reused.
                var rotatedNormal = axis == RotationAxis.X || axis == RotationAxis.Y
                    ? Vector3D.CrossProduct(rotatedU, rotatedV)
                    : normal;

                // Example: origin (0,0,0), normal (0,0,1) and focus (1,2,5) give a dot product of
                // 5 and a reference point of (0,0,5).
                var referencePoint = rotatedOrigin +
                                     Vector3D.DotProduct(rotatedNormal, focusPoint - rotatedOrigin) * rotatedNormal;
                EffectiveSlice = new OrientedRectangle { U = rotatedU, V = rotatedV, P = referencePoint };

                // Only requests not flagged internal produce a synchro request, a copy with the
                // same axis and angle and true as its third argument.
                if (!AxisRotationRequest.IsInternal)
                    RotationSynchroRequest = new AxisRotationRequest(AxisRotationRequest.RotationAxis,
                        AxisRotationRequest.Angle, true);

                AxisReferencePoint = referencePoint;
                CheckObliqueSliceState(ReferenceNormal, rotatedNormal);
                return;
            }

            // Same projection without rotation: the origin is moved along the normal into the
            // plane through the focus point.
            var projectedOrigin = origin + Vector3D.DotProduct(normal, focusPoint - origin) * normal;
            EffectiveSlice = new OrientedRectangle { U = u, V = v, P = projectedOrigin };
            AxisReferencePoint = projectedOrigin.Copy();
            CheckObliqueSliceState(ReferenceNormal, normal);
        }

        #endregion

        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        private void OnEndoInteractionStarted(IInteraction interaction)
        {
            // Callbacks for anything other than an EndoLayoutInteraction throw.
            if (!(interaction is EndoLayoutInteraction interaction1))
                throw new ArgumentException("This callback may only be called with an EndoLayoutInteraction!");

            // ROI mode starts a rotation gesture, FocusPoint mode only sets its flag, and other
            // modes do nothing.
            if (interaction1.EndoInteractionMode == EndoLayoutInteraction.EndoInteractionModeEnum.ROI)
            {
                SliceRotationStarted();
                IsAxisRotationOngoing = true;
            }
            else if (interaction1.EndoInteractionMode == EndoLayoutInteraction.EndoInteractionModeEnum.FocusPoint)
            {
                IsFocusPointMovementOngoing = true;
            }
        }

        private void OnEndoInteractionOngoing(AxisRotationRequest axisRotationRequest)
        {
            // Each perform step goes through the property setter, which adds the angle and
            // recomputes the slice.
            AxisRotationRequest = axisRotationRequest;
        }

        private void OnEndoInteractionFinished(IInteraction interaction)
        {
            if (!(interaction is EndoLayoutInteraction interaction1))
                throw new ArgumentException("This callback may only be called with an EndoLayoutInteraction!");

            if (interaction1.EndoInteractionMode == EndoLayoutInteraction.EndoInteractionModeEnum.ROI)
            {
                // The gesture is folded before the ongoing flag is cleared, so observers of the
                // flag see the final transform.
                SliceRotationFinished();
                IsAxisRotationOngoing = false;
            }
            else if (interaction1.EndoInteractionMode == EndoLayoutInteraction.EndoInteractionModeEnum.FocusPoint)
            {
                IsFocusPointMovementOngoing = false;
            }
        }

        private void CheckObliqueSliceState(Vector3D originalNormal, Vector3D currentNormal)
        {
            var cosineOfTilt = Vector3D.DotProduct(originalNormal, currentNormal);
            // Example: a tilt of 30 degrees gives 0.866, which keeps the type title; a tilt of 60
            // degrees gives 0.5, which is below 0.7071 and gives the oblique text. A normal
            // flipped past 90 degrees gives a negative value, which also counts as oblique.
            Title = cosineOfTilt < _sin45Degrees
                ? _isObliqueText
                : MFTypeExtensions.ToTextResource(MFTypeExtensions.GetMFType(this));
        }

        private static void DefineMapV1()
        {
            // Map version 1 stores only SliceTransform, so the gesture angle, the requests and the
            // flags are not persisted.
            var metaClass = MetaDataMapper.DefineMap<SidexisMediaFrameSlice>(1,
                "Evvovik.Sidexis.Business.Common.MediaFrame.SidexisMediaFrameSlice", true);
            metaClass.Prop<Matrix3D, Matrix3D>(
                sidexisMediaFrameSlice => sidexisMediaFrameSlice.SliceTransform, null, null, null);
        }
    }
}
