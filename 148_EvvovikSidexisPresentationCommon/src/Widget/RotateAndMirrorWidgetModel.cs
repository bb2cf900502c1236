/*
 * Command widget model that names IMediaFrameModel as its only acceptable context type and reports
 * its command as always executable.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.CommandWidgets;

namespace Evvovik.Sidexis.Presentation.Common.Widget
{
    public partial class RotateAndMirrorWidgetModel : CommandWidgetModelBase<IMediaFrameModel>
    {
        /// <summary>
        /// Created once per instance; the property returns this same array on every call.
        /// </summary>
        private readonly IEnumerable<Type> acceptableContextTypes = new[] { typeof(IMediaFrameModel) };
     
        public override IEnumerable<Type> AcceptableContextTypes
        {
            get { return acceptableContextTypes; }
        }

        protected override bool CanExecuteCommand()
        {
            return true;
        }

        protected override void ExecuteCommand()
        {
        }
    }
}
