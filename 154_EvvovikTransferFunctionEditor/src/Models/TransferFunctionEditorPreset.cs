using System;
using JetBrains.Annotations;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;

namespace Evvovik.TransferFunctionEditor.Models
{
    /// <summary>
    /// This model describes a user-saved TransferFunctionEditor Preset.
    /// </summary>
    public class TransferFunctionEditorPreset
    {
        /// <summary>
        /// Creates a new instance of <see cref="TransferFunctionEditorPreset"/>.
        /// </summary>
        public TransferFunctionEditorPreset()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="TransferFunctionEditorPreset"/>.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="id"></param>
        /// <param name="ghostID"></param>
        /// <param name="isImmutable"></param>
        /// <param name="regionBounds"></param>
        /// <param name="presetControlPoints"></param>
        public TransferFunctionEditorPreset(string title, Guid id, Guid ghostID, bool isImmutable, double[] regionBounds, List<PresetControlPoint> presetControlPoints)
        {
            // No argument is validated. Title may be null or repeat another preset's title, and
            // uniqueness of Id is not enforced here.
            Title = title;
            Id = id;
            GhostId = ghostID;
            IsImmutable = isImmutable;
            // The array is stored by reference, not copied, so later changes the caller makes to
            // it show up in this preset. Its length and ordering are not checked here.
            RegionBounds = regionBounds;
            // The list is kept as the same instance the caller passed, so adding or removing
            // points through either reference changes both. Null is accepted and not replaced with
            // an empty list.
            ControlPoints = presetControlPoints;
        }

        /// <summary>
        /// Gets or sets the users Title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the unique Identifier
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the Id of the original Preset if this is a derived Preset
        /// </summary>
        public Guid GhostId { get; set; }

        /// <summary>
        /// Gets or sets if the Preset is read-only. This is the case for system default Presets and derived Presets.
        /// </summary>
        public bool IsImmutable { get; set; }

        /// <summary>
        /// Gets or sets the bounds of the defined region.
        /// </summary>
        [UsedImplicitly] public double[] RegionBounds { get; set; }

        /// <summary>
        /// Gets or sets the stored list of ControlPoints.
        /// </summary>
        public List<PresetControlPoint> ControlPoints { get; set; }
    }
}
