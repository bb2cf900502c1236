#region Using Directives

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;

#endregion

namespace CustomBootstrapper.Tools
{
    /// <summary>
    /// Baseclass for observable objects which verifies the raised
    /// <see cref="PropertyChanged"/> event arguments in debug builds.
    /// </summary>
    public abstract class PropertyNotifyBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when a property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Verifies whether the specified string is a valid property in 
        /// the current instance.
        /// </summary>
        /// <param name="propertyName">A <see cref="String"/>.</param>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Catches property names misspelled in OnPropertyChanged calls; the Conditional
            // attribute removes these calls outside DEBUG builds.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
                Debug.Fail("Invalid property name: " + propertyName);
        }
        ///<summary>
        /// Occurs when a property value has changed.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.VerifyPropertyName(propertyName);
            // The delegate is copied first, so an unsubscribe between the null check and the call
            // cannot make it null.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
    }
}
