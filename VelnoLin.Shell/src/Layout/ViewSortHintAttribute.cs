using System;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// Orders the views of one region: lower hints come first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ViewSortHintAttribute : Attribute
    {
        public ViewSortHintAttribute(string sortHint)
        {
            SortHint = sortHint;
        }

        public string SortHint { get; }
    }
}
