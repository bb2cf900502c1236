using VelnoLin.Tools.CppCliLib;
using System.Threading.Tasks;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Interface for any supplier that is capable to provide a 3D image
    /// </summary>
    public interface IVolumeSupplier : IExternalDataSupplier
    {
        /// <summary>
        /// Gets the volume.
        /// </summary>
        /// <returns>The volume.</returns>
        SliceImage3DUShortCli GetVolume();

        /// <summary>
        /// Gets the file extension of the volume file.
        /// </summary>
        /// <returns>The supported extension.</returns>
        string GetVolumeFileExtension();

        /// <summary>
        /// Loads the volume asynchronously.
        /// </summary>
        /// <returns>Async task of the new Volume object to be awaited</returns>
        Task<SliceImage3DUShortCli> LoadVolume();

        /// <summary>
        /// Saves the volume to a nrrd file.
        /// </summary>
        /// <param name="target">Write Nrrd file to the specified file.</param>
        void SaveVolume(string target);

        /// <summary>
        /// Takes over data from a different volume supplier object.
        /// </summary>
        /// <param name="supplierToTakeDataFrom">The supplier to take data from.</param>
        void TakeOverData(IVolumeSupplier supplierToTakeDataFrom);

        /// <summary>
        /// Occurs when load progress has changed.
        /// </summary>
        event System.ComponentModel.ProgressChangedEventHandler LoadProgressChanged;
    }
}
