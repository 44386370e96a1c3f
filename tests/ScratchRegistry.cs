using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrPowerTests
{
    /// <summary>
    /// Points Mono's registry at a scratch folder before any test touches it, and creates the
    /// product's key there with Debug on.
    /// </summary>
    static class ScratchRegistry
    {
        public const string KeyPath = @"SOFTWARE\BRIVERIA\Dr. Power\";

        static ScratchRegistry()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH",
                Path.Combine(Path.GetTempPath(), "drpower-tests-" + Guid.NewGuid().ToString("N")));
            Key().SetValue("Debug", "True");
        }

        public static RegistryKey Key()
        {
            return Registry.LocalMachine.CreateSubKey(KeyPath);
        }

        public static void Delete()
        {
            Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
        }
    }
}
