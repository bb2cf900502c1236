// Stands in for the media loader WCF service contract of ManagedDcmtkWrapper2, a C++/CLI wrapper over
// the native DCMTK DICOM toolkit that no registry serves here.
using System;
using System.IO;
using System.ServiceModel;

namespace ManagedDcmtkWrapper2
{
    [ServiceContract]
    public interface IMediaLoaderService
    {
        [OperationContract]
        Stream LoadVolume(string virtualPath, bool compress);

        [OperationContract]
        string TryGetVolumeMainPath(string virtualPath, string fileType);

        [OperationContract]
        Stream LoadXGVolume(string volumePath, bool compress);

        [OperationContract]
        string GetXGFbpParamsXml(string volumePath);
    }
}
