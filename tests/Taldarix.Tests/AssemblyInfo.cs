using Xunit;

// The API client keeps its address in static settings, which several test classes set.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
