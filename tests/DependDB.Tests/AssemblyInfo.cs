using Xunit;

// The programs under test change the working directory and keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
