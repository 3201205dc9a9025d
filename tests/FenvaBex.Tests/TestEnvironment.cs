/*
 * Redirects the data, config and state folders and Mono's registry into one temp folder before any
 * test runs, because a module initializer runs when the assembly is first used. Test parallelism
 * is off for the whole assembly, since the tests share this folder, the static settings and one UI
 * thread.
 */
using System.Runtime.CompilerServices;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenvaBex.Tests;

/// <summary>
/// Points the program's data folders and Mono's registry at a scratch folder before any test runs.
/// </summary>
internal static class TestEnvironment
{
    /// <summary>
    /// The process id in the name gives each test run its own root.
    /// </summary>
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "fenvabex-tests-" + Environment.ProcessId);

    [ModuleInitializer]
    internal static void Init()
    {
        Directory.CreateDirectory(Root);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        // Mono's per-user registry store is also moved by reflection below, because this variable
        // alone leaves HKEY_CURRENT_USER in the home folder.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
        Environment.SetEnvironmentVariable("XDG_STATE_HOME", Path.Combine(Root, "state"));
        // Mono keeps HKEY_CURRENT_USER under $HOME/.mono/registry whatever MONO_REGISTRY_PATH says.
        typeof(Microsoft.Win32.Registry).Assembly.GetType("Microsoft.Win32.KeyHandler")?
            .GetField("user_store", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?
            .SetValue(null, Path.Combine(Root, "registry"));
    }

    public static string NewFolder(string name)
    {
        // Eight hex digits of a new GUID keep each folder distinct within a run, so tests never
        // see each other's files.
        string dir = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        Directory.CreateDirectory(dir);
        return dir;
    }
}
