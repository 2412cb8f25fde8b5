/*
 * Runs MbLauncher.exe from the module's Bin. Checks that it writes the module's name to the
 * current user's registry and starts the loader from Bin with the game executable's relative path.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace ValdeDor.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void Play_RecordsTheModuleAndStartsTheLoaderFromBin()
        {
            Game game = new Game();
            // Deleting the value first keeps a value left by an earlier run from passing the
            // check. The false argument means no throw when the value is absent.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MountAndBladeWarbandKeys"))
                key.DeleteValue("last_module_warband", false);

            Game.Run(Path.Combine(game.Bin, "MbLauncher.exe"), "");

            Assert.Equal(game.Bin + @": -p ""..\..\..\mb_warband.exe"" -m ""Gartefen_Battle_Time""", game.LoaderRecord());
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\MountAndBladeWarbandKeys"))
                Assert.Equal("Gartefen_Battle_Time", key.GetValue("last_module_warband"));
        }
    }
}
