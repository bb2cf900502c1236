using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.Media;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.MediaManagement.Registration;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The viewset editor of the exposure module (130) saves the edited templates through the template service that
    /// the media manager's configuration registers: the templates are replaced, the exposure settings stored with
    /// them stay.
    /// </summary>
    public class ViewsetTemplateSavingTests
    {
        [Fact]
        public void SavingTemplates_ReplacesTheStoredTemplates_AndKeepsTheExposureSettings()
        {
            // A new folder for each run, so the file store starts empty; finally deletes it even
            // when an assertion fails.
            var share = Path.Combine(Path.GetTempPath(), "h16c-share-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(share);
            try
            {
                var container = new OwsContainer();
                // The file store writes under the folder the share gives as its UNC path.
                container.RegisterSingletonInstance<IKeyValueStore>(new FileKeyValueStore(ProxyFake<IMediaShare>.Create(("get_UncPath", _ => share))));
                new MediaDataServicesBootstrapperConfiguration().ConfigureContainer(container);
                new MediaManagerBootstrapperConfiguration().ConfigureContainer(container);
                var dataService = container.Resolve<IViewsetDataService>();
                // Seeds an old template together with exposure settings (7 seconds, guidance image
                // shown) that the template service never receives.
                dataService.SaveTemplateConfiguration(new ViewsetTemplateConfiguration
                {
                    ExposureCountdownInSeconds = 7,
                    ShowGuidanceImage = true,
                    Templates = new List<ViewsetTemplateDto> { new ViewsetTemplateDto { AssociatedMediaDescriptorName = "Viewset.Old" } }
                });

                // Only templates are passed; the countdown and the guidance flag must survive from
                // the stored configuration.
                container.Resolve<IViewsetTemplateService>().SaveTemplateConfiguration(new List<ViewsetTemplateDto>
                {
                    new ViewsetTemplateDto { AssociatedMediaDescriptorName = "Viewset.Template1" },
                    new ViewsetTemplateDto { AssociatedMediaDescriptorName = "Viewset.Template2" }
                });

                var stored = dataService.GetTemplateConfiguration();
                // The old template is gone: the list is replaced, not appended to, and keeps its
                // order.
                Assert.Equal(new[] { "Viewset.Template1", "Viewset.Template2" }, stored.Templates.Select(template => template.AssociatedMediaDescriptorName));
                Assert.Equal(7, stored.ExposureCountdownInSeconds);
                Assert.True(stored.ShowGuidanceImage);
            }
            finally
            {
                Directory.Delete(share, true);
            }
        }
    }
}
