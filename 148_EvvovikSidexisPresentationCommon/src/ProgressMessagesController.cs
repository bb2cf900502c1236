/*
 * Creates the progress messages view, with its view model, from the given model in the application
 * context and registers it with the layout manager, all inside the constructor.
 */
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using Evvovik.Sidexis.Business.Common.Contracts.ProgressMessages;
using Evvovik.Sidexis.Presentation.Common.Contracts.ProgressMessages;

namespace Evvovik.Sidexis.Presentation.Common
{
    public class ProgressMessagesController : IProgressMessagesController
    {
        public ProgressMessagesController(ILayoutManager layoutManager, IProgressMessagesModel model)
        {
            var view = layoutManager.CreateLayoutableView<IProgressMessagesView, IProgressMessagesViewModel, IProgressMessagesModel>(ContextCategory.Application, model);

            layoutManager.RegisterView(view);
        }
    }
}
