/*
 * Wraps the file and directory operations the updater needs so that each failure is caught,
 * written to the shared application log, and turned into a null or false result instead of an
 * exception. Callers therefore test the return value: a null stream, array or string means the
 * reason is already in the log. Reading a file goes through OpenModuleFile and then decodes it
 * with a fixed code page; creating one first tries to make its folder. The path helpers resolve
 * paths to absolute form against the current directory and compare them case-insensitively, and
 * one Windows call schedules a file move for the next restart.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using System.Text;

namespace ValdeDor
{
  //------------------------------------------------------------------------------
  // This class wraps all the file I/O functionality that is used by the executable.
  // Why? It makes it easy to report an error.
  //------------------------------------------------------------------------------
  internal static class ModuleIO
  {
    #region Class Constants

    /// <summary>
    /// Buffer size given to every FileStream opened here, for both reading and writing.
    /// </summary>
    public const int FileBufferSize = 65536;

    #endregion

    #region Class Methods

    public static FileStream CreateModuleFile (string filePath)
    {
      FileStream file = null;

      // create folder if it doesn't already exist
      try
      {
        // For a bare file name GetDirectoryName returns an empty string and CreateDirectory
        // throws; the catch logs it, and the file is then created in the current directory.
        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
      }
      catch
      {
        // just proceed to trying to create the file anyway. if all goes well,
        // this otherwise unneeded step will not be harmful in any way.
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't create directory \"{0}\".", filePath));
      }

      // proceed to create the file
      try
      {
        // FileMode.Create truncates an existing file to zero length, and FileShare.None keeps
        // other handles out until the caller closes the stream.
        file = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, FileBufferSize);
      }
      catch (FileNotFoundException)
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't create \"{0}\": the file cannot be found.", filePath));
      }
      catch (SecurityException)
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't create \"{0}\": the updater does not have the required permission.", filePath));
      }
      catch (UnauthorizedAccessException)
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't create \"{0}\": the access requested is not permitted by the operating system.", filePath));
      }
      catch
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't create \"{0}\".", filePath));
      }

      // Null whenever one of the catches above ran; otherwise the open stream belongs to the
      // caller to close.
      return file;
    }

    public static string[] GetModuleDirectories (string directoryPath)
    {
      string[] directoryPaths = null;
      try
      {
        // Returns only immediate subfolders, not nested ones; an existing but empty folder gives
        // an empty array, which callers must tell apart from the null returned on failure.
        directoryPaths = Directory.GetDirectories(directoryPath);
      }
      catch (UnauthorizedAccessException)
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't get contents of \"{0}\": the updater does not have the required permission.", directoryPath));
      }
      catch (DirectoryNotFoundException)
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't get contents of \"{0}\": the path is invalid.", directoryPath));
      }
      catch
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't get contents of \"{0}\".", directoryPath));
      }

      return directoryPaths;
    }

    public static string[] GetModuleFiles(string directoryPath)
    {
      string[] filePaths = null;
      try
      {
        // Returns only files directly in the folder, with the same null-versus-empty rule as
        // GetModuleDirectories.
        filePaths = Directory.GetFiles(directoryPath);
      }
      catch (UnauthorizedAccessException)
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't get contents of \"{0}\": the updater does not have the required permission.", directoryPath));
      }
      catch (DirectoryNotFoundException)
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't get contents of \"{0}\": the path is invalid.", directoryPath));
      }
      catch
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't get contents of \"{0}\".", directoryPath));
      }

      return filePaths;
    }

    public static string ModuleFileContent (string filePath)
    {
      // read the contents
      string contents = null;
      // Open failures are already logged inside OpenModuleFile, so here they just leave contents
      // null.
      FileStream source = ModuleIO.OpenModuleFile(filePath);
      if (source != null)
      {
        // Disposing the reader also closes the FileStream. Text is decoded with code page 1254
        // unless the file begins with a byte order mark, which StreamReader honours by default.
        using (StreamReader sourceReader = new StreamReader(source, Encoding.GetEncoding(1254)))
        {
          try
          {
            contents = sourceReader.ReadToEnd();
          }
          catch (OutOfMemoryException)
          {
            UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't read \"{0}\": not enough memory.", filePath));
          }
          catch (IOException exception)
          {
            UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't read \"{0}\": {1}.", filePath, exception.Message));
          }
          catch
          {
            UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't read \"{0}\".", filePath));
          }
        }
      }

      // Null means opening or reading failed; an empty file gives an empty string.
      return contents;
    }

    public static FileStream OpenModuleFile (string filePath)
    {
      FileStream file = null;
      try
      {
        // FileShare.Read lets others read but not write while this stream is open; SequentialScan
        // is a caching hint for front-to-back reads such as ReadToEnd. A missing folder raises
        // DirectoryNotFoundException, which lands in the generic catch.
        file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, FileBufferSize, FileOptions.SequentialScan);
      }
      catch (FileNotFoundException)
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't open \"{0}\": the file cannot be found.", filePath));
      }
      catch (SecurityException)
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't open \"{0}\": the updater does not have the required permission.", filePath));
      }
      catch (UnauthorizedAccessException)
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't open \"{0}\": the access requested is not permitted by the operating system.", filePath));
      }
      catch
      {
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't open \"{0}\".", filePath));
      }

      return file;
    }

    public static bool PathIsAllowed (string path)
    {
      // Both sides are made absolute and compared case-insensitively, so the result depends on the
      // current directory that Root resolves against.
      // The root ends with a separator, so a sibling folder that starts with its name isn't inside it.
      string root = Path.GetFullPath(UpdaterApplication.Instance.Root).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      // Example with current directory C:\Game: root becomes C:\Game\. C:\Game\Bin\a.dll becomes
      // C:\Game\Bin\a.dll\ and passes, C:\Game itself becomes C:\Game\ and passes, and
      // C:\GameData\a.dll fails.
      return ((Path.GetFullPath(path) + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.InvariantCultureIgnoreCase));
    }

    public static bool PathIsValid (string path)
    {
      // Only characters illegal anywhere in a path are rejected; a null path throws, and wildcards
      // such as '*' pass.
      return (path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) == -1);
    }

    public static bool PathsAreEqual (string firstPath, string secondPath)
    {
      // Trailing backslashes are removed after resolving, so C:\Game\Bin\ and c:\game\bin compare
      // equal; GetFullPath can throw on malformed input, and that is not caught here.
      return (Path.GetFullPath(firstPath).TrimEnd('\\').Equals(Path.GetFullPath(secondPath).TrimEnd('\\'), StringComparison.InvariantCultureIgnoreCase));
    }

    public static string ReadableFileSize (long size)
    {
      string[] sizes = { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
      int sizePointer = 0;
      double value = size;
      // Divides by 1024 until the value is under 1024 or the last unit is reached. Example: 1536
      // gives 1.5 KB, 1048576 gives 1 MB, 1023 stays 1023 B, and a negative size never enters the
      // loop and prints in bytes.
      while (value >= 1024 && sizePointer < sizes.Length - 1)
      {
        value /= 1024;
        sizePointer++;
      }

      // The format '0.#' keeps at most one rounded decimal and drops it when zero (2040 bytes
      // gives "2 KB"), using the current culture's decimal separator.
      return string.Format("{0:0.#} {1}", value, sizes[sizePointer]);
    }

    // Windows API method
    enum MoveFileFlags
    {
      /// <summary>
      /// These are the bit flags of the Win32 MoveFileEx dwFlags parameter and are combined with |.
      /// </summary>
      None = 0,
      ReplaceExisting = 1,
      CopyAllowed = 2,
      DelayUntilReboot = 4,
      WriteThrough = 8,
      CreateHardlink = 16,
      FailIfNotTrackable = 32
    }
    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

    public static bool ScheduleFileMove (string existingFilePath, string newFilePath)
    {
      // DelayUntilReboot only records the move; Windows carries it out at the next restart,
      // replacing any file already at newFilePath. True means the move was scheduled, not
      // performed.
      bool success = MoveFileEx(existingFilePath, newFilePath, MoveFileFlags.ReplaceExisting | MoveFileFlags.DelayUntilReboot);
      if (!success)
      {
        // Only the source path is logged; the Win32 error code is not read.
        UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't schedule {0}.", existingFilePath));
      }

      return success;
    }

    #endregion
  }
}
