namespace Evvovik.PatientManagement.View
{
    using Evvovik.PatientManagement.ViewModel;

    public sealed partial class MoveMediaView
    {
        /// <summary>
        /// The move wizard showing <paramref name="viewModel"/> (also its data context).
        /// </summary>
        public MoveMediaView(MoveMediaViewModel viewModel)
            : this()
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
        }
    }
}
