using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.TransferFunctionEditor.Widgets
{
	public sealed partial class OpenTransferFunctionEditorWidget
	{
		/// <summary>
		/// Made by the widget catalog, which hands in the category of the widget's registration.
		/// </summary>
		public OpenTransferFunctionEditorWidget(WidgetCategoryModel category, ITransferFunctionAdjusterCapability transferFunctionAdjusterCapability)
			: base("OpenTransferFunctionEditor", category)
		{
			_transferFunctionAdjusterCapability = transferFunctionAdjusterCapability;
		}
	}
}
