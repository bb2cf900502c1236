/*
 * Declares one progress entry with short and long description texts, a float progress value and a
 * read-only Guid identifier.
 */
using System;
using System.ComponentModel;

namespace Evvovik.Sidexis.Business.Common.Contracts.ProgressMessages
{
    public interface IProgressModel : INotifyPropertyChanged
    {
        string Description { get; set; }
        string LongDescription { get; set; }
        float ProgressValue { get; set; }
        Guid Id { get; }
    }
}
