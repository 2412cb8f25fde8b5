using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ValdeDor
{
  /// <summary>
  /// The window of the /update wizard. It shows one page at a time, starting with receiving the
  /// state of the module, and each page hands on to the next through ActivatePage.
  /// </summary>
  public class UpdaterWindow : Form
  {
    #region Class Constructors

    public UpdaterWindow ()
    {
      ClientSize = new Size(470, 161);
      FormBorderStyle = FormBorderStyle.FixedSingle;
      MaximizeBox = false;
      StartPosition = FormStartPosition.CenterScreen;
      Text = "Updater";
    }

    #endregion

    #region Class Methods

    /// <summary>
    /// Takes the current page out and shows the given one, filling the window. The window takes
    /// the page's size, which the page has scaled to its font.
    /// </summary>
    public void ActivatePage (UpdaterWindowPage page)
    {
      if (m_page != null)
      {
        m_page.ResetHostWindow();
        Controls.Remove(m_page);
      }

      m_page = page;
      ClientSize = m_page.Size;
      m_page.Dock = DockStyle.Fill;
      Controls.Add(m_page);
      m_page.SetHostWindow(this);
    }

    protected override void OnLoad (EventArgs arguments)
    {
      base.OnLoad(arguments);
      ActivatePage(new StateReceivingPage());
    }

    protected override void OnFormClosing (FormClosingEventArgs arguments)
    {
      arguments.Cancel = !CanBeClosed;
      base.OnFormClosing(arguments);
    }

    /// <summary>
    /// Writes the log to a file and opens it with the system's viewer. A failure to open it is
    /// swallowed, as the window is gone anyway.
    /// </summary>
    protected override void OnFormClosed (FormClosedEventArgs arguments)
    {
      base.OnFormClosed(arguments);
      if (OpenLogOnClosing)
      {
        try
        {
          string logPath = Path.Combine(Path.GetTempPath(), "ValdeDor.log");
          File.WriteAllText(logPath, UpdaterApplication.Instance.Log.Text);
          Process.Start(logPath);
        }
        catch { }
      }
    }

    #endregion

    #region Class Fields

    private UpdaterWindowPage m_page;

    #endregion

    #region Class Properties

    public bool CanBeClosed { get; set; }

    public bool OpenLogOnClosing { get; set; }

    #endregion
  }
}
