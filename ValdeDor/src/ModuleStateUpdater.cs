/*
 * Downloads each outdated module file over FTP into the local module directory, one after another
 * on the background worker, and reports progress and a final result through events. Files that the
 * running application still uses are written under a suffixed name and handed to ModuleIO for a
 * scheduled move, and these are counted separately in the result. The first file that fails to
 * download, write or schedule, or whose path leads out of the working directory, ends the loop, so
 * success means every listed file was handled. The other classes are the event payloads and the
 * serializable descriptions of files, module state and its version summary.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;

namespace ValdeDor
{
    internal class ModuleStateUpdater : AsynchronousPerformer
    {
        /// <summary>
        /// Appended to the target name of an in-use file, so the downloaded copy sits beside it
        /// until the scheduled move.
        /// </summary>
        private const string ScheduledFileSuffix = ".sch";

        public event EventHandler<ModuleStateUpdaterResult> Completed;
        public event EventHandler<ModuleStateUpdaterProgress> ProgressChanged;
        /// <summary>
        /// Files to fetch, in list order; each Path is relative both to the update base address and
        /// to the working directory.
        /// </summary>
        private List<FileStateDescription> m_outdatedFiles;

        public ModuleStateUpdater( List<FileStateDescription> outdatedFiles )
        {
            m_outdatedFiles = outdatedFiles;
        }


        protected override void DoWork()
        {
            int totalCount = m_outdatedFiles.Count;
            int updatedCount = 0;
            int scheduledFilesNumber = 0;
            // One buffer is reused for every file to copy the response stream in chunks.
            byte[] buffer = new byte[ ModuleIO.FileBufferSize ];
            foreach( FileStateDescription outdatedFile in m_outdatedFiles )
            {
                // Checked before each file, so a stop request lets the current file finish, then
                // ends the run, which is unsuccessful unless every file was already done.
                if( StopIsInitiated )
                    break;
                UpdaterApplication.Instance.Log.AddMessage( string.Format( "Updating {0}...", outdatedFile.Path ) );
                // A rooted path or one that climbs out of the working directory ends the whole run
                // rather than being skipped.
                if( !IsRelativePathInsideBase( outdatedFile.Path ) )
                {
                    UpdaterApplication.Instance.Log.AddMessage( string.Format( "Couldn't update {0}.", outdatedFile.Path ) );
                    break;
                }
                bool downloaded = false;
                // The relative path is resolved against the base address, so a path such as
                // sub/a.dll becomes a child of that base.
                Uri fileUri = new Uri( new Uri( ModuleConstants.UpdateBaseAddress ), outdatedFile.Path );
                Stream dataStream = null;
                WebResponse response = null;
                try
                {
                    FtpWebRequest request = WebRequest.Create( fileUri ) as FtpWebRequest;
                    request.Credentials = new NetworkCredential( ModuleConstants.FileStorageUsername, ModuleConstants.FileStoragePassword );
                    response = request.GetResponse();
                    dataStream = response.GetResponseStream();
                }
                catch
                {
                    UpdaterApplication.Instance.Log.AddMessage( string.Format( "Couldn't download {0}.", outdatedFile.Path ) );
                }
                if( dataStream != null )
                {
                    string outputFilePath = outdatedFile.Path;
                    if( UpdaterApplication.Instance.UsesFile( outdatedFile.Path ) )
                        outputFilePath += ScheduledFileSuffix; // insert the suffix so that the launcher wouldn't try to open it
                    // A null stream here counts as a write failure: downloaded stays false, and
                    // the run stops after the network streams are closed.
                    var outputStream = ModuleIO.CreateModuleFile( outputFilePath );
                    if( outputStream != null )
                    {
                        try
                        {
                            int bytesRead;
                            while( ( bytesRead = dataStream.Read( buffer, 0, buffer.Length ) ) > 0 )
                            {
                                outputStream.Write( buffer, 0, bytesRead );
                            }
                            // Counted only after the whole stream has been copied without an
                            // exception.
                            downloaded = true;
                            updatedCount++;
                        }
                        catch
                        {
                            UpdaterApplication.Instance.Log.AddMessage( string.Format( "Couldn't update {0}.", outputFilePath ) );
                        }
                        finally
                        {
                            outputStream.Close();
                        }
                        if( downloaded && outputFilePath != outdatedFile.Path ) // if had to download to the temp file
                        {
                            // ScheduleFileMove reports whether the move from the suffixed copy to
                            // the real name was registered.
                            if( ModuleIO.ScheduleFileMove( outputFilePath, outdatedFile.Path ) )
                            {
                                scheduledFilesNumber++;
                                UpdaterApplication.Instance.Log.AddMessage( "The file has been scheduled for update." );
                            }
                            else
                            {
                                downloaded = false; // temp file update counts as overall update fail
                                updatedCount--;
                            }
                        }
                    }

                    // Runs whether or not the write succeeded; a failure here is only logged and
                    // does not change the file's outcome.
                    try
                    {
                        dataStream.Close();
                        response.Close();
                    }
                    catch
                    {
                        UpdaterApplication.Instance.Log.AddMessage( string.Format( "Couldn't close the data stream while updating {0}.", outputFilePath ) );
                    }
                }
                if( !downloaded )
                    break;
                // Percentage of all files done so far, with integer division: 2 of 3 files gives
                // 200 / 3 = 66.
                int progress = updatedCount * 100 / totalCount;
                if( ProgressChanged != null )
                    ProgressChanged( this, new ModuleStateUpdaterProgress( progress, outdatedFile.Path ) );
            }
            if( Completed != null )
            {
                // Any break leaves updatedCount below totalCount; an empty list gives 0 == 0 and
                // so counts as success.
                bool success = updatedCount == totalCount;
                Completed( this, new ModuleStateUpdaterResult( success, scheduledFilesNumber ) );
            }
        }


        /// <summary>
        /// Returns true only for a non-empty relative path whose resolved full path begins with the
        /// current directory plus a trailing separator.
        /// </summary>
        private static bool IsRelativePathInsideBase( string relativePath )
        {
            if( string.IsNullOrEmpty( relativePath ) || Path.IsPathRooted( relativePath ) )
                return false;
            try
            {
                // The trailing separator makes the prefix check reject siblings: with a base of
                // /app/, a resolved /appdata/x does not match. The comparison ignores case.
                string baseDir = Path.GetFullPath( "." ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath( Path.Combine( baseDir, relativePath ) );
                return fullPath.StartsWith( baseDir, StringComparison.OrdinalIgnoreCase );
            }
            catch
            {
                // Paths that make GetFullPath or Combine throw are treated as outside the base.
                return false;
            }
        }
    }


    /// <summary>
    /// Carries the overall success flag plus the number of files left for a scheduled move.
    /// </summary>
    internal class ModuleStateUpdaterResult : AsynchronousPerformerResult
    {
        public ModuleStateUpdaterResult( bool isSuccessful, int scheduledFilesNumber )
            : base( isSuccessful )
        {
            m_scheduledFilesNumber = scheduledFilesNumber;
        }
        

        public int ScheduledFilesNumber
        {
            get { return m_scheduledFilesNumber; }
        }


        private int m_scheduledFilesNumber;
    }


    /// <summary>
    /// Progress event data: the percentage after a file completes and that file's relative path.
    /// </summary>
    internal class ModuleStateUpdaterProgress : EventArgs
    {
        public ModuleStateUpdaterProgress( int percentage, string filePath )
        {
            m_percentage = percentage;
            m_filePath = filePath;
        }


        public string FilePath
        {
            get { return m_filePath; }
        }
        public int Percentage
        {
            get { return m_percentage; }
        }


        private string m_filePath;
        private int m_percentage;
    }




    /// <summary>
    /// Hash, relative path and size of one module file, in serializable form.
    /// </summary>
    [Serializable]
    public class FileStateDescription
    {
        private byte[] m_hash = null;
        private string m_path = null;
        private long m_size;
        public byte[] Hash
        {
            get { return m_hash; }
            set { m_hash = value; }
        }
        public string Path
        {
            get { return m_path; }
            set { m_path = value; }
        }
        public long Size
        {
            get { return m_size; }
            set { m_size = value; }
        }
    }


    /// <summary>
    /// Full module state: its version number plus a description of every file.
    /// </summary>
    [Serializable]
    public class ModuleStateDescription
    {
        private List<FileStateDescription> m_stateOfFiles;
        private int m_version;
        public List<FileStateDescription> StateOfFiles
        {
            get { return m_stateOfFiles; }
            set { m_stateOfFiles = value; }
        }
        public int Version
        {
            get { return m_version; }
            set { m_version = value; }
        }
    }


    /// <summary>
    /// Version-only view of the module state, which the rapid checker downloads and deserializes
    /// with XmlSerializer; that serializer needs the parameterless constructor.
    /// </summary>
    [Serializable]
    public class ModuleStateSummary
    {
        public ModuleStateSummary()
        {}
        /// <summary>
        /// Keeps only the version, and the file list is dropped.
        /// </summary>
        public ModuleStateSummary( ModuleStateDescription fullDescription )
        {
            m_version = fullDescription.Version;
        }


        public int Version
        {
            get { return m_version; }
            set { m_version = value; }
        }


        private int m_version;
    }
}
