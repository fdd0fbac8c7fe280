using Xunit;

// The add-in keeps its state in static members (Global) and drives Windows Forms, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
