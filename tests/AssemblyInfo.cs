// SDL wants one game at a time on one thread: no parallel test classes
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
