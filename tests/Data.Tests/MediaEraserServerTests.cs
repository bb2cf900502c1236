using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Sidexis.Services.Common.Contracts.InternalErasers;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Client;
using VelnoLin.Data.PatientManagement.Client;
using VelnoLin.Tools.Extensions.Query;
using Xunit;

namespace Data.Tests
{
    public partial class ServerStartTests
    {
        /// <summary>
        /// The server's media eraser (031), run now for its category through its WCF host as the desktop program's proxy
        /// reaches it, erases a medium whose deletion is due: it takes the tree's locks through the server's lock manager
        /// over the lock service the server hosts (038), then deletes the record. Backup (rescue export) is off.
        /// </summary>
        [Fact]
        public async Task ServerStart_MediaEraser_ErasesAMediumDueForDeletion_FromTheServersDatabase()
        {
            using (_server.TrustCertificate())
            {
                var logger = new NullLoggerService();
                var patient = (await new PatientStorageServiceClient(_server.CreateNamedClientConfiguration(), logger).SavePatientAsync(
                    new PatientCompactDto { Guid = Guid.NewGuid(), FirstName = "Ada", LastName = "Erased-" + Guid.NewGuid().ToString("N"), EntryDate = DateTime.Today }, CancellationToken.None)).ResultValue;
                // Deleted by a user two months ago, beyond the category's retention period.
                var medium = new MediaBaseDto { Guid = Guid.NewGuid(), PatientKey = patient.Key, Name = "pan", IsDeleted = true, DeletionDate = DateTime.Now.AddDays(-60),
                    Descriptor = new MediaBaseDescriptorDto { LogicalName = "XRay2D.Pan" } };
                using (var info = new MediaStorageInfoFactory().Create(medium, new MemoryStream(Encoding.UTF8.GetBytes("image")), ".dcm", null, null))
                {
                    await new MediaStorageDataServiceClient(_server.CreateNamedClientConfiguration(), logger).SaveAsync(info, CancellationToken.None);
                }

                var media = new MediaBaseDataServiceClient(_server.CreateNamedClientConfiguration(), logger);
                var stored = new QueryList().AddQueryEntry(nameof(MediaBaseDto.Guid), medium.Guid);
                Assert.True(await media.DoesMediumExistAsync(stored));

                var factory = new ChannelFactory<IMediaEraser>(new BasicHttpBinding(), $"http://127.0.0.1:{_server.ServiceHostPort}/VelnoLin/{nameof(IMediaEraser)}");
                try
                {
                    var eraser = factory.CreateChannel();
                    eraser.RunNow(false, null, eraser.GetSettings().RawDataCategories.Single());
                }
                finally
                {
                    factory.Abort();
                }

                // The job runs on the scheduler's queue.
                for (var wait = 0; wait < 60 && await media.DoesMediumExistAsync(stored); wait++)
                {
                    await Task.Delay(500);
                }

                Assert.False(await media.DoesMediumExistAsync(stored));
            }
        }
    }
}
