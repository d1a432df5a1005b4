using Xunit;

// The game keeps its state in statics (engine loop, singletons): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
