/*
 * Pairs a plugin identifier with an on/off activation flag as a plain mutable data object. Both
 * values start at their defaults (null and false) until set, and nothing validates or normalizes
 * them.
 */
namespace Evvovik.ExportModule.ExportOverview
{
    public class ExportPluginConfigurationItem
    {
        #region Properties

        private string _Identifier = default;
        /// <summary>
        /// An plugin identifier.
        /// </summary>
        public string Identifier
        {
            get { return _Identifier; }
            set { _Identifier = value; }
        }
        /// <summary>
        /// The plugin activation state.
        /// </summary>
        private bool _ActivationState = default;
        public bool ActivationState
        {
            get { return _ActivationState; }
            set { _ActivationState = value; }
        }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public ExportPluginConfigurationItem()
        {
        }
    }
}
