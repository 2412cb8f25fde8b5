using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// The tests share the store, the current folder and the updater's singleton: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValdeDor.Tests
{
    /// <summary>
    /// A stand-in game folder with the built programs in the module's Bin, laid out by run.sh, and
    /// the store that run.sh makes and serves.
    /// </summary>
    class Game
    {
        public const string Module = "Gartefen_Battle_Time";
        public static readonly string Repository = FindRepository();
        public readonly string Root = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

        public Game()
        {
            RunScript("layout " + Root);
        }

        public string Bin
        {
            get { return ModuleFile("Bin"); }
        }

        public string ModuleFile(string name)
        {
            return Path.Combine(Root, "Modules", Module, name);
        }

        /// <summary>
        /// Makes the store anew from a newer copy of the game: see run.sh.
        /// </summary>
        public static void MakeStore()
        {
            RunScript("store");
        }

        public static string StoreFile(string path)
        {
            return Path.Combine(Repository, "store", path);
        }

        public string Updater
        {
            get { return Path.Combine(Bin, "ValdeDor.exe"); }
        }

        /// <summary>
        /// Starts a program of the game with mono, or with the runner given.
        /// </summary>
        public static Process Start(string program, string arguments, string runner = "mono")
        {
            return Process.Start(new ProcessStartInfo(runner, "\"" + program + "\" " + arguments) { UseShellExecute = false });
        }

        public static void Run(string program, string arguments)
        {
            Assert.True(Start(program, arguments).WaitForExit(60000), program + " didn't end");
        }

        /// <summary>
        /// The stand-in loader's record of the game's launch, or null when it wasn't started.
        /// </summary>
        public string LoaderRecord()
        {
            string record = Path.Combine(Bin, "WSELoader.log");
            return WaitFor(() => File.Exists(record) && File.ReadAllText(record).Length > 0, 20) ? File.ReadAllText(record).Trim() : null;
        }

        /// <summary>
        /// Whether the process shows a window with this exact title within 20 seconds.
        /// </summary>
        public static bool ShowsWindow(Process process, string title)
        {
            Process search = Process.Start(new ProcessStartInfo("xdotool", string.Format("search --sync --onlyvisible --pid {0} --name \"^{1}$\"", process.Id, title)) { UseShellExecute = false });
            bool found = search.WaitForExit(20000) && search.ExitCode == 0;
            if (!search.HasExited)
                search.Kill();
            return found;
        }

        /// <summary>
        /// The running processes whose command line holds every part given.
        /// </summary>
        public static Process[] FindProcesses(params string[] parts)
        {
            return Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(name => name.All(char.IsDigit)).Where(name =>
            {
                try { return parts.All(File.ReadAllText("/proc/" + name + "/cmdline").Contains); }
                catch (IOException) { return false; }
            }).Select(name => Process.GetProcessById(int.Parse(name))).ToArray();
        }

        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition(); Thread.Sleep(100))
                if (DateTime.Now > end)
                    return false;
            return true;
        }

        static void RunScript(string arguments)
        {
            Process script = Process.Start(new ProcessStartInfo("bash", Path.Combine(Repository, "run.sh") + " " + arguments) { UseShellExecute = false });
            script.WaitForExit();
            Assert.Equal(0, script.ExitCode);
        }

        static string FindRepository()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "ValdeDor.slnx")))
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            return folder;
        }
    }
}
