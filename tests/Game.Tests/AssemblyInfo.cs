// The game keeps static state (events, the device rating, the services' stand-ins, the engine's scene):
// tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
