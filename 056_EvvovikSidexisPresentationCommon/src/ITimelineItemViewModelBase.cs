using System;
using System.ComponentModel;
using VelnoLin.Tools.Extensions.Mixins;
using System.Windows.Media;
using VelnoLin.Tools.EventArguments;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaTimeline;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspace;

namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    /// <summary>
    /// Contract for one image entry shown in the timeline and the media workspace; the same
    /// instance is reached from several timelines through IWorkstationItemViewModel, so state
    /// changes here show everywhere.
    /// </summary>
    public interface ITimelineItemViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Sets / gets a value indicating whether the item is to be considered enabled.
        /// Disabled items are not selectable and can not be interacted with otherwise.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is previewed.
        /// </summary>
        /// <value><c>true</c> if this instance is previewed; otherwise, <c>false</c>.</value>
        bool IsPreviewed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <remarks>
        /// Use this setter when selection behaviour should apply.
        /// Use the setter of <see cref="IOws3DrowaView"/> IsSelected instead if you only want to change visualization.
        /// </remarks>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        bool IsSelected { get; set; }

        /// <summary>
        /// Gets the point in time of the item to be used for e.g. Sorting
        /// </summary>
        /// <value>The date time to sort by.</value>
        DateTime DateTimeToSortBy { get; }

        /// <summary>
        /// The date name of this instance.
        /// </summary>
        string GroupName { get; }

        /// <summary>
        /// Gets of sets a value indicating wether this instance's brushes need an update.
        /// Used as a flag in UI scenarios to determine when brushes may be reset due to new showOnlyInspectorImages being set.
        /// </summary>
        bool BrushUpdateRequired { get; set; }

        /// <summary>
        /// Gets the path to the preview image of this instance.
        /// </summary>
        string PreviewImagePath { get; }

        /// <summary>
        /// Gets an instance of <see cref="Brush"/> ready for displaying without borders.
        /// </summary>
        Brush BrushWithoutBorder { get; }

        /// <summary>
        /// Gets an instance of <see cref="Brush"/> ready for displaying with selected borders.
        /// </summary>
        Brush BrushWithSelectedBorder { get; }

        /// <summary>
        /// Gets an instance of <see cref="Brush"/> ready for displaying with previewed borders.
        /// </summary>
        Brush BrushWithPreviewedBorder { get; }

        /// <summary>
        /// Gets an instance of <see cref="Brush"/> ready for displaying without borders.
        /// </summary>
        Brush MirrorBrushWithoutBorder { get; }

        /// <summary>
        /// Gets an instance of <see cref="Brush"/> ready for displaying with selected borders.
        /// </summary>
        Brush MirrorBrushWithSelectedBorder { get; }

        /// <summary>
        /// Gets an instance of <see cref="Brush"/> ready for displaying with previewed borders.
        /// </summary>
        Brush MirrorBrushWithPreviewedBorder { get; }

        /// <summary>
        /// Gets the opacity of the image drawn according to this factor.
        /// </summary>
        double Opacity { get; set; }

        /// <summary>
        /// Gets the creation date time of this instance.
        /// </summary>
        DateTime CreationDateTime { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has diagnosis.
        /// </summary>
        bool HasDiagnosis { get; }

        /// <summary>
        /// Gets or sets the name of this instance.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the verbose name of this instance.
        /// </summary>
        string VerboseName { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is locked.
        /// </summary>
        bool IsLocked { get; set; }

        /// <summary>
        /// Gets the attached data unique identifier.
        /// </summary>
        Guid AttachedDataGuid { get; }

        /// <summary>
        /// Updates the position of the image appropriately.
        /// </summary>
        void FlowStackIfNeeded();

        /// <summary>
        /// Makes the timeline image use the respective brushes.
        /// </summary>
        /// <param name="brush">The <see cref="Brush"/> instance to be applied.</param>
        void SetBrushes(Brush brush);

        /// <summary>
        /// Does the mouse leave behaviour.
        /// </summary>
        void DoMouseLeaveBehaviour();

        /// <summary>
        /// Does the mouse enter behaviour.
        /// </summary>
        void DoMouseEnterBehaviour();

        /// <summary>
        /// Raised after SetBrushes has applied new brushes, so bound views can refresh the normal
        /// and mirror images.
        /// </summary>
        event EventHandler BrushesUpdated;
        /// <summary>
        /// Raised by DoMouseEnterBehaviour so views can react to hover without holding a reference
        /// to the control.
        /// </summary>
        event Action MouseEnterBehaviourEvent;
        /// <summary>
        /// Raised by DoMouseLeaveBehaviour, the counterpart of MouseEnterBehaviourEvent.
        /// </summary>
        event Action MouseLeaveBehaviourEvent;
        /// <summary>
        /// Signals that Opacity changed and brushes must be redrawn with the new factor.
        /// </summary>
        event Action UpdateBrushOpacity;
        /// <summary>
        /// Raised by FlowStackIfNeeded so the owning view can reposition the image.
        /// </summary>
        event Action FlowStackIfNeededEvent;
        /// <summary>
        /// Carries selection changes of this item to the timeline, which keeps SelectedItems in
        /// step.
        /// </summary>
        event EventHandler<OwsItemSelectionChangedArgs<ITimelineItemViewModelBase>> ItemSelectedEvent;

        /// <summary>
        /// Handles a right click on the item in the timeline.
        /// </summary>
        void HandleRightClick();

        /// <summary>
        /// Selects only this instance, deselecting all others.
        /// </summary>
        void SelectExclusive();

        /// <summary>
        /// Forces the bound view to redraw this item.
        /// </summary>
        void RefreshUI();
    }
}
