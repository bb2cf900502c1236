using Evvovik.Business.MediaManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Controls.OpenMedia;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaManagement.Contracts
{
    /// <summary>The view model of the media selection.</summary>
    public interface IMediaManagementViewModel : IMediaCatalogViewModelBase<IMediaManagementModel>
    {
        bool IsVisible { get; set; }

        OpenMediaViewModel OpenMediaViewModel { get; }

        bool ShowPatientSessions { get; set; }

        ITimelineViewModel TimelineViewModel { get; }

        bool IsDentalChartADA { get; }

        bool IsDentalChartFDI { get; }

        void RaiseChangeOpenButtonText();

        void ResetMediaSelection();
    }

    /// <summary>The media selection view.</summary>
    public interface IMediaManagementView : IView<IMediaManagementViewModel>
    {
    }

    /// <summary>Creates a ready-to-use view model for a media selection model.</summary>
    public interface IMediaManagementViewModelFactory
    {
        IMediaManagementViewModel CreateViewModel(IMediaManagementModel model);
    }

    /// <summary>Creates a ready-to-use view for a media selection view model.</summary>
    public interface IMediaManagementViewFactory
    {
        IMediaManagementView CreateView(IMediaManagementViewModel viewModel);
    }
}
