using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>
    /// Gives access to the media models of the media tree, loads and moves them.
    /// </summary>
    public interface IMediaManager
    {
        T GetMediaModel<T>(Guid guid) where T : class, IMediaBaseModel;

        /// <summary>The media model with the given database key.</summary>
        T GetMediaModel<T>(int key) where T : class, IMediaBaseModel;

        bool DoesMediumExist(Guid guid);

        /// <summary>Whether a medium with the given database key exists.</summary>
        bool DoesMediumExist(int key);

        IMediaBaseModel LoadTree(IMediaBaseModel mediaBaseModel);

        void InvalidateCache(IEnumerable<Guid> mediaGuids);

        IList<IMediaBaseModelRoot> GetAllRelevantViewsetRoots(IMediaBaseModelRoot mediaRoot);

        bool MoveMedia(IMediaBaseModelRoot mediaRoot, IPatientModel targetPatient, IList<IMediaBaseModelRoot> relatedRoots = null);

        bool PatientHasMedia(IPatientModel patient, string importHash);

        IMediaBaseModel GetMediaModelFromOrder(IOrderModel orderModel);

        IScanModel TryGetMediaByOrderId(int orderId);

        IEnumerable<Guid> GetGuidsByKeys(IEnumerable<int> mediaKeys);
    }
}
