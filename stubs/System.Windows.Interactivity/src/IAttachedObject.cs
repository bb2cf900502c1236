// Stands in for IAttachedObject of the Blend SDK's System.Windows.Interactivity: an object that is
// attached to one DependencyObject at a time.
namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }
}
