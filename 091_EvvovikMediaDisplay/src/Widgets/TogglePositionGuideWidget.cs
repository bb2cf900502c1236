/*
 * A toggle command widget that shows or hides position-guide annotations in a 3D imaging
 * workspace, and it accepts only that workspace type as its context. The checked state is computed
 * on every read from the annotations themselves. Executing writes that state into the workspace's
 * annotation-hidden flag and then asks for the widget command to be refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell;
using VelnoLin.Shell.Widgets.CommandWidgets;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Evvovik.MediaDisplay.Widgets
{
    public partial class TogglePositionGuideWidget : ToggleCommandWidgetModelBase<IMediaWorkspaceModel>
    {
        public override IEnumerable<Type> AcceptableContextTypes
        {
            get { return new List<Type> { typeof(IImaging3DWorkspace) }; }
        }

        public override bool IsChecked
        {
            get
            {
                var imaging3DWorkspace = Imaging3DWorkspace;
                if (imaging3DWorkspace != null)
                {
                    // If no frame holds a position-guide annotation, All over the empty list
                    // returns true, so the widget reads as checked.
                    return imaging3DWorkspace
                        .MediaFrames
                        .SelectMany(mediaFrameModel => mediaFrameModel.Annotations.Where(annotationModel => annotationModel.IsPositionGuideAnnotation()))
                        .ToList()
                        .All(annotationModel => !annotationModel.IsHidden);
                }

                // A missing context, or one that is not an imaging workspace, always reads as
                // unchecked.
                return false;
            }
        }

        private IImaging3DWorkspace Imaging3DWorkspace
        {
            get { return Context as IImaging3DWorkspace; }
        }

        protected override bool CanExecuteCommand()
        {
            var imaging3DWorkspace = Imaging3DWorkspace;
            // A null context yields false through the null-conditional, so the command runs only
            // when a workspace with a frame collection is present.
            return imaging3DWorkspace?.MediaFrames != null;
        }

        protected override void ExecuteCommand()
        {
            // IsChecked is read before anything changes. When every guide is visible (true),
            // annotations become hidden; otherwise they become shown.
            Imaging3DWorkspace.IsAnnotationHidden = IsChecked;
            UpdateWidgetCommand?.Invoke();
        }
    }
}
