using Xunit;

// The engine stand-in keeps one world (its objects, time, input and PlayerPrefs), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
