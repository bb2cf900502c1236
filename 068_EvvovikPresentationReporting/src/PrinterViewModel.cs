/*
 * Wraps an IPrinter for display. Equality is based only on DisplayName, so any IPrinterViewModel
 * with the same printer name compares equal. The hash code is derived from that same name.
 */
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Reporting.Contracts;

namespace Evvovik.Presentation.Reporting
{
    internal sealed class PrinterViewModel : NotifyPropertyChangedBase, IPrinterViewModel
    {
        public PrinterViewModel(IPrinter printer)
        {
            Model = printer;
        }

        public string DisplayName
        {
            get { return Model?.Name; }
        }

        public IPrinter Model { get; }

        public override bool Equals(object obj)
        {
            var printerViewModel = obj as IPrinterViewModel;
            return printerViewModel != null && string.Equals(printerViewModel.DisplayName, DisplayName);
        }

        /// <summary>
        /// A null name hashes to 0, which stays consistent with Equals treating two null names as
        /// equal.
        /// </summary>
        public override int GetHashCode()
        {
            if (DisplayName == null)
            {
                return 0;
            }
            return DisplayName.GetHashCode();
        }
    }
}
