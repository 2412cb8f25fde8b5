/*
 * Puts an Update Tracker icon in the notification area and connects it to an UpdateTrackerWindow.
 * Double-clicking the icon, choosing Open or clicking a balloon shows the window, and Exit calls
 * the window's Exit. ShowError, ShowWarning and ShowNotification pop balloon tips whose requested
 * timeout shrinks with severity. Dispose removes the icon.
 */
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValdeDor
{
    public class UpdateTrackerNotifyIcon
    {
        public UpdateTrackerNotifyIcon(UpdateTrackerWindow updateTrackerWindow)
        {
            m_updateTrackerWindow = updateTrackerWindow;

            m_contextMenu = new ContextMenuStrip();

            m_openMenuItem = new ToolStripMenuItem();
            // Open is shown in bold; double-clicking the icon runs the same handler.
            m_openMenuItem.Font = new Font(m_openMenuItem.Font, FontStyle.Bold);
            m_openMenuItem.Text = "Open";
            m_openMenuItem.Click += new EventHandler(HandleOpenMenuItemClick);
            m_contextMenu.Items.Add(m_openMenuItem);

            m_exitMenuItem = new ToolStripMenuItem();
            m_exitMenuItem.Text = "Exit";
            m_exitMenuItem.Click += new EventHandler(HandleExitMenuItemClick);
            // The separator goes between Open and Exit, so Exit sits apart at the bottom of the
            // menu.
            m_contextMenu.Items.Add(new ToolStripSeparator());
            m_contextMenu.Items.Add(m_exitMenuItem);

            m_notifyIcon = new NotifyIcon();
            m_notifyIcon.Icon = global::ValdeDor.Properties.Resources.UpdateTrackerIcon;
            m_notifyIcon.Text = "Update Tracker";
            m_notifyIcon.ContextMenuStrip = m_contextMenu;
            m_notifyIcon.BalloonTipClicked += new EventHandler(HandleBalloonTipClick);
            m_notifyIcon.DoubleClick += new EventHandler(HandleOpenMenuItemClick);
            // The icon appears as soon as the object is constructed and stays until Dispose is
            // called.
            m_notifyIcon.Visible = true;
        }

        /// <summary>
        /// Takes the icon out of the tray.
        /// </summary>
        public void Dispose()
        {
            m_notifyIcon.Dispose();
        }

        private void HandleBalloonTipClick(object sender, EventArgs arguments)
        {
            m_updateTrackerWindow.Show();
        }

        private void HandleExitMenuItemClick(object sender, EventArgs arguments)
        {
            m_updateTrackerWindow.Exit();
        }

        private void HandleOpenMenuItemClick(object sender, EventArgs arguments)
        {
            m_updateTrackerWindow.Show();
        }

        public void ShowError(string caption, string error)
        {
            // Timeouts are in milliseconds: 30000 for errors, 20000 for warnings and 10000 for
            // notifications.
            m_notifyIcon.ShowBalloonTip(30000, caption, error, ToolTipIcon.Error);
        }

        public void ShowNotification(string caption, string notification)
        {
            m_notifyIcon.ShowBalloonTip(10000, caption, notification, ToolTipIcon.Info);
        }

        public void ShowWarning(string caption, string warning)
        {
            m_notifyIcon.ShowBalloonTip(20000, caption, warning, ToolTipIcon.Warning);
        }

        #region Fields

        private ContextMenuStrip m_contextMenu;
        private ToolStripMenuItem m_exitMenuItem;
        private NotifyIcon m_notifyIcon;
        private ToolStripMenuItem m_openMenuItem;
        private UpdateTrackerWindow m_updateTrackerWindow;

        #endregion
    }
}
