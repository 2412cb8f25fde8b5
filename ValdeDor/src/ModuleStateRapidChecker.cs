/*
 * Decides whether the installed module matches the remote one by downloading a small XML state
 * summary over HTTP and comparing its version number with the local one. Check resets both result
 * flags first, so DoneSuccessfully and ModuleIsUpToDate always describe the latest call; a failed
 * download or parse is logged and leaves both false. The local version is read once and cached
 * until Reset clears it.
 */
using System;
using System.Net;
using System.IO;
using System.Xml.Serialization;

namespace ValdeDor
{
    internal class ModuleStateRapidChecker
    {
        public void Check()
        {
            // Cleared up front so a failed download or parse reports neither success nor
            // up-to-date.
            m_doneSuccessfully = false;
            m_moduleIsUpToDate = false;
            byte[] summaryBytes = null;
            try
            {
                WebClient webClient = new WebClient();
                webClient.Credentials = new NetworkCredential( "Anonymous", "" );
                summaryBytes = webClient.DownloadData( new Uri( ModuleConstants.StateFilesBaseAddressHttp + ModuleConstants.ModuleStateSummaryFilename ) );
            }
            catch
            {
                UpdaterApplication.Instance.Log.AddMessage( "Couldn't download the state summary file." );
            }
            if( summaryBytes != null )
            {
                ModuleStateSummary remoteSummary = null;
                XmlSerializer serializer = new XmlSerializer( typeof( ModuleStateSummary ) );
                try
                {
                    remoteSummary = serializer.Deserialize( new MemoryStream( summaryBytes ) ) as ModuleStateSummary;
                }
                catch
                {
                    UpdaterApplication.Instance.Log.AddMessage( "Couldn't parse the received state summary file." );
                }
                if( remoteSummary != null )
                {
                    // -1 marks the cache as empty, so the inspector is consulted only on the first
                    // successful check after construction or Reset.
                    if( m_currentModuleVersion == -1 )
                        m_currentModuleVersion = new ModuleStateInspector().ModuleVersion();
                    m_moduleIsUpToDate = remoteSummary.Version == m_currentModuleVersion;
                    m_doneSuccessfully = true;
                }
            }
        }
        public void Reset()
        {
            m_currentModuleVersion = -1;
        }
        public bool DoneSuccessfully
        {
            get { return m_doneSuccessfully; }
        }
        public bool ModuleIsUpToDate
        {
            get { return m_moduleIsUpToDate; }
        }


        private int m_currentModuleVersion = -1;
        private bool m_doneSuccessfully = false;
        private bool m_moduleIsUpToDate = false;
    }
}
