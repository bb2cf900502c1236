
namespace Evvovik.Exposure.Client
{
    using VelnoLin.Tools.Weak;
    using System;

    /// <summary>
    /// Informer notifying receivers when current template is changed.
    /// </summary>
    internal sealed class TemplateEditorInformant : ITemplateEditorInformant
    {
        /// <summary>
        /// Notifies receivers of events for modified
        /// </summary>
        private OwsWeakMulticastDelegate _modified =
            OwsWeakMulticastDelegate.CombineUnique(null, new Action<object, EventArgs>(delegate { }));

        /// <summary>
        /// Occurs when any modification in current template occurs.
        /// </summary>
        public event EventHandler Modified
        {
            add
            {
                // CombineUnique is used so that a handler added twice is stored once and raised
                // once per signal.
                this._modified = OwsWeakMulticastDelegate.CombineUnique(this._modified, value);
            }
            remove
            {
                this._modified = OwsWeakMulticastDelegate.Remove(this._modified, value);
            }
        }

        /// <summary>
        /// Notifies the receivers if the template changes.
        /// </summary>
        /// <param name="sender">object that triggers template modification</param>
        public void Signal(object sender)
        {
            // The field starts with a no-op handler and removing handlers never sets it to null,
            // so it can be invoked without a null check.
            _modified.InvokeSafe(sender, EventArgs.Empty);
        }
    }
}
