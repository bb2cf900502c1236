using Xunit;

// Mono's System.Configuration is not safe for concurrent first reads of a section; the start's tests, the module
// tests and the service host tests all read the process configuration, so this assembly's tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
