using Xunit;

// The tests share the user settings file, one UI thread and real-time audio and network timing,
// so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
