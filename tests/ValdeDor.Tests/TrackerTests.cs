/*
 * Runs the tracker window's check-and-update path end to end. The first CheckAndUpdate downloads
 * three files, schedules one and leaves module.ini at version 2. Once the scheduled file is moved
 * into place by hand, a silent updater finds nothing to do, and a later check returns null without
 * restoring a deleted file. Tracking then runs inside a message loop that a timer ends after two
 * seconds.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ValdeDor.Tests
{
    public class TrackerTests
    {
        [Fact]
        public void Check_UpdatesAnOutOfDateModuleThenReadsItsVersionAnew()
        {
            Game.MakeStore();
            Game game = new Game();
            // The updater classes resolve relative paths from the current directory, so the game
            // root must be current before any of them run.
            Directory.SetCurrentDirectory(game.Root);
            UpdateTrackerWindow tracker = new UpdateTrackerWindow();

            SilentUpdaterResult result = tracker.CheckAndUpdate();

            Assert.True(result.IsSuccessful);
            Assert.Equal(3, result.UpdatedFilesNumber);
            Assert.Equal(1, result.ScheduledFilesNumber);
            Assert.Contains("module_version = 2", File.ReadAllText(game.ModuleFile("module.ini")));

            // after the restart's move nothing is outdated, and the silent update says so
            File.Move(game.ModuleFile("Bin/MbServerLauncher.exe.sch"), game.ModuleFile("Bin/MbServerLauncher.exe"));
            ModuleStateSilentUpdater upToDate = new ModuleStateSilentUpdater();
            upToDate.Start();
            Assert.True(upToDate.HasCompleted && upToDate.Result.IsSuccessful);
            Assert.Equal(0, upToDate.Result.UpdatedFilesNumber);

            File.Delete(game.ModuleFile("new_troops.txt"));
            Assert.Null(tracker.CheckAndUpdate());
            Assert.False(File.Exists(game.ModuleFile("new_troops.txt")));

            // tracking an up-to-date module changes nothing, and Exit ends the message loop
            tracker.StartTracking();
            Timer exit = new Timer { Interval = 2000 };
            exit.Tick += (sender, arguments) => tracker.Exit();
            exit.Start();
            // With no form given, this loop returns only once the timer's Tick calls tracker.Exit.
            Application.Run();
            exit.Dispose();
            Assert.False(File.Exists(game.ModuleFile("new_troops.txt")));
        }
    }
}
