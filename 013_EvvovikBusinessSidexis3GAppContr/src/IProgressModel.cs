using System;
using System.ComponentModel;

namespace Evvovik.Business.Sidexis3GApp.Contracts
{
    /// <summary>
    /// Changes to title, details or percentage are raised through PropertyChanged, so bound views
    /// update while the task runs.
    /// </summary>
    public interface IProgressModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Unique id of the progress item.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// A simple title, not longer than 100 characters. 
        /// It should summarize what is going on.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// A longer description, maximum of 200 characters.
        /// It should allow a user to find out which concrete item we are processing (i.e. which image is process).
        /// </summary>
        string LongDescription { get; set; }

        /// <summary>
        /// The progress as scale from 0% to 100%. 
        /// </summary>
        float ProgressValue { get; set; }
    }
}
