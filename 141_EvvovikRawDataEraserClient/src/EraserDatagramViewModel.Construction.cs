using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Sidexis.Services.Common.Contracts;

namespace Evvovik.RawDataEraser.Client
{
    public partial class EraserDatagramViewModel
    {
        /// <summary>
        /// Wraps <paramref name="eraserDatagram"/>: one child view model per raw-data category,
        /// whose changes mark this eraser modified and update its check state.
        /// </summary>
        public EraserDatagramViewModel(EraserDatagram eraserDatagram)
        {
            Assertion.NotNull(eraserDatagram, () => eraserDatagram);

            EraserDatagram = eraserDatagram;
            RawDataCategories = new ObservableCollection<RawDataCategoryDatagramViewModel>(
                (eraserDatagram.RawDataCategories ?? Enumerable.Empty<RawDataCategoryDatagram>())
                .Select(category => new RawDataCategoryDatagramViewModel(category)));

            foreach (var category in RawDataCategories)
                category.PropertyChanged += HandleChildPropertyChanged;

            VerifyCheckState();
        }
    }
}
