/*
 * Finds load and save handlers for a file type by asking the container for every registered
 * implementation of the requested interface and taking the first whose SupportedFileType matches.
 */
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.MediaStorage
{
    public class LoaderSaverLocator : ILoaderSaverLocator
    {
        private readonly IOwsContainer _container;

        public LoaderSaverLocator(IOwsContainer container)
        {
            _container = container;
        }

        public IVolumeLoader GetVolumeLoader(string fileType)
        {
            // All loaders are resolved again on each call; the match is exact, case-sensitive
            // string equality, and null comes back when none supports fileType. With several
            // matches, the container's enumeration order decides which one wins.
            return _container.ResolveAll<IVolumeLoader>().FirstOrDefault(volumeLoader => volumeLoader.SupportedFileType == fileType);
        }

        public IVolumeSaver GetVolumeSaver(string fileType)
        {
            return _container.ResolveAll<IVolumeSaver>().FirstOrDefault(i => i.SupportedFileType == fileType);
        }

        public IMediaBaseModelLoader GetLoader(string fileType)
        {
            return _container.ResolveAll<IMediaBaseModelLoader>().FirstOrDefault(mediaBaseModelLoader => mediaBaseModelLoader.SupportedFileType == fileType);
        }

        public IMediaBaseModelSaver GetSaver(string fileType)
        {
            return _container.ResolveAll<IMediaBaseModelSaver>().FirstOrDefault(mediaBaseModelSaver => mediaBaseModelSaver.SupportedFileType == fileType);
        }
    }
}
