using System.ComponentModel;

namespace Evvovik.RawDataEraser.Client.ViewInterfaces
{
    /// <summary>
    /// Model contract of the raw-data deletion settings page.
    /// </summary>
    public interface IDeleteRawDataModel : INotifyPropertyChanged
    {
    }
}
