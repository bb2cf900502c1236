namespace VelnoLin.Presentation.Common.Contracts
{
    /// <summary>A view model that shows a model.</summary>
    public interface IReadOnlyViewModel<out TModel>
    {
        TModel Model { get; }
    }

    /// <summary>A view model whose model can be set.</summary>
    public interface IViewModel<TModel> : IReadOnlyViewModel<TModel>
    {
        new TModel Model { get; set; }
    }

    /// <summary>A view that shows a view model.</summary>
    public interface IView<TViewModel>
    {
        TViewModel ViewModel { get; set; }
    }
}
