using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;

namespace Evvovik.GrayScaleEditor.Widgets
{
    public sealed partial class OpenGrayscaleEditorWidget
    {
        /// <summary>
        /// Made by the widget catalog, which hands in the category of the widget's registration.
        /// </summary>
        public OpenGrayscaleEditorWidget(WidgetCategoryModel category, IGrayScaleAdjusterCapability grayScaleAdjusterCapability,
                                         ILoggerService loggerService, ILocker locker, IDialogService dialogService)
            : base("OpenGrayscaleEditor", category)
        {
            _grayScaleAdjusterCapability = grayScaleAdjusterCapability;
            _logger = loggerService.GetLogger(GetType());
            _locker = locker;
            _dialogService = dialogService;
        }
    }
}
