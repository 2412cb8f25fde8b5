/*
 * Describes the module's local files and its version. DirectoryFilesState walks a directory
 * depth-first and calls FileState on each file to build a record of path, MD5 hash and size; files
 * that can't be read are left out. ModuleVersion reads the module config file under the
 * application root, extracts the module_version number and returns 0 when it can't.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace ValdeDor
{
    internal class ModuleStateInspector
    {
        public List<FileStateDescription> DirectoryFilesState(string directoryPath)
        {
            // A null result from either call is treated as an empty list.
            string[] files = ModuleIO.GetModuleFiles(directoryPath);
            string[] directories = ModuleIO.GetModuleDirectories(directoryPath);

            List<FileStateDescription> state = new List<FileStateDescription>();

            if (files != null)
                foreach (string file in files)
                {
                    FileStateDescription fileState = FileState(file);
                    if (fileState != null)
                        state.Add(fileState);
                }

            // Files of this directory come before those of its subdirectories, and each
            // subdirectory is listed in full before the next one.
            if (directories != null)
                foreach (string directory in directories)
                    state.AddRange(DirectoryFilesState(directory));

            return state;
        }

        /// <summary>
        /// Returns null when the file can't be opened or hashed, which DirectoryFilesState uses to
        /// skip it.
        /// </summary>
        public FileStateDescription FileState(string filePath)
        {
            FileStream fileStream = ModuleIO.OpenModuleFile(filePath);
            if (fileStream != null)
            {
                MD5 sumCalculator = MD5.Create();

                byte[] sum = null;
                try
                {
                    sum = sumCalculator.ComputeHash(fileStream);
                }
                catch
                {
                    UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't calculate checksum of \"{0}\".", filePath));
                }

                fileStream.Close();

                if (sum != null)
                {
                    // The size is read from the file system after the stream is closed, not
                    // counted from the hashed bytes.
                    FileInfo fileInfo = new FileInfo(filePath);
                    return new FileStateDescription
                    {
                        Path = filePath,
                        Hash = sum,
                        Size = fileInfo.Length
                    };
                }
            }
            return null;
        }

        public int ModuleVersion()
        {
            int version = 0;
            string initPath = Path.Combine(UpdaterApplication.Instance.Root, ModuleConstants.ModuleConfigFile);
            FileStream initFileStream = ModuleIO.OpenModuleFile(initPath);
            if (initFileStream != null)
            {
                try
                {
                    StreamReader initReader = new StreamReader(initFileStream);

                    string line;
                    // Every line is tested and the last matching line wins. For example,
                    // "module_version = 3" followed by "Module_Version=7" gives 7.
                    while ((line = initReader.ReadLine()) != null)
                        if (!string.IsNullOrEmpty(line))
                        {
                            const RegexOptions expressionOptions = RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace;
                            // IgnorePatternWhitespace drops the literal spaces in the pattern, so
                            // only the \s* parts allow whitespace. With no end anchor,
                            // "module_version = 12abc" yields 12.
                            Match expressionMatches = Regex.Match(line, @"^ \s* module_version \s* = \s* (\d+)", expressionOptions);
                            if (expressionMatches.Success && expressionMatches.Groups.Count > 1)
                                version = int.Parse(expressionMatches.Groups[1].Value);
                        }
                }
                catch
                {
                    // Any exception discards earlier matches and returns 0. One example is
                    // int.Parse overflowing on a number above int.MaxValue.
                    version = 0;
                    UpdaterApplication.Instance.Log.AddMessage(string.Format("Couldn't parse \"{0}\".", initPath));
                }

                initFileStream.Close();
            }
            return version;
        }
    }
}
