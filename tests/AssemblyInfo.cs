// The games under test share the process's environment (data folder, host map), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
