using System.Linq;
using Evvovik.Business.MediaDisplay;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;

namespace Framework.Tests
{
    public class MediaDisplayModuleTests
    {
        [Fact]
        public void The_media_display_business_module_is_found_and_loaded_by_the_module_loader()
        {
            var container = new OwsContainer();

            var loaded = new OwsModuleLoader(new ModuleInitializationService())
                .LoadModules(container, new[] { typeof(MediaDisplayModule).Assembly }, new ModuleFilter(), "Client");

            Assert.Equal(new[] { "Business.MediaDisplay" }, loaded.Select(m => m.ModuleName));
        }
    }
}
