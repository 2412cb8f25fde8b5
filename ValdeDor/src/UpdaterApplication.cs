/*
 * Holds the single updater instance, which owns the shared log and the relative root path, and
 * turns the command line into one action. Run first moves the current directory three levels above
 * the executable so that the root ".\" points at the right folder. It then checks that this
 * folder's bin subdirectory is where the executable lives and dispatches on the first argument.
 * Commands that need administrator rights test the current token and, if it lacks them, relaunch
 * the executable elevated with that command and exit. The default path checks whether the module
 * is up to date and then either relaunches for an update or starts the launcher.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;

namespace ValdeDor
{
  /// <summary>
  /// Only one object exists, created by the static s_instance initializer; the private constructor
  /// blocks any other.
  /// </summary>
  internal class UpdaterApplication
  {
    #region Class Methods

    private UpdaterApplication()
    {
    }

    public void BuildStateFiles (string targetDirectory)
    {
      if (!ModuleIO.PathIsValid(targetDirectory))
      {
        // Nothing is written when this check fails; the user only sees a message box.
        ShowError("Path contains invalid characters.");
      }
      else
      {
        ModuleStateDescription state = new ModuleStateDescription();
        ModuleStateInspector inspector = new ModuleStateInspector();
        // The inspected tree is always Root, the folder set by Run, whatever targetDirectory is;
        // targetDirectory only decides where the two XML files go.
        state.StateOfFiles = inspector.DirectoryFilesState(Instance.Root);
        state.Version = inspector.ModuleVersion();

        ModuleStateSummary summary = new ModuleStateSummary(state);

        // Each file is created and written on its own: if creating the description fails, the
        // summary is still attempted, and a null stream only skips that file, with the reason
        // already logged.
        FileStream stateStream = ModuleIO.CreateModuleFile(Path.Combine(targetDirectory, ModuleConstants.ModuleStateDescriptionFilename));
        if (stateStream != null)
        {
          XmlSerializer stateSerializer = new XmlSerializer(typeof(ModuleStateDescription));
          stateSerializer.Serialize(stateStream, state);
          stateStream.Close();
        }

        FileStream summaryStream = ModuleIO.CreateModuleFile(Path.Combine(targetDirectory, ModuleConstants.ModuleStateSummaryFilename));
        if (summaryStream != null)
        {
          XmlSerializer summarySerializer = new XmlSerializer(typeof(ModuleStateSummary));
          summarySerializer.Serialize(summaryStream, summary);
          summaryStream.Close();
        }
      }
    }

    public void CheckAndPlay ()
    {
      bool readyToLaunch = true;
      ModuleStateRapidChecker checker = new ModuleStateRapidChecker();
      checker.Check();
      // An update is requested only when the check finished and reported the module out of date; a
      // failed check falls through and starts the launcher anyway.
      if (checker.DoneSuccessfully && !checker.ModuleIsUpToDate)
      {
        RestartAsAdministrator("/update");
        // The elevated copy takes over with /update, so clearing this flag stops this instance
        // from also starting the launcher.
        readyToLaunch = false;
      }
      if (readyToLaunch)
      {
        StartGameLauncher(null);
      }
    }

    public void ForceUpdate ()
    {
      if (HasAdministrativeRights())
      {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        UpdaterWindow window = new UpdaterWindow();
        // Blocks until the update window closes.
        Application.Run(window);
      }
      else
      {
        RestartAsAdministrator("/update");
      }
    }

    protected bool HasAdministrativeRights ()
    {
      // Under UAC, an administrator account running with a filtered token is not in the
      // Administrator role until elevated, so an unelevated process gets false.
      WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
      return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }

    public void InstallKeyFile ()
    {
      if (HasAdministrativeRights())
      {
        new ModuleKeyFileInstaller().Start();
      }
      else
      {
        RestartAsAdministrator("/install_keyfile");
      }
    }

    protected bool InstanceIsUnique ()
    {
      // check the number of instances
      string processName = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
      int numberOfInstances = 0;
      try
      {
        // The count includes this process, so 1 means it is alone; if the lookup throws, the count
        // stays 0 and the instance is treated as unique.
        numberOfInstances = Process.GetProcessesByName(processName).Length;
      }
      catch (InvalidOperationException)
      {
      }

      // there should be only one instance
      return (numberOfInstances <= 1);
    }

    public void RestartAsAdministrator (string arguments)
    {
      // obtain information about the current executable
      string filePath = Application.ExecutablePath;
      string directoryPath = Path.GetDirectoryName(filePath);

      // start the process as an administrator
      ProcessStartInfo startInformation = new ProcessStartInfo {Verb = "runas", FileName = filePath, WorkingDirectory = directoryPath, Arguments = arguments};
      try
      {
        // The runas verb asks Windows for elevation; if the user declines the prompt,
        // Process.Start throws and the failure is only logged.
        Process.Start(startInformation);
      }
      catch
      {
        // Exit is called whether or not the new process started, and every caller returns right
        // after, so this instance does no further work for the command.
        Log.AddMessage("Coudln't start the application as an administrator.");
      }

      // close the current instance and exit
      Application.Exit();
    }

    public void Run (string[] argv)
    {
      // The executable's folder must be current first so the relative hop resolves from it. For
      // example, an updater in <game>\Modules\Gartefen_Battle_Time\Bin makes <game> current, which
      // is what Root (".\") then refers to.
      Environment.CurrentDirectory = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
      // Relative to the executable's folder just set, this climbs three levels.
      Environment.CurrentDirectory = @"..\..\..\";
      string moduleBinaryPath = Path.Combine(Root, ModuleConstants.BinSubdirectory);
      string updaterBinaryPath = Path.GetDirectoryName(Application.ExecutablePath);
      // The layout is accepted only if Root joined with the bin subdirectory leads back to the
      // executable's folder; otherwise the updater shows an error and runs no command.
      if (!ModuleIO.PathsAreEqual(moduleBinaryPath, updaterBinaryPath))
      {
        ShowError("Directory structure is not correct. Please reinstall the module.");
      }
      else
      {
        // retrieve operation
        string operation = string.Empty;
        // With no arguments, operation stays empty and the default branch runs.
        if (argv.Length >= 1)
        {
          operation = argv[0];
        }
        Instance.Log.AddMessage(string.Format("The updater started with the command \"{0}\".", operation));
        switch (operation)
        {
          case "/build":
            {
              // Without a second argument, the files go to the current folder, which is Root.
              string targetDirectory = @".\";
              if (argv.Length >= 2)
              {
                targetDirectory = argv[1];
              }
              BuildStateFiles(targetDirectory);
              break;
            }

          case "/update":
            {
              ForceUpdate();
              break;
            }

          case "/track_updates":
            {
              TrackUpdates();
              break;
            }

          case "/install_keyfile":
            {
              InstallKeyFile();
              break;
            }

          // Any unknown or missing command checks for updates and then plays.
          default:
            {
              CheckAndPlay();
              break;
            }
        }
      }
    }

    public void ShowError (string message)
    {
      MessageBox.Show(message, "Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public void StartGameLauncher (string arguments)
    {
      try
      {
        // The launcher path is relative to Root; null arguments start it with none.
        Process.Start(Path.Combine(Root, ModuleConstants.LauncherExecutableFile), arguments);
      }
      catch (Exception exception)
      {
        MessageBox.Show(string.Format("Couldn't start the launcher. {0}.", exception.Message), "Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    public void TrackUpdates ()
    {
      // Uniqueness is checked before elevation, so another process with the same name stops
      // tracking here with a message box.
      if (!InstanceIsUnique())
      {
        ShowError("Another instance of the Updater is already running. Please exit the other instance.");
      }
      else if (!HasAdministrativeRights())
      {
        RestartAsAdministrator("/track_updates");
      }
      else
      {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        new UpdateTrackerWindow().StartTracking();
        // Run with no form keeps a message loop alive until Application.Exit is called; tracking
        // is started before the loop begins.
        Application.Run();
      }
    }

    public bool UsesFile (string filePath)
    {
      string fileName = Path.GetFileName(filePath);
      foreach (string updaterFile in UpdaterFiles)
      {
        // Only the file name is compared, case-sensitively and ordinally, so C:\Game\ValdeDor.exe
        // matches but valdedor.exe does not.
        if (updaterFile.Equals(fileName))
        {
          return (true);
        }
      }

      return false;
    }

    #endregion

    #region Class Fields

    private Log m_log = new Log();
    /// <summary>
    /// A relative path, meaningful only after Run has set the current directory; every path built
    /// from Root resolves against it.
    /// </summary>
    private readonly string m_root = @".\";

    /// <summary>
    /// File names that UsesFile reports as belonging to the updater.
    /// </summary>
    private readonly string[] UpdaterFiles =
    {
      "ValdeDor.exe",
      "MbServerLauncher.exe",
      "ProgressODoom.dll",
      "ComponentFactory.Krypton.Toolkit.dll"
    };

    #endregion

    #region Class Properties

    public static UpdaterApplication Instance
    {
      get { return s_instance; }
    }

    public Log Log
    {
      get { return m_log; }
    }

    public string Root
    {
      get { return m_root; }
    }

    #endregion

    #region Singleton Pattern

    /// <summary>
    /// Created by the static initializer before Instance is first read, so Instance is never null
    /// and the Log exists before any code writes to it.
    /// </summary>
    private static UpdaterApplication s_instance = new UpdaterApplication();

    #endregion
  }
}
