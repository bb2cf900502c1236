using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// Mono's System.Configuration is not safe for concurrent first reads of a section; the start's tests, the module
// tests and the service host tests all read the process configuration, so this assembly's tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Framework.Tests.ProgramDomainLastOrderer", "Framework.Tests")]

namespace Framework.Tests
{
    /// <summary>
    /// Runs the test classes by name, the program's start last: it runs in a second application domain over part
    /// 114's folder, and under Mono the assemblies loaded there by name then stand in for this domain's own copies
    /// that it has not loaded yet, so that a later test would meet two copies of one type.
    /// </summary>
    public class ProgramDomainLastOrderer : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName.EndsWith("." + nameof(ProgramStartTests), StringComparison.Ordinal))
                .ThenBy(c => c.DisplayName, StringComparer.Ordinal).ToList();
        }
    }
}
