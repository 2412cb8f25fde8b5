using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Xunit;

namespace ValdeDor.Tests
{
    /// <summary>
    /// The updater's commands, each run as its own process in a stand-in game folder.
    /// </summary>
    public class CommandTests
    {
        [Fact]
        public void Build_DescribesEveryFileOfTheGameInTheFilesThatTheStoreServes()
        {
            Game game = new Game();
            // /build writes the state and summary files into the store's ftp folder.
            string target = Game.StoreFile("ftp");

            Game.Run(game.Updater, "/build " + target);

            ModuleStateDescription state = Read<ModuleStateDescription>(Path.Combine(target, "Gartefen_Battle_Time-State.xml"));
            Assert.Equal(1, state.Version);
            // Every file under the game root, at any depth, must have one entry.
            Assert.Equal(Directory.GetFiles(game.Root, "*", SearchOption.AllDirectories).Length, state.StateOfFiles.Count);
            foreach (FileStateDescription file in state.StateOfFiles)
            {
                byte[] content = File.ReadAllBytes(Path.Combine(game.Root, file.Path));
                Assert.Equal(content.Length, file.Size);
                // Size is the byte count and Hash the MD5 of the file's bytes.
                Assert.Equal(MD5.Create().ComputeHash(content), file.Hash);
            }
            string summary = Path.Combine(target, "Gartefen_Battle_Time-Summary.xml");
            Assert.Equal(1, Read<ModuleStateSummary>(summary).Version);

            // the version check and /update ask the store for these very files
            File.Copy(summary, Game.StoreFile("http/battletime/Gartefen_Battle_Time-Summary.xml"), true);
            // The checker and receiver run inside this test process, with the game root as the
            // current folder.
            Directory.SetCurrentDirectory(game.Root);
            ModuleStateRapidChecker checker = new ModuleStateRapidChecker();
            checker.Check();
            // The summary copied into the store is the one just built, so the versions match and
            // the module is up to date.
            Assert.True(checker.DoneSuccessfully && checker.ModuleIsUpToDate);
            ModuleStateReceiver receiver = new ModuleStateReceiver();
            ModuleStateReceiverResult received = null;
            receiver.Completed += (sender, result) => received = result;
            // received is filled by the Completed handler, and the assertion needs it set by the
            // time StartSynchronously returns.
            receiver.StartSynchronously();
            Assert.Equal(state.StateOfFiles.Count, received.StateDescription.StateOfFiles.Count);
        }

        [Theory]
        [InlineData("same version", false)]
        [InlineData("another version", true)]
        [InlineData("no answer", false)]
        public void NoCommand_PlaysUnlessTheStoreHasAnotherVersion(string store, bool restartsToUpdate)
        {
            // The store is remade, so it holds the newer copy of the game.
            Game.MakeStore();
            Game game = new Game();
            // The test names this local version the store's own.
            if (store == "same version")
                File.WriteAllText(game.ModuleFile("module.ini"), "module_version = 2");
            // With the summary gone the version check gets no answer, and the game is still
            // launched.
            if (store == "no answer")
                File.Delete(Game.StoreFile("http/battletime/Gartefen_Battle_Time-Summary.xml"));

            // Empty arguments mean no command.
            Game.Run(game.Updater, "");

            if (restartsToUpdate)
            {
                // The updater starts a second updater with /update. The test waits up to 20
                // seconds for it and kills it, and the loader must not have recorded a launch.
                Assert.True(Game.WaitFor(() => Game.FindProcesses(game.Updater, "/update").Any(), 20));
                foreach (Process process in Game.FindProcesses(game.Updater, "/update"))
                    process.Kill();
                Assert.False(File.Exists(Path.Combine(game.Bin, "WSELoader.log")));
            }
            else
                Assert.NotNull(game.LoaderRecord());
        }

        [Fact]
        public void InstallKeyfile_ReplacesTheServerSignature()
        {
            Game game = new Game();
            // The key file lies in the game root, and its text becomes the signature.
            File.WriteAllText(Path.Combine(game.Root, "Gartefen_Battle_Time.key"), "5D41402ABC4B2A76");

            Game.Run(game.Updater, "/install_keyfile");

            // strings.txt is rewritten whole: the signature line ends with the key file's text.
            Assert.Equal(new[] { "stringsfile version 1", "2", "str_no_string NO_STRING", "str_server_signature 5D41402ABC4B2A76" }, File.ReadAllLines(game.ModuleFile("strings.txt")));
        }

        [Fact]
        public void AnUpdaterOutsideTheModulesBin_IsRefused()
        {
            Game game = new Game();
            // The module's Bin is copied under another module, so the updater runs from a Bin that
            // isn't Gartefen_Battle_Time's.
            string otherBin = Path.Combine(game.Root, "Modules", "Other", "Bin");
            Directory.CreateDirectory(otherBin);
            foreach (string file in Directory.GetFiles(game.Bin))
                File.Copy(file, Path.Combine(otherBin, Path.GetFileName(file)));

            Process updater = Game.Start(Path.Combine(otherBin, "ValdeDor.exe"), "/build " + game.Root);

            Assert.True(Game.ShowsWindow(updater, "Updater"));
            updater.Kill();
            // /build was pointed at the game root, so a missing state file there shows that
            // nothing was built.
            Assert.False(File.Exists(Path.Combine(game.Root, "Gartefen_Battle_Time-State.xml")));
        }

        [Fact]
        public void TrackUpdates_IsRefusedWhileAnotherTrackerRuns()
        {
            Game.MakeStore();
            Game game = new Game();
            // The first tracker is started through the runner in the repository's build folder
            // rather than through mono.
            Process first = Game.Start(game.Updater, "/track_updates", Path.Combine(Game.Repository, "build", "ValdeDor"));
            try
            {
                // Not ending within 3 seconds shows the first tracker is still tracking.
                Assert.False(first.WaitForExit(3000));
                Process second = Game.Start(game.Updater, "/track_updates");

                Assert.True(Game.ShowsWindow(second, "Updater"));
                second.Kill();
            }
            finally
            {
                // Kills the first tracker even when an assertion above fails.
                first.Kill();
            }
        }

        static T Read<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}
