using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The desktop start's API phase: the common API V2's client facade (022) registers its stage to follow the V1
    /// API's stage, which only 064's client facade registers, in a local or remote client, not in the desktop start.
    /// </summary>
    public class ApiFacadeStageTests
    {
        [Fact]
        public void ApiFacadeStage_RunsWithoutTheStageOfAnApiVersionNotInstalled()
        {
            var service = new ModuleInitializationService();
            var ran = new List<string>();
            service.RegisterForStage(GetType(), "Evvovik.Api.Common.V2", int.MaxValue, true, new[] { "Evvovik.Api.Common.V1" },
                onAfterModuleLoad: c => ran.Add("Evvovik.Api.Common.V2"));

            service.Initialize(new OwsContainer());

            Assert.Equal(new[] { "Evvovik.Api.Common.V2" }, ran);
            Assert.True(service.IsModuleLoaded("Evvovik.Api.Common.V2"));
        }
    }
}
