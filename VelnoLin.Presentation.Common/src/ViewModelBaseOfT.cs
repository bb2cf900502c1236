using System.Collections.Generic;
using VelnoLin.Presentation.Common.Contracts;

namespace VelnoLin.Presentation.Common
{
    /// <summary>
    /// A view model of a <typeparamref name="TModel"/>. Setting another model stores it, calls
    /// <see cref="ModelChanged"/> (where subclasses move their subscriptions from the old model to
    /// the new one) and then raises PropertyChanged for <see cref="Model"/>.
    /// </summary>
    public abstract class ViewModelBase<TModel> : ViewModelBase, IViewModel<TModel>
    {
        private TModel _model;

        public TModel Model
        {
            get { return _model; }
            set
            {
                if (EqualityComparer<TModel>.Default.Equals(_model, value))
                {
                    return;
                }

                var oldModel = _model;
                _model = value;
                ModelChanged(oldModel, value);
                RaisePropertyChanged(nameof(Model));
            }
        }

        /// <summary>Called after the model changed; <see cref="Model"/> already returns <paramref name="newModel"/>.</summary>
        protected virtual void ModelChanged(TModel oldModel, TModel newModel)
        {
        }
    }
}
