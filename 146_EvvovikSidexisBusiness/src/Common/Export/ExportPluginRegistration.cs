/*
 * Holds an export plugin's type, its persistence identifier and a callback taking an
 * IExportPlugin, all fixed at construction and exposed read-only.
 */
using System;
using VelnoLin.Shell.Contracts.Export;

namespace Evvovik.Sidexis.Business.Common.Export
{
    class ExportPluginRegistration
    {
        private readonly System.Type _type;
        private readonly string _persistenceIdentifier;
        private readonly Action<IExportPlugin> _onConstruct;

        public ExportPluginRegistration(System.Type type, string persistenceIdentifier, Action<IExportPlugin> onConstruct)
        {
            _type = type;
            _persistenceIdentifier = persistenceIdentifier;
            _onConstruct = onConstruct;
        }

        public Type Type => _type;

        public string PersistenceIdentifier => _persistenceIdentifier;

        /// <summary>
        /// Returned exactly as passed in; nothing in this class invokes it or checks any argument
        /// for null.
        /// </summary>
        public Action<IExportPlugin> OnConstruct => _onConstruct;
    }
}
