/*
 * Each test runs against a fresh game and a freshly loaded mod, with MelonLoader's log captured
 * and Documents in a folder of its own. The stand-ins hold static state, so tests run one by one.
 */
using System.Reflection;
using RunStats.Example;
using SwarmKit.RunStats;
using SwarmKit.RunStats.Services;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RunStats.Tests;

public abstract class HostTest : IDisposable
{
    protected readonly Host Host = new();
    protected readonly StringWriter Log = new();
    protected readonly string Documents;
    private readonly TextWriter _console = Console.Out;
    private readonly string _home = Directory.CreateTempSubdirectory("runstats-test-").FullName;

    protected HostTest()
    {
        Documents = Directory.CreateDirectory(Path.Combine(_home, "Documents")).FullName;
        Environment.SetEnvironmentVariable("HOME", _home);
        Console.SetOut(Log);
        Host.Load(typeof(RunStatsMod).Assembly);
    }

    internal RunRecorder Run =>
        (RunRecorder)typeof(RunStatsMod).GetField("_run", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(Host.Mod);

    /// <summary>
    /// The folder of the one export made so far, under Documents.
    /// </summary>
    protected string ExportFolder() =>
        Path.GetDirectoryName(Directory.GetFiles(Documents, "RunData.json", SearchOption.AllDirectories).Single());

    /// <summary>
    /// A run played for some seconds up to its end screen, with the statistics window opened.
    /// </summary>
    protected List<string> OpenWindow(float seconds = 10f, string toggle = "Detailed statistics")
    {
        Host.LoadScene();
        Host.StartRun();
        Host.Play(seconds);
        Host.Menu.PreShow();
        Host.Click(toggle);
        Host.Frame(0f);
        return Host.Screen();
    }

    public void Dispose()
    {
        Host.Shutdown();
        Console.SetOut(_console);
        Directory.Delete(_home, true);
    }
}
