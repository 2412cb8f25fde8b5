/*
 * Shows a failure message inside the updater's host window, with a Close button and an optional
 * checkbox for opening the updater log. The message goes through the Text property straight into
 * the wrapped label, so whatever a caller assigns is what is displayed. When the page is
 * activated, it makes the host window closable. It also checks whether the shared application log
 * holds anything, which decides both whether the log checkbox appears and whether the log opens
 * when the window closes. From then on, the checkbox's change handler keeps the host window's
 * closing flag matching the box.
 */
using System.Windows.Forms;

namespace ValdeDor
{
  public class ErrorPage : UpdaterWindowPage
  {
    #region Class Constructors

    /// <summary>
    /// InitializeComponent must run before Text is assigned, because the overridden Text setter
    /// writes to m_label, which only the designer code creates; swapping the two lines would
    /// dereference a null label.
    /// </summary>
    public ErrorPage (string text)
    {
      InitializeComponent ();
      Text = text;
    }

    #endregion

    #region Class Methods

    protected override void Activate ()
    {
      base.Activate();

      HostWindow.CanBeClosed = true;
      // Length > 0 is the only test. A log with any entry shows the checkbox ticked and sets the
      // log to open on close, while an empty log hides the box and leaves the flag false.
      bool hasLog = UpdaterApplication.Instance.Log.Length > 0;
      HostWindow.OpenLogOnClosing = hasLog;
      // Setting Checked can raise CheckedChanged, whose handler writes the same value to
      // OpenLogOnClosing again, so the two stay in step either way.
      m_showLogCheckBox.Checked = hasLog;
      m_showLogCheckBox.Visible = hasLog;
    }

    protected override void Dispose (bool disposing)
    {
      // Only a real Dispose call (disposing true) releases the designer container; base.Dispose
      // then releases the page and its child controls.
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }
    
    private void HandleCloseButtonClick (object sender, System.EventArgs arguments)
    {
      // The page closes its host window rather than removing itself.
      HostWindow.Close();
    }

    private void HandleLogCheckboxChange (object sender, System.EventArgs arguments)
    {
      // Runs on every tick or untick, including a change made by Activate, so the host flag keeps
      // mirroring the box.
      HostWindow.OpenLogOnClosing = m_showLogCheckBox.Checked;
    }

    private void InitializeComponent ()
    {
      this.m_bodyPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
      this.m_label = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
      this.m_upperBorderEdge = new ComponentFactory.Krypton.Toolkit.KryptonBorderEdge();
      this.m_lowerBorderEdge = new ComponentFactory.Krypton.Toolkit.KryptonBorderEdge();
      this.m_bottomPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
      this.m_showLogCheckBox = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
      this.m_closeButton = new ComponentFactory.Krypton.Toolkit.KryptonButton();
      ((System.ComponentModel.ISupportInitialize)(this.m_bodyPanel)).BeginInit();
      // BeginInit and SuspendLayout on both panels and on the page batch all the property changes
      // below; the matching EndInit and ResumeLayout calls at the end apply the layout once.
      this.m_bodyPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_bottomPanel)).BeginInit();
      this.m_bottomPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_bodyPanel
      // 
      this.m_bodyPanel.Controls.Add(this.m_label);
      // Add order matters for docking: WinForms lays out docked controls from the last-added one
      // backwards. So the bottom panel takes the lowest 51 pixels (161 - 51 = 110), the lower edge
      // the pixel above it (109), and the upper edge the one above that (108).
      this.m_bodyPanel.Controls.Add(this.m_upperBorderEdge);
      this.m_bodyPanel.Controls.Add(this.m_lowerBorderEdge);
      this.m_bodyPanel.Controls.Add(this.m_bottomPanel);
      this.m_bodyPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_bodyPanel.Location = new System.Drawing.Point(0, 0);
      this.m_bodyPanel.Name = "m_bodyPanel";
      this.m_bodyPanel.Size = new System.Drawing.Size(470, 161);
      this.m_bodyPanel.StateCommon.Color1 = System.Drawing.Color.FromArgb(87, 58, 38);
      this.m_bodyPanel.StateCommon.Color2 = System.Drawing.Color.FromArgb(49, 23, 3);
      this.m_bodyPanel.StateCommon.ColorStyle = ComponentFactory.Krypton.Toolkit.PaletteColorStyle.LinearVertical;
      this.m_bodyPanel.TabIndex = 4;
      // 
      // m_label
      // 
      this.m_label.AutoEllipsis = true;
      // With AutoSize off and AutoEllipsis on, the label keeps its 436-pixel width (470 minus 17
      // on each side) and 18-pixel height; a message too long for that box is cut with an ellipsis
      // instead of enlarging the label.
      this.m_label.AutoSize = false;
      this.m_label.Font = new System.Drawing.Font("Tahoma", 9F);
      this.m_label.ForeColor = System.Drawing.Color.FromArgb(184, 148, 109);
      this.m_label.Location = new System.Drawing.Point(17, 17);
      this.m_label.Margin = new System.Windows.Forms.Padding(8, 8, 8, 4);
      this.m_label.Name = "m_label";
      this.m_label.Size = new System.Drawing.Size(436, 18);
      // Placeholder only; the constructor replaces it through Text.
      this.m_label.Text = "Error message.";
      // 
      // m_upperBorderEdge
      // 
      this.m_upperBorderEdge.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.m_upperBorderEdge.Location = new System.Drawing.Point(0, 108);
      this.m_upperBorderEdge.Name = "m_upperBorderEdge";
      this.m_upperBorderEdge.Size = new System.Drawing.Size(470, 1);
      this.m_upperBorderEdge.StateCommon.Color1 = System.Drawing.Color.FromArgb(26, 15, 8);
      this.m_upperBorderEdge.Text = "kryptonBorderEdge2";
      // 
      // m_lowerBorderEdge
      // 
      this.m_lowerBorderEdge.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.m_lowerBorderEdge.Location = new System.Drawing.Point(0, 109);
      this.m_lowerBorderEdge.Name = "m_lowerBorderEdge";
      this.m_lowerBorderEdge.Size = new System.Drawing.Size(470, 1);
      this.m_lowerBorderEdge.StateCommon.Color1 = System.Drawing.Color.FromArgb(72, 43, 26);
      this.m_lowerBorderEdge.Text = "kryptonBorderEdge1";
      // 
      // m_bottomPanel
      // 
      this.m_bottomPanel.Controls.Add(this.m_showLogCheckBox);
      this.m_bottomPanel.Controls.Add(this.m_closeButton);
      this.m_bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.m_bottomPanel.Location = new System.Drawing.Point(0, 110);
      this.m_bottomPanel.Name = "m_bottomPanel";
      this.m_bottomPanel.Size = new System.Drawing.Size(470, 51);
      this.m_bottomPanel.StateCommon.Color1 = System.Drawing.Color.FromArgb(255, 255, 192);
      this.m_bottomPanel.StateCommon.Color2 = System.Drawing.Color.FromArgb(192, 255, 192);
      this.m_bottomPanel.StateCommon.ColorStyle = ComponentFactory.Krypton.Toolkit.PaletteColorStyle.LinearVertical;
      this.m_bottomPanel.StateCommon.Image = global::ValdeDor.Properties.Resources.Background;
      this.m_bottomPanel.StateCommon.ImageStyle = ComponentFactory.Krypton.Toolkit.PaletteImageStyle.CenterMiddle;
      this.m_bottomPanel.TabIndex = 2;
      // 
      // m_showLogCheckBox
      // 
      this.m_showLogCheckBox.Checked = true;
      this.m_showLogCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
      this.m_showLogCheckBox.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.NormalControl;
      this.m_showLogCheckBox.Location = new System.Drawing.Point(17, 17);
      this.m_showLogCheckBox.Name = "m_showLogCheckBox";
      this.m_showLogCheckBox.Size = new System.Drawing.Size(141, 18);
      this.m_showLogCheckBox.TabIndex = 1;
      this.m_showLogCheckBox.Text = "Show the updater log";
      this.m_showLogCheckBox.Values.Text = "Show the updater log";
      this.m_showLogCheckBox.CheckedChanged += this.HandleLogCheckboxChange;
      // 
      // m_closeButton
      // 
      this.m_closeButton.Location = new System.Drawing.Point(368, 13);
      this.m_closeButton.Name = "m_closeButton";
      this.m_closeButton.Size = new System.Drawing.Size(90, 25);
      this.m_closeButton.TabIndex = 0;
      this.m_closeButton.Values.Text = "Close";
      this.m_closeButton.Click += this.HandleCloseButtonClick;
      // 
      // ErrorPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      // Font scaling against a 6x13 base means the fixed pixel sizes above grow or shrink with the
      // font in use.
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_bodyPanel);
      this.Name = "ErrorPage";
      ((System.ComponentModel.ISupportInitialize)(this.m_bodyPanel)).EndInit();
      this.m_bodyPanel.ResumeLayout(false);
      this.m_bodyPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_bottomPanel)).EndInit();
      this.m_bottomPanel.ResumeLayout(false);
      this.m_bottomPanel.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    #region Class Fields

    private System.ComponentModel.IContainer components;
    private ComponentFactory.Krypton.Toolkit.KryptonPanel m_bodyPanel;
    private ComponentFactory.Krypton.Toolkit.KryptonPanel m_bottomPanel;
    private ComponentFactory.Krypton.Toolkit.KryptonButton m_closeButton;
    /// <summary>
    /// Backing store for Text; null until InitializeComponent runs.
    /// </summary>
    private ComponentFactory.Krypton.Toolkit.KryptonWrapLabel m_label;
    private ComponentFactory.Krypton.Toolkit.KryptonBorderEdge m_lowerBorderEdge;
    private ComponentFactory.Krypton.Toolkit.KryptonCheckBox m_showLogCheckBox;
    private ComponentFactory.Krypton.Toolkit.KryptonBorderEdge m_upperBorderEdge;

    #endregion

    #region Class Properties

    /// <summary>
    /// Overrides Control.Text so the page's text and its visible message are one string; reading it
    /// returns the label's current text, not a separately stored value.
    /// </summary>
    public override string Text
    {
      get { return m_label.Text; }
      set { m_label.Text = value; }
    }

    #endregion
  }
}
