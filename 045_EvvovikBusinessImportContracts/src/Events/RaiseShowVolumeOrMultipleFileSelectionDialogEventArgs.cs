/*
 * Payload holding a list of file paths and an optional previous view, set only through the
 * constructor.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Shell.Contracts.Layout;

namespace Evvovik.Business.Import.Contracts.Events
{
    public class RaiseShowVolumeOrMultipleFileSelectionDialogEventArgs : EventArgs
    {
        public RaiseShowVolumeOrMultipleFileSelectionDialogEventArgs(IList<string> fileSelectionList = null,
            LayoutableView previousView = null)
        {
            // The list is stored as passed, so omitting it leaves FilesSelectionList null.
            FilesSelectionList = fileSelectionList;
            PreviousView = previousView;
        }

        public IList<string> FilesSelectionList { get; private set; }

        public LayoutableView PreviousView { get; private set; }
    }
}
