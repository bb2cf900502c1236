using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public static class OwsContainerPrintingExtensions
    {
        /// <summary>
        /// The key is the type's simple name, so two print actions with the same class name in
        /// different namespaces get the same key.
        /// </summary>
        public static void RegisterPrintAction<TPrinter>(this IOwsContainer container)
            where TPrinter : IPrintAction
        {
            var key = typeof(TPrinter).Name;
            container.Register<IPrintAction, TPrinter>(key);
        }
    }
}
