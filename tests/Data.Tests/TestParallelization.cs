using Xunit;

// Mono's System.Configuration is not safe for concurrent first reads of a section, and several of these tests read
// the process configuration (settings, certificates, service hosts); this assembly's tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
