using Xunit;

// Several parts keep state per process (singletons, the current directory, fixed ports), so the
// test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
