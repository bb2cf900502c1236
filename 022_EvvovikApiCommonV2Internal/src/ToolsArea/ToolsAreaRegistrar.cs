/*
 * Forwards tool section and tool registrations from the API's info types to the shell's tools area
 * registrar, copying each field into the shell's own info type.
 */
using VelnoLin.Shell.Contracts.ToolsArea;
using Evvovik.Api.Common.V2.ToolsArea;
using System.Windows;
using ICommand = System.Windows.Input.ICommand;
using IToolsAreaRegistrar = Evvovik.Api.Common.V2.ToolsArea.IToolsAreaRegistrar;
using ToolSectionInfo = Evvovik.Api.Common.V2.ToolsArea.ToolSectionInfo;

namespace Evvovik.Api.Common.V2.Internal.ToolsArea
{
	public class ToolsAreaRegistrar : IToolsAreaRegistrar
	{
		private readonly VelnoLin.Shell.Contracts.ToolsArea.IToolsAreaRegistrar _owsToolsAreaRegistrar;

		public ToolsAreaRegistrar(VelnoLin.Shell.Contracts.ToolsArea.IToolsAreaRegistrar owsToolsAreaRegistrar)
		{
			_owsToolsAreaRegistrar = owsToolsAreaRegistrar;
		}

		public void RegisterSection(ToolSectionInfo toolSectionInfo)
		{
			_owsToolsAreaRegistrar.RegisterSection(new VelnoLin.Shell.Contracts.ToolsArea.ToolSectionInfo(toolSectionInfo.Key, toolSectionInfo.DisplayName, toolSectionInfo.OrderHint));
		}

		public void RegisterTool<T>(Evvovik.Api.Common.V2.ToolsArea.ToolInfo<T> toolInfo) 
			where T: UIElement
		{
			// The view factory's result is cast to T, so a factory returning a UIElement of
			// another type fails with an InvalidCastException when the shell calls it. Closing a
			// view is forwarded to the API's CloseView.
			_owsToolsAreaRegistrar.RegisterTool(new VelnoLin.Shell.Contracts.ToolsArea.ToolInfo<T>(toolInfo.SectionKey, toolInfo.DisplayName, () => (T) toolInfo.ViewFactory(), view => toolInfo.CloseView(view), toolInfo.Icon, toolInfo.OrderHint));
		}
	}
}
