using Xunit;

// The program's singletons, caches and the engine stand-in's scenes are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
