/*
 * The start: one run of the mod, from loading to shutdown, with MelonLoader's log on the console
 * and the statistics window's texts printed at the end screen. Documents lie in a fresh folder.
 */
using RunStats.Example;

var home = Directory.CreateTempSubdirectory("runstats-").FullName;
Directory.CreateDirectory(Path.Combine(home, "Documents"));
Environment.SetEnvironmentVariable("HOME", home);

var host = new Host();
host.Load(typeof(SwarmKit.RunStats.RunStatsMod).Assembly);
host.LoadScene();
host.StartRun();
host.Play(20f);
host.Menu.PreShow();
host.Click("Detailed statistics");
host.Frame();
Print("Damage dealt");
host.Click("<");
host.Frame();
Print("Enemies defeated");
host.Menu.PostHide();
host.Shutdown();

void Print(string view)
{
    Console.WriteLine($"--- Window: {view} ---");
    foreach (var text in host.Screen()) Console.WriteLine("  " + text);
}
