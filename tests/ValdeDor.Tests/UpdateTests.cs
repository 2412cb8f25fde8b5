/*
 * Drives the updater wizard window through its pages and tests the parts it rests on: the
 * comparator that finds outdated files, the file updater that downloads them, and the module
 * version reader. Each test makes a fresh game folder and makes it the current directory, because
 * these classes work on relative paths under .\Modules. Tests that download build the store first
 * with Game.MakeStore. The asynchronous classes are run with StartSynchronously and read through
 * their Completed event, so a result is ready as soon as the call returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ValdeDor.Tests
{
    /// <summary>
    /// /update: the wizard in its window, run in this process in a stand-in game folder, and the
    /// comparison and download rules that it rests on.
    /// </summary>
    public class UpdateTests
    {
        [Fact]
        public void Update_DownloadsWhatDiffersSchedulesTheUpdatersOwnFilesAndPlays()
        {
            Game.MakeStore();
            Game game = new Game();
            Directory.SetCurrentDirectory(game.Root);

            List<string> pages = RunWizard();

            Assert.Equal(new[] { "StateReceivingPage", "StateComparisonPage", "StateUpdatingPrefacePage", "StateUpdatingPage", "FinalPage" }, pages);
            Assert.Contains("module_version = 2", File.ReadAllText(game.ModuleFile("module.ini")));
            Assert.True(File.Exists(game.ModuleFile("new_troops.txt")));
            Assert.True(File.Exists(game.ModuleFile(@"Bin/MbServerLauncher.exe.sch")));
            Assert.False(File.Exists(game.ModuleFile(@"Bin/MbServerLauncher.exe")));
            // The schedule is one line holding the .sch source and the real target, separated by a
            // tab, both with the .\/ prefix that state paths use.
            Assert.Equal(@".\/Modules/Gartefen_Battle_Time/Bin/MbServerLauncher.exe.sch	.\/Modules/Gartefen_Battle_Time/Bin/MbServerLauncher.exe", File.ReadAllText(Path.Combine(game.Root, "PendingFileRenameOperations.txt")).Trim());
            Assert.NotNull(game.LoaderRecord());
        }

        [Fact]
        public void Update_WhenTheStateCannotBeReceived_EndsOnTheErrorPageAndWritesTheLog()
        {
            Game.MakeStore();
            // Without the state file in the store's ftp folder the first page fails, so the wizard
            // goes straight to ErrorPage.
            File.Delete(Game.StoreFile("ftp/Gartefen_Battle_Time-State.xml"));
            Game game = new Game();
            Directory.SetCurrentDirectory(game.Root);
            string log = Path.Combine(Path.GetTempPath(), "ValdeDor.log");
            // Deleted first so that the assertion below can only see text written by this run.
            File.Delete(log);

            Assert.Equal(new[] { "StateReceivingPage", "ErrorPage" }, RunWizard());
            Assert.Contains("Couldn't receive the state description file", File.ReadAllText(log));
        }

        [Fact]
        public void Comparator_FindsTheChangedAndTheMissingFiles()
        {
            Game game = new Game();
            Directory.SetCurrentDirectory(game.Root);
            // The reference state is taken from the unchanged folder before the edits below, so
            // every difference found comes from those edits.
            ModuleStateDescription state = new ModuleStateDescription { StateOfFiles = new ModuleStateInspector().DirectoryFilesState(@".\Modules") };
            string changed = game.ModuleFile("strings.txt");
            File.WriteAllText(changed, File.ReadAllText(changed).Replace("NO_STRING", "NO_STRINGS"));
            string sameSize = game.ModuleFile("module.ini");
            // Replacing 1 with 3 keeps the file the same length, yet module.ini must still be
            // reported, so the comparison looks at more than size.
            File.WriteAllText(sameSize, File.ReadAllText(sameSize).Replace("version = 1", "version = 3"));
            File.Delete(game.ModuleFile("Bin/WSELoader.exe"));

            ModuleStateComparatorResult result = Compare(state);

            Assert.True(result.IsSuccessful);
            Assert.Equal(new[] { "strings.txt", "module.ini", "WSELoader.exe" }.OrderBy(name => name), result.OutdatedFiles.Select(file => Path.GetFileName(file.Path)).OrderBy(name => name));
            // An empty description with no file list counts as a failure, not as nothing outdated.
            Assert.False(Compare(new ModuleStateDescription()).IsSuccessful);
        }

        [Fact]
        public void Updater_DownloadsNothingOutsideTheGameAndFailsOnAFileThatTheStoreLacks()
        {
            Game game = new Game();
            Directory.SetCurrentDirectory(game.Root);

            // A path that climbs above the game root fails, and nothing is written beside the
            // root.
            Assert.False(UpdateFile(@"..\outside.txt"));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(game.Root), "outside.txt")));
            // A file the store lacks also fails the update.
            Assert.False(UpdateFile(@".\Modules\Gartefen_Battle_Time\not_in_the_store.txt"));
        }

        [Fact]
        public void Updater_StoppedOnce_UpdatesWhenStartedAgain()
        {
            Game.MakeStore();
            Game game = new Game();
            Directory.SetCurrentDirectory(game.Root);
            // The paths mix backslash and slash after .\ in the same way the state paths do.
            ModuleStateUpdater updater = new ModuleStateUpdater(new[] { "module.ini", "new_troops.txt" }.Select(name => new FileStateDescription { Path = @".\/Modules/Gartefen_Battle_Time/" + name }).ToList());
            updater.Start();
            updater.Stop();
            // Stop only asks the running update to end, so the test polls IsStarted through
            // Game.WaitFor before starting it again.
            Assert.True(Game.WaitFor(() => !updater.IsStarted, 30));
            bool updated = false;
            // The handler is attached after the stopped run, so only the second run's result sets
            // updated.
            updater.Completed += (sender, result) => updated = result.IsSuccessful;

            updater.StartSynchronously();

            Assert.True(updated);
            Assert.True(File.Exists(game.ModuleFile("new_troops.txt")));
        }

        /// <summary>
        /// Reading ignores the key's case and any spaces around the key, the equals sign and the
        /// value. A value too large for an int, or a line commented out with a semicolon, gives 0.
        /// </summary>
        [Theory]
        [InlineData("module_name = Test\r\n  Module_Version=  7 \r\n", 7)]
        [InlineData("module_version = 99999999999", 0)]
        [InlineData("; module_version = 5", 0)]
        public void ModuleVersion_IsReadFromModuleIni(string moduleIni, int version)
        {
            Game game = new Game();
            Directory.SetCurrentDirectory(game.Root);
            File.WriteAllText(game.ModuleFile("module.ini"), moduleIni);

            Assert.Equal(version, new ModuleStateInspector().ModuleVersion());
        }

        static ModuleStateComparatorResult Compare(ModuleStateDescription state)
        {
            ModuleStateComparator comparator = new ModuleStateComparator(state);
            // Stays null if Completed never fires, so an assertion on the result then fails on
            // null.
            ModuleStateComparatorResult comparison = null;
            comparator.Completed += (sender, result) => comparison = result;
            comparator.StartSynchronously();
            return comparison;
        }

        static bool UpdateFile(string path)
        {
            ModuleStateUpdater updater = new ModuleStateUpdater(new List<FileStateDescription> { new FileStateDescription { Path = path } });
            // Starts as true, so false can only come from a Completed event that reports failure.
            bool updated = true;
            updater.Completed += (sender, result) => updated = result.IsSuccessful;
            updater.StartSynchronously();
            return updated;
        }

        /// <summary>
        /// Runs the updater window, pressing the button that goes on (Update, Play or Close) on
        /// each page, and returns the pages that it showed.
        /// </summary>
        static List<string> RunWizard()
        {
            List<string> pages = new List<string>();
            UpdaterWindow window = new UpdaterWindow();
            // Each page is added to the window as a new child control, so the type names record
            // the order in which pages were shown.
            window.ControlAdded += (sender, arguments) => pages.Add(arguments.Control.GetType().Name);
            DateTime end = DateTime.Now.AddMinutes(1);
            Control pressedOn = null;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, arguments) =>
            {
                // The newest page is always the last control added.
                Control page = window.Controls[window.Controls.Count - 1];
                Button next = Descendants(page).OfType<Button>().FirstOrDefault(button => button.Enabled && new[] { "Update", "Play", "Close" }.Contains(button.Text));
                // pressedOn lets each page be pressed at most once. A page whose button is not yet
                // enabled is checked again on the next tick, 100 ms later.
                if (next != null && page != pressedOn)
                {
                    pressedOn = page;
                    next.PerformClick();
                }
                else if (DateTime.Now > end)
                {
                    window.CanBeClosed = true;
                    window.Close();
                }
            };
            timer.Start();
            Application.Run(window);
            timer.Dispose();
            return pages;
        }

        static IEnumerable<Control> Descendants(Control control)
        {
            // Depth first: each child is followed by its own descendants, so buttons nested inside
            // panels on a page are still found.
            return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
        }
    }
}
