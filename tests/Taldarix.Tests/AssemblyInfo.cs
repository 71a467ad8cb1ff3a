using Xunit;

// The tests of every part set the same statics (InstrumentConfiguration, SonoLabDatabase, the API client settings, the current folder): one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
