/*
 * Downloads the module state description XML from the file storage with a credentialed WebClient
 * and deserializes it into a ModuleStateDescription. Start downloads asynchronously, reports
 * progress through ProgressChanged and finishes in HandleDownloadDataCompletion.
 * StartSynchronously blocks on the download and parses it on the caller's thread. Both paths end
 * by raising Completed, which counts as successful only when a description was parsed. Failures
 * are written to the application log instead of being thrown. Handlers, Start and Stop all lock
 * the instance, so Completed handlers run while that lock is held.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;

namespace ValdeDor
{
    internal class ModuleStateReceiver : IAsynchronousPerformer
    {
        #region Public Events

        /// <summary>
        /// Raised once per completed download attempt, with IsSuccessful equal to whether
        /// StateDescription is non-null.
        /// </summary>
        public event EventHandler<ModuleStateReceiverResult> Completed;
        public event EventHandler<ModuleStateReceiverProgress> ProgressChanged;

        #endregion

        #region Methods

        protected void HandleDownloadDataCompletion(Object sender, DownloadDataCompletedEventArgs eventArgs)
        {
            lock (this)
            {
                ModuleStateDescription stateDescription = null;

                // An error, a cancellation, a failing Result read, empty data and a parse failure
                // all leave stateDescription null. Completed still fires, but it reports failure.
                Exception receivingError = eventArgs.Error;
                if (receivingError != null)
                    UpdaterApplication.Instance.Log.AddMessage(String.Format("Couldn't receive the state description file: {0}.", receivingError.Message));
                else
                {
                    if (!eventArgs.Cancelled)
                    {
                        byte[] data = null;
                        try
                        {
                            // Result throws instead of returning when the operation failed or was
                            // cancelled, so the read is wrapped and any exception is logged.
                            data = eventArgs.Result;
                        }
                        catch (Exception exception)
                        {
                            UpdaterApplication.Instance.Log.AddMessage(String.Format("Couldn't get the downloaded data: {0}.", exception.Message));
                        }

                        if (data != null)
                            ParseReceivedData(data, out stateDescription);
                    }
                    else
                        UpdaterApplication.Instance.Log.AddMessage("Downloading of the state description file was cancelled.");
                }

                if (Completed != null)
                    Completed(this, new ModuleStateReceiverResult(stateDescription != null, stateDescription));
            }
        }

        /// <summary>
        /// Runs for each progress report of the asynchronous download and passes on its 0 to 100
        /// percentage. The synchronous path never raises ProgressChanged.
        /// </summary>
        protected void HandleDownloadProgressChange(Object sender, DownloadProgressChangedEventArgs eventArgs)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, new ModuleStateReceiverProgress(eventArgs.ProgressPercentage));
        }

        /// <summary>
        /// Always assigns stateDescription, leaving it null on any failure. Zero-length data is
        /// logged as empty without creating a serializer, and any deserialization exception is
        /// logged and swallowed.
        /// </summary>
        protected void ParseReceivedData(byte[] data, out ModuleStateDescription stateDescription)
        {
            stateDescription = null;
            if (data.Length > 0)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ModuleStateDescription));
                try
                {
                    stateDescription = serializer.Deserialize(new MemoryStream(data)) as ModuleStateDescription;
                }
                catch
                {
                    UpdaterApplication.Instance.Log.AddMessage("Couldn't parse the received state description file.");
                }
            }
            else
                UpdaterApplication.Instance.Log.AddMessage("The received state description file is empty.");
        }

        public void Start()
        {
            lock (this)
            {
                UpdaterApplication.Instance.Log.AddMessage("Receiving the state description...");

                // Each Start replaces m_webClient with a fresh client, which IsStarted and Stop
                // then refer to.
                m_webClient = new WebClient();
                m_webClient.Credentials = new NetworkCredential(ModuleConstants.FileStorageUsername, ModuleConstants.FileStoragePassword);
                m_webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(HandleDownloadProgressChange);
                m_webClient.DownloadDataCompleted += new DownloadDataCompletedEventHandler(HandleDownloadDataCompletion);

                // Only WebException is caught here. When it occurs, the failure is logged and
                // Completed is not raised for this call.
                try
                {
                    m_webClient.DownloadDataAsync(new Uri(ModuleConstants.StateFilesBaseAddress + ModuleConstants.ModuleStateDescriptionFilename));
                }
                catch (WebException exception)
                {
                    UpdaterApplication.Instance.Log.AddMessage(String.Format("Couldn't start downloading of the state description file: {0}.", exception.Message));
                }
            }
        }

        public void StartSynchronously()
        {
            lock (this)
            {
                UpdaterApplication.Instance.Log.AddMessage("Receiving the state description...");

                m_webClient = new WebClient();
                m_webClient.Credentials = new NetworkCredential(ModuleConstants.FileStorageUsername, ModuleConstants.FileStoragePassword);

                // No progress or completion handlers are attached, because DownloadData returns
                // only when the download ends. Any exception is logged as a failed download and
                // leaves data null.
                byte[] data = null;
                try
                {
                    data = m_webClient.DownloadData(new Uri(ModuleConstants.StateFilesBaseAddress + ModuleConstants.ModuleStateDescriptionFilename));
                }
                catch
                {
                    UpdaterApplication.Instance.Log.AddMessage("Couldn't download the state description file.");
                }

                ModuleStateDescription stateDescription = null;

                if (data != null)
                    ParseReceivedData(data, out stateDescription);

                if (Completed != null)
                    Completed(this, new ModuleStateReceiverResult(stateDescription != null, stateDescription));
            }
        }

        public void Stop()
        {
            lock (this)
            {
                // CancelAsync is issued only while an asynchronous download is in progress. The
                // completion handler then sees Cancelled and reports failure.
                if (IsStarted && m_webClient.IsBusy)
                    m_webClient.CancelAsync();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// True once any Start has created a WebClient. The shown members never set it back to
        /// null, so it stays true afterwards.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                lock (this)
                {
                    return m_webClient != null;
                }
            }
        }

        #endregion

        #region Fields

        WebClient m_webClient = null;

        #endregion
    }
}
