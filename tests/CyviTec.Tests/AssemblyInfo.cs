// The framework keeps static state (the application, its container and shell), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
