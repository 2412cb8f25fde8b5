/*
 * Starts the game through WSELoader.exe: it makes the launcher's folder the working directory,
 * stores the module name under the current user's registry key, then runs the loader with the game
 * path and module, showing an error box and exiting if the start fails.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;
namespace MbLauncher
{
	static class EntryPoint
	{
		[STAThread]
		static void Main(string [] argv)
		{
			new LauncherApplication().Run(argv);
		}
	}
	class LauncherApplication {
		// the game executable file name.
		const string GameExecutableFile = "mb_warband.exe";
		public void Run (string [] argv) {
			// Lets the bare WSELoader.exe name resolve against the launcher's own folder.
			Environment.CurrentDirectory = Path.GetDirectoryName (Application.ExecutablePath);
			StartGame();
		}
		void SetLastModule () {
			try {
				// If the key is missing, OpenSubKey returns null and the exception from SetValue
				// is swallowed, so the game still starts.
				var key = Registry.CurrentUser.OpenSubKey (@"Software\MountAndBladeWarbandKeys", true);
				key.SetValue ("last_module_warband", "Gartefen_Battle_Time", RegistryValueKind.String);
			} catch { }
		}
		public LauncherApplication () {}
		void StartGame () {
			SetLastModule ();
			try {
				// The arguments become -p "..\..\..\mb_warband.exe" -m "Gartefen_Battle_Time".
				var process = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = "WSELoader.exe",
						Arguments = string.Format (
							"-p \"..\\..\\..\\{0}\" -m \"{1}\"",
							GameExecutableFile,
							"Gartefen_Battle_Time"
						)
					}
				};
				process.Start ();
			} catch (Exception ex) {
				MessageBox.Show (string.Format("Couldn't start the game. {0}.", ex.Message),
				"Launcher", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Environment.Exit(0);
			}
		}
	}
}
