/*
 * Payload holding a count of already opened files and an optional previous view, set only through
 * the constructor.
 */
using System;
using VelnoLin.Shell.Contracts.Layout;

namespace Evvovik.Business.Import.Contracts.Events
{
    public class RaiseFileSelectionDialogEventArgs : EventArgs
    {
        /// <summary>
        /// Called without arguments, it gives a count of 0 and a null view.
        /// </summary>
        public RaiseFileSelectionDialogEventArgs(int alreadyOpenedFiles = 0, LayoutableView previousView = null)
        {
            AlreadyOpenedFiles = alreadyOpenedFiles;
            PreviousView = previousView;
        }

        public int AlreadyOpenedFiles { get; private set; }

        public LayoutableView PreviousView { get; private set; }
    }
}
