/*
 * A volume slice media frame that lets the user tilt the slice about its U or V axis or about its
 * normal, and keeps the committed tilt in SliceTransform. While an EndoLayoutInteraction runs in
 * rotation mode, each request adds its angle to a running total. UpdateEffectiveSlice then
 * rebuilds EffectiveSlice from the focus point, the committed transform and that running rotation,
 * and publishes user requests for other slices. When the interaction finishes, the running
 * rotation is folded into SliceTransform and the request is reset. After every update the slice
 * counts as oblique once its normal is more than 45 degrees from the original normal, and Title
 * changes with it.
 */
using System;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Common.Resources.Properties;
using OrientedRectangle = VelnoLin.Tools.Extensions.Media.OrientedRectangle;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace Evvovik.Sidexis.Business.Common.MediaFrame
{
    [MediaFrameDtoTypeKey("SidexisMediaFrameSlice")]
    public class SidexisMediaFrameSlice : MediaFrameVolSliceModel, ISidexisMediaFrameSlice
    {
        public SidexisMediaFrameSlice(MediaFrameBaseDIArgs diArgs)
            : base(diArgs)
        {
            // Starts with no tilt: identity transforms, a zero angle, and a zero-angle X-axis
            // request as both the default and the current request, so UpdateEffectiveSlice takes
            // its unrotated branch.
            SliceTransform = Matrix3D.Identity;
            _ongoingRotation = Matrix3D.Identity;
            _currentAngle = 0;
            _defaultRotationRequest = new AxisRotationRequest(RotationAxis.XAxis, 0);
            _userRotationRequest = _defaultRotationRequest;
            _axisReferencePoint = new Point3D(0, 0, 0);

            AxisRotationAngles = new Rotation(0, 0, 0);
            // Changed range since negative angles mean inverse axis rotation
            RotationAngleRange = RangeWithDefault.Of<double>(-90, 90, 0);

            // Define UI copy mapper
            CopyMapper.DefineMap<SidexisMediaFrameSlice, SidexisMediaFrameSlice>().Prop(slice => slice.SliceTransform);
        }

        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        /// <summary>
        /// The committed tilt, applied to the focus-point axes and origin on every
        /// UpdateEffectiveSlice. The copy mapper and the version-1 metadata mapping both carry only
        /// this property.
        /// </summary>
        public Matrix3D SliceTransform { get; private set; }
        /// <summary>
        /// Working copy: Matrix3D is a value type, so Append must run on a variable and the result
        /// is then assigned back to SliceTransform.
        /// </summary>
        private Matrix3D _sliceTransformHelper;
        /// <summary>
        /// Rotation of the interaction in progress, about the focus reference point; identity when
        /// no rotation is running.
        /// </summary>
        private Matrix3D _ongoingRotation;
        /// <summary>
        /// Sum in degrees of the request angles since the rotation started; each update rotates by
        /// this total, not by the single step.
        /// </summary>
        private double _currentAngle;

        public bool IsRotationFinished
        {
            get { return _isRotationFinished; }
            set
            {
                _isRotationFinished = value;
                RaisePropertyChanged("IsRotationFinished");
            }
        }

        /// <summary>
        /// SliceRotationFinished commits only while this is false. After committing it raises a
        /// change to true and then clears the field directly without notification, so the field is
        /// false after every call unless it is set again from outside.
        /// </summary>
        private bool _isRotationFinished = false;
        private bool _isObliqueSlice = false;

        /// <summary>
        /// For unit normals the dot product is the cosine of the angle between them, and cos 45°
        /// equals this value, so a smaller dot product means more than 45 degrees apart.
        /// </summary>
        private readonly double _sin45Degrees = Math.Sqrt(2) / 2;
        private readonly string _isObliqueText = Resources.MediaFrame_IsOblique;

        public string Title
        {
            // Oblique slices show one fixed resource text; all other slices show the text for this
            // frame's media-frame type.
            get { return _isObliqueSlice ? _isObliqueText : MFTypeExtensions.ToTextResource(MFTypeExtensions.GetMFType(this)); }
        }

        private AxisRotationRequest _rotationSynchroRequest;
        /// <summary>
        /// Zero-angle X-axis request used to end a rotation; assigning it makes
        /// UpdateEffectiveSlice take its unrotated branch.
        /// </summary>
        private AxisRotationRequest _defaultRotationRequest;
        private AxisRotationRequest _userRotationRequest;
        private bool _isAxisRotationOngoing;
        private bool _isFocusPointMovementOngoing;


        /// <summary>
        /// The current axis rotation
        /// </summary>
        public AxisRotationRequest AxisRotationRequest
        {
            get { return _userRotationRequest; }
            set
            {
                _userRotationRequest = value;
                RaisePropertyChanged("AxisRotationRequest");
                // Every assignment recomputes the slice, so each interaction step rebuilds
                // EffectiveSlice at once.
                UpdateEffectiveSlice();
            }
        }

        public Rotation AxisRotationAngles { get; set; }

        public RangeWithDefault<double> RotationAngleRange { get; set; }

        /// <summary>
        /// The other slices are synchronized with this rotation request
        /// </summary>
        public AxisRotationRequest RotationSynchroRequest
        {
            get { return _rotationSynchroRequest; }
            set
            {
                // Only raises a notification. UpdateEffectiveSlice publishes requests marked
                // internal and republishes only requests that are not, so a slice that applies a
                // received request does not send it back.
                _rotationSynchroRequest = value;
                RaisePropertyChanged("RotationSynchroRequest");
            }
        }

        private Point3D _axisReferencePoint;

        public Point3D AxisReferencePoint
        {
            get { return _axisReferencePoint; }
            set
            {
                // Set by every UpdateEffectiveSlice to the point where the focus reference point
                // meets the current effective plane.
                _axisReferencePoint = value;
                RaisePropertyChanged("AxisReferencePoint");
            }
        }

        /// <summary>
        /// Represents the rotation of the slice
        /// </summary>
        public bool IsAxisRotationOngoing
        {
            get { return _isAxisRotationOngoing; }
            private set
            {
                CompareSetRaiseProperty(ref _isAxisRotationOngoing, value, "IsAxisRotationOngoing");
            }
        }

        /// <summary>
        /// In case of zoom: follow the focus ellipse
        /// </summary>
        public bool IsFocusPointMovementOngoing
        {
            get { return _isFocusPointMovementOngoing; }
            private set
            {
                CompareSetRaiseProperty(ref _isFocusPointMovementOngoing, value, "IsFocusPointMovementOngoing");
            }
        }


        /// <summary>
        /// A helper to track the state of the slice in case of oblique slice re-orientation
        /// </summary>
        private Vector3D ReferenceNormal
        {
            // Normal of the untilted slice, the baseline for the 45-degree oblique test.
            get { return Slice.Normal; }
        }

        private void OnEndoInteractionStarted(IInteraction interaction)
        {
            var endoInteraction = interaction as EndoLayoutInteraction;
            // Only EndoLayoutInteraction instances get this handler, through InteractionChanged,
            // so any other type is a contract breach.
            if (endoInteraction == null)
                throw new ArgumentException("This callback may only be called with an EndoLayoutInteraction!");

            if (endoInteraction.EndoInteractionMode == EndoLayoutInteraction.EndoInteractionModeEnum.Rotation)
            {
                // Restarts the running rotation before the flag is raised, so the first step
                // starts from the committed transform.
                SliceRotationStarted();
                IsAxisRotationOngoing = true;
            }
            else if (endoInteraction.EndoInteractionMode == EndoLayoutInteraction.EndoInteractionModeEnum.Zoom)
            {
                IsFocusPointMovementOngoing = true;
            }
        }

        private void OnEndoInteractionOngoing(AxisRotationRequest axisRotationRequest)
        {
            // Goes through the property setter, which recomputes EffectiveSlice for this step.
            AxisRotationRequest = axisRotationRequest;
        }

        private void OnEndoInteractionFinished(IInteraction interaction)
        {
            var endoInteraction = interaction as EndoLayoutInteraction;
            if (endoInteraction == null)
                throw new ArgumentException("This callback may only be called with an EndoLayoutInteraction!");

            if (endoInteraction.EndoInteractionMode == EndoLayoutInteraction.EndoInteractionModeEnum.Rotation)
            {
                // Commits the running rotation before the flag is cleared.
                SliceRotationFinished();
                IsAxisRotationOngoing = false;
            }
            else if (endoInteraction.EndoInteractionMode == EndoLayoutInteraction.EndoInteractionModeEnum.Zoom)
            {
                IsFocusPointMovementOngoing = false;
            }
        }

        /// <summary>
        /// Tests whether the given interaction is handled by this media frame (<see cref="NoSpecificInteraction"/> or <see cref="EndoLayoutInteraction"/>).
        /// </summary>
        /// <param name="interaction">The interaction to test.</param>
        /// <returns>True if the interaction is supported, otherwise false.</returns>
        public override bool CanHandleInteraction(IInteraction interaction)
        {
            return interaction is EndoLayoutInteraction || base.CanHandleInteraction(interaction);
        }

        public void ResetSliceRotation()
        {
            // Discards both the committed and the running tilt, then recomputes, which returns the
            // slice to its untransformed axes.
            _currentAngle = 0;
            _ongoingRotation = Matrix3D.Identity;
            SliceTransform = Matrix3D.Identity;
            UpdateEffectiveSlice();
        }

        public void SliceRotationStarted()
        {
            // Leaves SliceTransform as it is; only the running part starts over.
            _currentAngle = 0;
            _ongoingRotation = Matrix3D.Identity;
        }

        public void SliceRotationFinished()
        {
            if (!_isRotationFinished)
            {
                var sliceTransform = SliceTransform;
                _sliceTransformHelper = sliceTransform;
                // Append multiplies the committed tilt by the running rotation, so the running
                // rotation applies after the existing tilt.
                _sliceTransformHelper.Append(_ongoingRotation);
                SliceTransform = _sliceTransformHelper;

                // Cleared before the request is reset, because that assignment recomputes the
                // slice from the new SliceTransform with no running rotation.
                _currentAngle = 0;
                _ongoingRotation = Matrix3D.Identity;

                AxisRotationRequest = _defaultRotationRequest; // reset
                IsRotationFinished = true;
            }
            _isRotationFinished = false;

            // The normal comes from the final effective axes, after the reset above has rebuilt
            // them.
            var currentNormal = Vector3D.CrossProduct(EffectiveSlice.U, EffectiveSlice.V);
            CheckObliqueSliceState(ReferenceNormal, currentNormal);
        }

        public void DeregisterEndoInteractionCallbacks(EndoLayoutInteraction endoInteraction)
        {
            if (endoInteraction != null)
            {
                // Must mirror the three subscriptions made in InteractionChanged, or this frame
                // keeps receiving events from a replaced interaction.
                endoInteraction.InteractionStarted -= OnEndoInteractionStarted;
                endoInteraction.PerformInteraction -= OnEndoInteractionOngoing;
                endoInteraction.InteractionFinished -= OnEndoInteractionFinished;
            }
        }

        protected override void InteractionChanged(IInteraction oldInteraction, IInteraction newInteraction)
        {
            var endoLayoutInteraction = newInteraction as EndoLayoutInteraction;
            if (endoLayoutInteraction != null)
            {
                // Rotation and zoom events of the new endo interaction drive this frame through
                // these three handlers.
                endoLayoutInteraction.InteractionStarted += OnEndoInteractionStarted;
                endoLayoutInteraction.PerformInteraction += OnEndoInteractionOngoing;
                endoLayoutInteraction.InteractionFinished += OnEndoInteractionFinished;
            }
            else
            {
                var oldEndoLayoutInteraction = oldInteraction as EndoLayoutInteraction;
                if (oldEndoLayoutInteraction != null)
                {
                    DeregisterEndoInteractionCallbacks(oldEndoLayoutInteraction);
                }

                // Whenever no specific interaction is chosen, this frame falls back to a new
                // EndoLayoutInteraction.
                if (newInteraction is NoSpecificInteraction)
                {
                    var defaultInteraction = new EndoLayoutInteraction();
                    SetInteraction(defaultInteraction);
                }
            }
        }

        protected override void UpdateEffectiveSlice()
        {
            // The slice axes pass through the ROI's current transform and are normalized, then
            // pass through SliceTransform. refPoint is the focus position in world coordinates:
            // rotations pivot around it, and the plane is moved to contain it.
            var transform = FocusPoint.Roi.CurrentTransform.GetFinalMatrix();
            var u = transform.Transform(Slice.U);
            u.Normalize();
            var v = transform.Transform(Slice.V);
            v.Normalize();
            var refPoint = FocusPoint.Roi.RoiToWorld(FocusPoint.RoiPosition);

            var mat = SliceTransform;
            var newU = mat.Transform(u);
            var newV = mat.Transform(v);
            var newN = Vector3D.CrossProduct(newU, newV);
            var originalP = SliceTransform.Transform(Slice.P);
            // A non-zero request angle takes the rotating branch. A zero angle, as in the default
            // request, only moves the plane onto refPoint.
            if (Math.Abs(AxisRotationRequest.Angle) > 0)
            {
                // exclude all but u and v from rotation
                var ponUV = newU;
                var ponVU = newV;
                Vector3D resultNormal = newN;
                if (AxisRotationRequest.RotationAxis == RotationAxis.XAxis)
                {
                    // Rotating about U keeps U fixed; only V and the origin turn.
                    var u2Angle = AxisRotationRequest.Angle;
                    // The rotation is rebuilt from the running total: steps of 5 and 3 degrees
                    // give one 8-degree rotation about U through refPoint.
                    _currentAngle += u2Angle;

                    var u2Rotater = new RotateTransform3D(new AxisAngleRotation3D(newU, _currentAngle), refPoint);
                    _ongoingRotation = u2Rotater.Value;

                    ponVU = u2Rotater.Transform(newV);
                    ponVU.Normalize();
                    originalP = u2Rotater.Transform(originalP);
                    resultNormal = Vector3D.CrossProduct(newU, ponVU);
                }
                else if (AxisRotationRequest.RotationAxis == RotationAxis.YAxis)
                {
                    // The same as the U case, but about V: U and the origin turn and V stays
                    // fixed.
                    var v2Angle = AxisRotationRequest.Angle;
                    _currentAngle += v2Angle;

                    var v2Rotater = new RotateTransform3D(new AxisAngleRotation3D(newV, _currentAngle), refPoint);
                    _ongoingRotation = v2Rotater.Value;

                    ponUV = v2Rotater.Transform(newU);
                    ponUV.Normalize();
                    originalP = v2Rotater.Transform(originalP);
                    resultNormal = Vector3D.CrossProduct(ponUV, newV);
                }
                else
                {
                    // Any other axis turns both U and V about the normal, which leaves the normal
                    // itself unchanged, so resultNormal stays newN.
                    var n2Angle = AxisRotationRequest.Angle;
                    _currentAngle += n2Angle;

                    var n2Rotater = new RotateTransform3D(new AxisAngleRotation3D(newN, _currentAngle), refPoint);
                    _ongoingRotation = n2Rotater.Value;

                    ponUV = n2Rotater.Transform(newU);
                    ponUV.Normalize();
                    ponVU = n2Rotater.Transform(newV);
                    ponVU.Normalize();
                    originalP = n2Rotater.Transform(originalP);
                }

                // Moves the rotated origin along the normal until the plane contains refPoint;
                // this is exact only for a unit normal. For example, n=(0,0,1), originalP=(0,0,2)
                // and refPoint=(1,1,5) give a dot product of 3 and p=(0,0,5).
                var p = originalP + Vector3D.DotProduct(resultNormal, (refPoint - originalP)) * resultNormal;

                EffectiveSlice = new OrientedRectangle{U = ponUV, V = ponVU, P = p};

                if (!AxisRotationRequest.IsInternal)
                {
                    // Only requests that did not come from synchronization are republished, and
                    // they are marked internal so that they stop at the receiving slice.
                    RotationSynchroRequest = new AxisRotationRequest(AxisRotationRequest.RotationAxis, AxisRotationRequest.Angle, true);
                }

                AxisReferencePoint = p;
                CheckObliqueSliceState(ReferenceNormal, resultNormal);
            }
            else
            {
                var p = originalP + Vector3D.DotProduct(refPoint - originalP, newN) * newN;
                EffectiveSlice = new OrientedRectangle {U = newU, V = newV, P = p};
                AxisReferencePoint = p.Copy();
                CheckObliqueSliceState(ReferenceNormal, newN);
            }
        }

        private void CheckObliqueSliceState(Vector3D originalNormal, Vector3D currentNormal)
        {
            // Holds the cosine of the tilt for unit normals: a 60-degree tilt gives 0.5, which is
            // below 0.707 and counts as oblique, while 30 degrees gives 0.866 and does not.
            var angle = Vector3D.DotProduct(originalNormal, currentNormal);
            _isObliqueSlice = angle < _sin45Degrees; // oblique state defined as angle larger than 45 degree
            // Title is raised on every check, not only when the oblique state flips.
            RaisePropertyChanged("Title");
        }

        private static void DefineMapV1()
        {
            // Version-1 metadata mapping under the full type name that carries only
            // SliceTransform.
            MetaDataMapper.DefineMap<SidexisMediaFrameSlice>(1, "Evvovik.Sidexis.Business.Common.MediaFrame.SidexisMediaFrameSlice", true).
                Prop<Matrix3D, Matrix3D>(sidexisMediaFrameSlice => sidexisMediaFrameSlice.SliceTransform);
        }
    }
}
