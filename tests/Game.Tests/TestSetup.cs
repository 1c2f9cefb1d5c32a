using Xunit;

// The engine stand-in keeps one scene and the game keeps its singletons in statics: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
