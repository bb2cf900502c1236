namespace Evvovik.Planning.Api.Progress.Annotations
{
    using System;

    /// <summary>
    /// Marks a method that raises <c>PropertyChanged</c> for the property named by its parameter
    /// (code analysis only, no runtime behaviour).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute()
        {
        }

        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; }
    }
}
