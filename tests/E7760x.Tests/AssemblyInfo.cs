using Xunit;

// The settings E7760X_CONFIG_DIR and E7760X_SIM_HEAD and the platform's head sessions are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
