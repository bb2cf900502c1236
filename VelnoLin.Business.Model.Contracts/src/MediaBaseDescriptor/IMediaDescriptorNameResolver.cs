using System.Globalization;

namespace VelnoLin.Business.Model.Contracts.MediaBaseDescriptor
{
    /// <summary>
    /// Gives the localized names of media descriptors.
    /// </summary>
    public interface IMediaDescriptorNameResolver
    {
        /// <summary>
        /// The short name of the descriptor in the culture (the current UI culture if null).
        /// </summary>
        string ShortName(IMediaBaseDescriptorModel descriptor, CultureInfo culture = null);
    }
}
