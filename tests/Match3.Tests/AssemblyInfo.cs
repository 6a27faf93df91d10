using Xunit;

// Tests share the engine's static world (Host, PlayerPrefs, CryptedPrefs), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
