/*
 * Checks every file listed in a module state description against its local copy and collects those
 * that are missing or that differ in size or hash. The check runs in DoWork, which is started
 * through AsynchronousPerformer. A progress event is raised after each file. Exactly one Completed
 * event carries the success flag and the outdated list. A stop request or a description without a
 * file list makes that result unsuccessful.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValdeDor
{
    /// <summary>
    /// Compares the local files with a description of the module's state. A file that is
    /// missing, or differs in size or hash, is outdated.
    /// </summary>
    internal class ModuleStateComparator : AsynchronousPerformer
    {
        public event EventHandler<ModuleStateComparatorResult> Completed;
        public event EventHandler<ModuleStateComparatorProgress> ProgressChanged;
        private ModuleStateDescription m_stateDescription;

        public ModuleStateComparator( ModuleStateDescription stateDescription )
        {
            m_stateDescription = stateDescription;
        }


        protected override void DoWork()
        {
            List<FileStateDescription> outdatedFiles = new List<FileStateDescription>();
            List<FileStateDescription> files = m_stateDescription.StateOfFiles;
            // A null file list fails the whole run but still reaches the Completed event below
            // with an empty outdated list.
            bool success = files != null;
            if( !success )
                UpdaterApplication.Instance.Log.AddMessage( "The state description has no list of files." );
            else
            {
                ModuleStateInspector inspector = new ModuleStateInspector();
                int comparedCount = 0;
                foreach( FileStateDescription file in files )
                {
                    if( StopIsInitiated )
                    {
                        // A stop request ends the loop early; files already found to be outdated
                        // stay in the list but the result is marked unsuccessful.
                        success = false;
                        break;
                    }
                    FileStateDescription localFile = inspector.FileState( file.Path );
                    // A null local state counts as missing. The hash is compared element by
                    // element only when the sizes already match.
                    if( localFile == null || localFile.Size != file.Size || !localFile.Hash.SequenceEqual( file.Hash ) )
                        outdatedFiles.Add( file );
                    comparedCount++;
                    if( ProgressChanged != null )
                        ProgressChanged( this, new ModuleStateComparatorProgress( comparedCount * 100 / files.Count, file.Path ) );
                }
            }
            // Completed is raised on success, failure and stop alike, so a subscriber always
            // receives exactly one result per run.
            if( Completed != null )
                Completed( this, new ModuleStateComparatorResult( success, outdatedFiles ) );
        }
    }


    internal class ModuleStateComparatorResult : AsynchronousPerformerResult
    {
        public ModuleStateComparatorResult( bool isSuccessful, List<FileStateDescription> outdatedFiles )
            : base( isSuccessful )
        {
            m_outdatedFiles = outdatedFiles;
        }


        public List<FileStateDescription> OutdatedFiles
        {
            get { return m_outdatedFiles; }
        }


        private List<FileStateDescription> m_outdatedFiles;
    }


    internal class ModuleStateComparatorProgress : ModuleStateUpdaterProgress
    {
        public ModuleStateComparatorProgress( int percentage, string filePath )
            : base( percentage, filePath )
        {
        }
    }
}
