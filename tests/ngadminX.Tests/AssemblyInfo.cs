using Xunit;

// Windows Forms under Mono measures text through one cairo context: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
