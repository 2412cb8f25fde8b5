using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValdeDor
{
  /// <summary>
  /// Lives in the tray while /track_updates runs: checks the module at once and then on a timer,
  /// updates it silently when it is out of date, and tells the result in a balloon. The window
  /// itself shows the updater's log.
  /// </summary>
  public class UpdateTrackerWindow : Form
  {
    #region Class Constants

    /// <summary>
    /// Half an hour between two checks.
    /// </summary>
    private const int CheckInterval = 30 * 60 * 1000;

    private const string NotificationCaption = "Update Tracker";

    #endregion

    #region Class Constructors

    public UpdateTrackerWindow ()
    {
      ClientSize = new Size(470, 161);
      Text = "Update Tracker";
      m_logTextBox.Dock = DockStyle.Fill;
      m_logTextBox.Multiline = true;
      m_logTextBox.ReadOnly = true;
      m_logTextBox.ScrollBars = ScrollBars.Vertical;
      Controls.Add(m_logTextBox);
      m_checkWorker.DoWork += HandleCheckWork;
      m_checkWorker.RunWorkerCompleted += HandleCheckCompletion;
      m_checkTimer.Interval = CheckInterval;
      m_checkTimer.Tick += HandleCheckTimerTick;
    }

    #endregion

    #region Class Methods

    /// <summary>
    /// Checks the module and, when it is out of date, updates it. Returns the update's result, or
    /// null when nothing was updated. Runs on the worker thread.
    /// </summary>
    internal SilentUpdaterResult CheckAndUpdate ()
    {
      m_checker.Check();
      if (!m_checker.DoneSuccessfully || m_checker.ModuleIsUpToDate)
      {
        return null;
      }

      ModuleStateSilentUpdater updater = new ModuleStateSilentUpdater();
      updater.Start();
      // module.ini may have been updated, so the next check reads the version anew
      m_checker.Reset();
      // an update that found nothing outdated has updated nothing
      return updater.HasCompleted && (updater.Result.UpdatedFilesNumber > 0 || !updater.Result.IsSuccessful) ? updater.Result : null;
    }

    public void Exit ()
    {
      m_checkTimer.Stop();
      m_notifyIcon.Dispose();
      Application.Exit();
    }

    private void HandleCheckCompletion (object sender, RunWorkerCompletedEventArgs arguments)
    {
      SilentUpdaterResult result = arguments.Result as SilentUpdaterResult;
      if (result == null)
      {
        return;
      }

      string updated = string.Format("{0} files in total size of {1} have been updated.", result.UpdatedFilesNumber, ModuleIO.ReadableFileSize(result.UpdatedFilesSize));
      if (!result.IsSuccessful)
      {
        m_notifyIcon.ShowError(NotificationCaption, "Couldn't update the module. Open the update tracker to see why.");
      }
      else if (result.ScheduledFilesNumber > 0)
      {
        m_notifyIcon.ShowWarning(NotificationCaption, string.Format("{0} {1} of them will be replaced after the system restart.", updated, result.ScheduledFilesNumber));
      }
      else
      {
        m_notifyIcon.ShowNotification(NotificationCaption, updated);
      }
    }

    private void HandleCheckTimerTick (object sender, EventArgs arguments)
    {
      // a check still running when the timer ticks is left to finish
      if (!m_checkWorker.IsBusy)
      {
        m_checkWorker.RunWorkerAsync();
      }
    }

    private void HandleCheckWork (object sender, DoWorkEventArgs arguments)
    {
      arguments.Result = CheckAndUpdate();
    }

    /// <summary>
    /// Closing only hides the window: tracking goes on until Exit.
    /// </summary>
    protected override void OnFormClosing (FormClosingEventArgs arguments)
    {
      base.OnFormClosing(arguments);
      if (arguments.CloseReason == CloseReason.UserClosing)
      {
        arguments.Cancel = true;
        Hide();
      }
    }

    protected override void OnVisibleChanged (EventArgs arguments)
    {
      base.OnVisibleChanged(arguments);
      if (Visible)
      {
        m_logTextBox.Text = UpdaterApplication.Instance.Log.Text;
      }
    }

    public void StartTracking ()
    {
      m_notifyIcon = new UpdateTrackerNotifyIcon(this);
      m_checkTimer.Start();
      HandleCheckTimerTick(this, EventArgs.Empty);
    }

    #endregion

    #region Class Fields

    private readonly ModuleStateRapidChecker m_checker = new ModuleStateRapidChecker();
    private readonly Timer m_checkTimer = new Timer();
    private readonly BackgroundWorker m_checkWorker = new BackgroundWorker();
    private readonly TextBox m_logTextBox = new TextBox();
    private UpdateTrackerNotifyIcon m_notifyIcon;

    #endregion
  }
}
