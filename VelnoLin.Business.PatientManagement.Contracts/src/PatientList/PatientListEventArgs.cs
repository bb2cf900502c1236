using System.ComponentModel;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.EventArguments;

namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    /// <summary>
    /// The filter of a patient list.
    /// </summary>
    public class FilterInfo
    {
        /// <summary>
        /// Only patients of this attending doctor are listed; null for all.
        /// </summary>
        public IUserModel AttendingDoctor { get; set; }

        /// <summary>
        /// Only deleted (true) or not deleted (false) patients are listed; null for both.
        /// </summary>
        public bool? DeletedFlag { get; set; }

        public string SearchText { get; set; }
    }

    /// <summary>
    /// The sort order of a patient list.
    /// </summary>
    public class SortInfo
    {
        public string SortColumn { get; set; }

        public ListSortDirection SortDirection { get; set; }
    }

    /// <summary>
    /// The filter of a patient list before and after a change.
    /// </summary>
    public class FilterInfoChangedEventArgs : OwsValueChangedEventArgs<FilterInfo>
    {
        public FilterInfoChangedEventArgs(FilterInfo oldValue, FilterInfo newValue)
            : base(oldValue, newValue)
        {
        }
    }

    /// <summary>
    /// The sort order of a patient list before and after a change.
    /// </summary>
    public class SortInfoChangedEventArgs : OwsValueChangedEventArgs<SortInfo>
    {
        public SortInfoChangedEventArgs(SortInfo oldValue, SortInfo newValue)
            : base(oldValue, newValue)
        {
        }
    }
}
