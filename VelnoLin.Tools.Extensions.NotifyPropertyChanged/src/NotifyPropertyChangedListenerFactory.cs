using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts
{
    /// <summary>
    /// Makes listeners for a caller that needs a fresh one per view (each listener is disposed
    /// with the view that owns it).
    /// </summary>
    public interface INotifyPropertyChangedListenerFactory
    {
        INotifyPropertyChangedListener Create();
    }
}

namespace VelnoLin.Tools.Extensions.NotifyPropertyChanged
{
    /// <summary>
    /// Hands out a new <see cref="NotifyPropertyChangedListener"/> on every call.
    /// </summary>
    public class NotifyPropertyChangedListenerFactory : INotifyPropertyChangedListenerFactory
    {
        public INotifyPropertyChangedListener Create()
        {
            return new NotifyPropertyChangedListener();
        }
    }
}
