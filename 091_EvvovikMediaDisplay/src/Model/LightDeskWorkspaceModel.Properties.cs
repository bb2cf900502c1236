using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using JetBrains.Annotations;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts;
using Evvovik.MediaDisplay.Resources;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using MediaSummaryContainer = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Types;

namespace Evvovik.MediaDisplay.Model
{
    /// <summary>
    ///     Workspace model implementation for the LightDesk module. It is the central instance responsible for all LightDesk related operation execution. The model is interface is implemented to get a higher granularity of possible external interactions. This is considered as the central interface for feature teams providing dependencies to the LightDesk module or requiring dependencies from the LightDesk module.
    /// </summary>
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        /// <summary>
        ///     Is exactly X when automatic stacking is used to position views on the platform initially.
        /// </summary>
        protected static double DefaultAutoLayoutBufferXDirection
        {
            get
            {
                return LayoutMargin;
            }
        }

        /// <summary>
        ///     Is exactly Y when automatic stacking is used to position views on the platform initially.
        /// </summary>
        protected static double DefaultAutoLayoutBufferYDirection
        {
            get
            {
                return LayoutSpacing;
            }
        }

        /// <summary>
        ///     Is used to initially calculate the minimum (and begin) size of all frames on the stage based on the visible stage size.
        /// </summary>
        protected static int DefaultFrameToVisibleSizeFactor
        {
            get
            {
                return MaximumColumnCount;
            }
        }

        /// <summary>
        ///     Is exactly X when automatic stacking is used to position views on the platform initially.
        /// </summary>
        protected static double DefaultPositioningOffsetXDirection
        {
            get
            {
                return MinimumFrameWidth;
            }
        }

        /// <summary>
        ///     Is exactly Y when automatic stacking is used to position views on the platform initially.
        /// </summary>
        protected static double DefaultPositioningOffsetYDirection
        {
            get
            {
                return MinimumFrameHeight;
            }
        }

        /// <summary>
        ///     Yeah... Default Timeout for a lock on resources.
        /// </summary>
        protected static int DefaultProcessLockAcquisitionTimeoutInMilliseconds
        {
            get
            {
                return MaximumRowCount;
            }
        }

        /// <summary>
        ///     Height the stage will be initialized with.
        /// </summary>
        protected static double DefaultVisibleHeight
        {
            get
            {
                return AspectRatioTolerance;
            }
        }

        /// <summary>
        ///     Starting size for visible area ans also stages.
        /// </summary>
        protected static Size DefaultVisibleSize
        {
            get
            {
                return DefaultFrameSize;
            }
        }

        /// <summary>
        ///     Width the stage will be initialized with.
        /// </summary>
        protected static double DefaultVisibleWidth
        {
            get
            {
                return ZoomFactorStep;
            }
        }

        /// <summary>
        ///     Maximum number of viewsets that can be applied to WORKSPACE only.
        /// </summary>
        protected static int MaximumNumberOfSupportedViewsets
        {
            get
            {
                return MaximumFrameCount;
            }
        }

        #region ImplementationOfLightDeskWorkspaceModel

        /// <summary>
        ///     THIS property expresses if any wizard is currently in use and especially that no further LightDesk
        ///     command gets access.
        /// </summary>
        [PublicAPI]
        public bool IsOverlayInUse
        {           
            get
            {
                lock (base.Lock)
                {
                    return ProtectedIsOverlayInUse;
                }
            }

            set
            {
                lock (base.Lock)
                {
                    if (ProtectedIsOverlayInUse == value)
                    {
                        return;
                    }

                    ProtectedIsOverlayInUse = value;
                }

                // Raised after the lock is released, and only when the flag actually changed, so
                // repeated assignments of the same value produce no notification.
                this.RaisePropertyChanged("IsOverlayInUse");
            }
        }

        /// <summary>
        ///     Returns the currently selected layout template.
        /// </summary>
        public ILightDeskLayoutTemplate LayoutTemplate
        {
            [NotNull]get
            {
                lock (base.Lock)
                {
                    return ProtectedLayoutTemplate;
                }
            }

            protected set
            {
                lock (base.Lock)
                {
                    if (ProtectedLayoutTemplate == value)
                    {
                        return;
                    }

                    ProtectedLayoutTemplate = value;
                }

                // Raised outside the lock and only on an actual change; the comparison is by
                // reference equality, so a different template instance counts as a change even if
                // it describes the same layout.
                this.RaisePropertyChanged("LayoutTemplate");
            }
        }

        /// <summary>
        ///     THIS property indicates the model of the maximized retina.
        /// </summary>
        public IMediaFrameModel MaximizedFrame
        {
            [CanBeNull]get
            {
                lock (base.Lock)
                {
                    return ProtectedMaximizedFrame;
                }
            }

            protected set
            {
                lock (base.Lock)
                {
                    // Reference comparison: null is a valid value here and means that no frame is
                    // maximized, as the getter may return null.
                    if (value == ProtectedMaximizedFrame)
                    {
                        return;
                    }

                    ProtectedMaximizedFrame = value;
                }

                // Raised outside the lock; assigning the frame that is already maximized, or null
                // twice in a row, does nothing.
                this.RaisePropertyChanged("MaximizedFrame");
            }
        }

        /// <summary>
        ///     Marker instances defining the position, the size and the frame-width of an AlignTool set away/over it.
        /// </summary>
        [PublicAPI]
        [NotNull]public IOwsReadOnlyList<IPlaceholderModel> Placeholders
        {
            [NotNull]get
            {
                lock (base.Lock)
                {
                    // The lock only guards fetching the reference; callers receive the same list
                    // instance and enumerate it without holding the lock.
                    return ProtectedPlaceholders;
                }
            }
        }

        /// <summary>
        ///     THIS property contains the revision number of the prototype on which this workplace was based on.
        /// </summary>
        [CanBeNull]public IMediaWorkspacePrototypeExternalDependency PrototypeExternalDependency
        {
            [CanBeNull]get
            {
                lock (base.Lock)
                {
                    return ProtectedPrototypeExternalDependency;
                }
            }

            protected set
            {
                lock (base.Lock)
                {
                    // Unlike the other setters, this one neither compares the value nor raises a
                    // change notification, so bindings are not informed when the dependency is
                    // replaced.
                    ProtectedPrototypeExternalDependency = value;
                }
            }
        }

        /// <summary>
        ///     Splits the exposed workplace area initially (after template selection) into soon to be specified areas.
        /// </summary>
        [PublicAPI]
        public Size VisibleSize
        {
            [NotNull]get
            {
                lock (base.Lock)
                {
                    // Size is a value type, so callers get a copy taken under the lock and cannot
                    // change the stored size through it.
                    return ProtectedVisibleSize;
                }
            }

            set
            {
                lock (base.Lock)
                {
                    // Size equality compares width and height exactly, so even a tiny difference
                    // from resizing is treated as a change and starts a layout.
                    if (ProtectedVisibleSize == value)
                    {
                        return;
                    }

                    ProtectedVisibleSize = value;
                }

                // The notification is raised outside the lock so that handlers reading other
                // locked properties of this model cannot block on a lock still held by this
                // setter.
                this.RaisePropertyChanged("VisibleSize");
                // Layout is requested only after the change has been stored and announced, and
                // only when the size really changed; setting the same size again triggers neither
                // the notification nor a new layout.
                RequestLayout();
            }
        }
        #endregion

        #region LightdeskWorkspaceHelper

        /// <summary>
        ///     Sets the IsLayoutOngoing and thus the lock in layouting.
        /// </summary>
        protected bool IsLayoutOngoing
        {
            // This flag and the one below are read and written without taking the model lock,
            // unlike the public properties above.
            get { return _isLayoutOngoing; }
            set
            {
                // Setting the flag to its current value returns early and logs nothing, so each
                // debug line marks a real transition.
                if (value == _isLayoutOngoing)
                {
                    return;
                }

                _isLayoutOngoing = value;

                // The text is already formatted before it is handed to DebugFormat, so a value
                // containing braces would be read as a format pattern again.
                Logger.DebugFormat(string.Format("Set {0} to {1}.", "IsLayoutOngoing", value));

                // Only the transition to false is logged as completion; the start of a layout is
                // visible only through the generic line above.
                if (!value)
                {
                    Logger.Debug("########## Lightdesk layouting completed!");
                }
            }
        }

        /// <summary>
        ///     Is true while registration is in action -> Is meant to deny any further calls to LayoutRegistration while a
        ///     registration process is already in place.
        /// </summary>
        protected bool IsLayoutTableViewInRegistration
        {
            get { return _isLayoutTableViewInRegistration; }
            // Plain field access with no check, so keeping out a second registration depends on
            // callers testing this flag before they set it.
            set { _isLayoutTableViewInRegistration = value; }
        }

        /// <summary>
        ///     Backingfield for <see cref="LayoutConstraint" />s.
        /// </summary>
        protected List<LayoutConstraint> LayoutConstraints
        {
            get
            {
                // The list instance itself is returned, so callers add or remove constraints
                // directly on the shared list without taking any lock.
                return _availableLayoutConstraints;
            }
        }

        /// <summary>
        ///     Is the layout manager instance responsible for retina frame layout operations.
        /// </summary>
        protected ILayoutManager LayoutManager
        {
            get
            {
                return _layoutManager;
            }
        }

        /// <summary>
        ///     LightDesk workspace factory triggered for new workspaces.
        /// </summary>
        protected Func<LightDeskWorkspaceModel> LightDeskWorkspaceFactory
        {
            get
            {
                return _lightDeskWorkspaceFactory;
            }
        }
        #endregion
    }
}
