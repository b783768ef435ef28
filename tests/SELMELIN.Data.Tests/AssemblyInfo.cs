using Xunit;

// The tests share one PostgreSQL database and the process-wide configuration; run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
