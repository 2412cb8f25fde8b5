/*
 * Shows progress while the local files are compared with a master state description, then moves
 * the host window to the next page. Activate creates a fresh ModuleStateComparator and subscribes
 * to its events. Both handlers re-post themselves to the control's thread with BeginInvoke and
 * ignore events once the page is inactive. If files are outdated, the page moves to the update
 * preface page. If none are, it moves to the final page with 0. A failure leads to an error page.
 * Deactivate stops any comparator that is still held.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValdeDor
{
  public class StateComparisonPage : UpdaterWindowPage
  {
    #region Constructors
    #region StateComparisonPage() ----------------------------------------------
    /**
     *  Initializes a new instance of the StateComparisonPage class.
     */
    public StateComparisonPage(ModuleStateDescription masterStateDescription)
    {
      InitializeComponent();
      m_masterStateDescription = masterStateDescription;
    }
    #endregion
    #endregion
    #region Methods
    #region Activate() ---------------------------------------------------------
    /**
     *  Activates the page.
     * 
     *  @remarks
     *    Prepares the page for viewing.
     */
    protected override void Activate()
    {
      base.Activate();
      // Closing and cancelling are allowed during analysis; the Cancel button starts disabled in
      // InitializeComponent and is enabled here.
      HostWindow.CanBeClosed = true;
      m_cancelButton.Enabled = true;
      // A new comparator is made on every activation. Its handlers are attached before Start so
      // that no early event is lost.
      m_stateComparator = new ModuleStateComparator(m_masterStateDescription);
      m_stateComparator.ProgressChanged += HandleStateComparisonProgressChange;
      m_stateComparator.Completed += HandleStateComparisonResult;
      m_stateComparator.Start();
    }
    #endregion
    #region Deactivate() -------------------------------------------------------
    /**
     *  Deactivates the page.
     * 
     *  @remarks
     *    Finalizes usage of the page.
     */
    protected override void Deactivate()
    {
      base.Deactivate();
      // The field is non-null only while a comparison is pending, because the result handler
      // clears it. Stopping ends the comparator's loop, and any late events it still raises are
      // dropped by the IsActive checks.
      if (m_stateComparator != null)
      {
        m_stateComparator.Stop();
        m_stateComparator = null;
      }
    }
    #endregion
    #region Dispose() ----------------------------------------------------------
    /**
     *  Dispose any used resources.
     * 
     *  @param disposing
     *    If true dispose the component's resources.
     */
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion
    #region HandleCancelButtonClick() ------------------------------------------
    private void HandleCancelButtonClick(object sender, EventArgs arguments)
    {
      // Closes the whole host window rather than switching to another page.
      HostWindow.Close();
    }
    #endregion
    #region HandleStateComparisonProgressChange() ------------------------------
    private void HandleStateComparisonProgressChange(
      object sender, ModuleStateComparatorProgress progress)
    {
      // Comparator events may arrive on another thread. BeginInvoke queues the same handler on the
      // control's thread without blocking the comparator, and the second call then passes this
      // check.
      if (InvokeRequired)
      {
        BeginInvoke(new EventHandler<ModuleStateComparatorProgress>(
          HandleStateComparisonProgressChange), sender, progress);
        return;
      }
      // Drops progress that was queued before the page stopped being active.
      if (IsActive == true)
      {
        m_label.Text =
          string.Format("Analyzing {0}...", progress.FilePath);
        // The comparator sends values from 0 to 100, which matches the bar's Minimum and Maximum.
        m_progressBar.Value = progress.Percentage;
      }
    }
    #endregion
    #region HandleStateComparisonResult() --------------------------------------
    private void HandleStateComparisonResult(
      object sender, ModuleStateComparatorResult result)
    {
      if (InvokeRequired)
      {
        BeginInvoke(new EventHandler<ModuleStateComparatorResult>(
          HandleStateComparisonResult), sender, result);
        return;
      }
      if (IsActive == true)
      {
        if (result.IsSuccessful == true)
        {
          if (result.OutdatedFiles.Count > 0)
          {
            // The current state of the local files is outdated,
            // switching to the updating preface page...
             
            StateUpdatingPrefacePage prefacePage =
              new StateUpdatingPrefacePage(result.OutdatedFiles);
            HostWindow.ActivatePage(prefacePage);
          }
          else
          {
            // The current state of the local files is up to date,
            // switching to the final page...

            FinalPage page = new FinalPage(0);
            HostWindow.ActivatePage(page);
          }
        }
        else
        {
          // Something went wrong in the analyzing process, so
          // displaying an error page...
          
          ErrorPage errorPage = new ErrorPage(
            "Couldn't analyze the state of the local files!");
          HostWindow.ActivatePage(errorPage);
        }
        // The comparator is cleared only after a page switch has been requested, so a later
        // Deactivate finds nothing left to stop.
        m_cancelButton.Enabled = false;
        m_stateComparator = null;
      }
    }
    #endregion
    #region InitializeComponent() ----------------------------------------------
    /// <summary>
    /// Builds a label and a progress bar on a vertically shaded body panel, above two one-pixel
    /// edges and a bottom panel that holds the Cancel button, which starts disabled.
    /// </summary>
    private void InitializeComponent()
    {
      this.m_bodyPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
      this.m_progressBar = new ProgressODoom.ProgressBarEx();
      this.m_progressBackgroundPainter = new ProgressODoom.GradientBackgroundPainter();
      this.m_progressBorderPainter = new ProgressODoom.PlainBorderPainter();
      this.m_metalProgressPainter = new ProgressODoom.MetalProgressPainter();
      this.m_label = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
      this.m_upperBorderEdge = new ComponentFactory.Krypton.Toolkit.KryptonBorderEdge();
      this.m_lowerBorderEdge = new ComponentFactory.Krypton.Toolkit.KryptonBorderEdge();
      this.m_bottomPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
      this.m_cancelButton = new ComponentFactory.Krypton.Toolkit.KryptonButton();
      ((System.ComponentModel.ISupportInitialize)(this.m_bodyPanel)).BeginInit();
      this.m_bodyPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_bottomPanel)).BeginInit();
      this.m_bottomPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_bodyPanel
      // 
      this.m_bodyPanel.Controls.Add(this.m_progressBar);
      this.m_bodyPanel.Controls.Add(this.m_label);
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
      // m_progressBar
      // 
      this.m_progressBar.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      this.m_progressBar.BackgroundPainter = m_progressBackgroundPainter;
      this.m_progressBar.BorderPainter = m_progressBorderPainter;
      this.m_progressBar.Location = new System.Drawing.Point(17, 38);
      this.m_progressBar.MarqueePercentage = 25;
      this.m_progressBar.MarqueeSpeed = 30;
      this.m_progressBar.MarqueeStep = 1;
      this.m_progressBar.Maximum = 100;
      this.m_progressBar.Minimum = 0;
      this.m_progressBar.Name = "m_progressBar";
      this.m_progressBar.ProgressPadding = 0;
      this.m_progressBar.ProgressPainter = m_metalProgressPainter;
      this.m_progressBar.ProgressType = ProgressODoom.ProgressType.Normal;
      this.m_progressBar.ShowPercentage = false;
      this.m_progressBar.Size = new System.Drawing.Size(436, 35);
      this.m_progressBar.TabIndex = 3;
      this.m_progressBar.Value = 0;
      // 
      // m_progressBackgroundPainter
      // 
      this.m_progressBackgroundPainter.BottomColor = System.Drawing.Color.FromArgb(58, 33, 20);
      this.m_progressBackgroundPainter.GlossPainter = null;
      this.m_progressBackgroundPainter.TopColor = System.Drawing.Color.FromArgb(58, 33, 20);
      // 
      // m_progressBorderPainter
      // 
      this.m_progressBorderPainter.Color = System.Drawing.Color.FromArgb(26, 15, 8);
      this.m_progressBorderPainter.RoundedCorners = false;
      this.m_progressBorderPainter.Style = ProgressODoom.PlainBorderPainter.PlainBorderStyle.Default;
      // 
      // m_metalProgressPainter
      // 
      this.m_metalProgressPainter.Color = System.Drawing.Color.FromArgb(173, 138, 99);
      this.m_metalProgressPainter.GlossPainter = null;
      this.m_metalProgressPainter.Highlight = System.Drawing.Color.FromArgb(176, 177, 176);
      this.m_metalProgressPainter.ProgressBorderPainter = null;
      // 
      // m_label
      // 
      this.m_label.AutoEllipsis = true;
      this.m_label.AutoSize = false;
      this.m_label.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
      this.m_label.ForeColor = System.Drawing.Color.FromArgb(184, 148, 109);
      this.m_label.Location = new System.Drawing.Point(17, 17);
      this.m_label.Margin = new System.Windows.Forms.Padding(8, 8, 8, 4);
      this.m_label.Name = "m_label";
      this.m_label.Size = new System.Drawing.Size(436, 18);
      this.m_label.Text = "Analyzing...";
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
      this.m_bottomPanel.Controls.Add(this.m_cancelButton);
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
      // m_cancelButton
      // 
      this.m_cancelButton.Enabled = false;
      this.m_cancelButton.Location = new System.Drawing.Point(368, 13);
      this.m_cancelButton.Name = "m_cancelButton";
      this.m_cancelButton.Size = new System.Drawing.Size(90, 25);
      this.m_cancelButton.TabIndex = 0;
      this.m_cancelButton.Values.Text = "Cancel";
      this.m_cancelButton.Click += new System.EventHandler(this.HandleCancelButtonClick);
      // 
      // StateComparisonPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_bodyPanel);
      this.Name = "StateComparisonPage";
      ((System.ComponentModel.ISupportInitialize)(this.m_bodyPanel)).EndInit();
      this.m_bodyPanel.ResumeLayout(false);
      this.m_bodyPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_bottomPanel)).EndInit();
      this.m_bottomPanel.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
    #endregion
    #region Fields
    #region Private
    private IContainer components;
    private ComponentFactory.Krypton.Toolkit.KryptonPanel m_bodyPanel;
    private ComponentFactory.Krypton.Toolkit.KryptonPanel m_bottomPanel;
    private ComponentFactory.Krypton.Toolkit.KryptonButton m_cancelButton;
    private ComponentFactory.Krypton.Toolkit.KryptonWrapLabel m_label;
    private ComponentFactory.Krypton.Toolkit.KryptonBorderEdge m_lowerBorderEdge;
    /// <summary>
    /// Expected module state supplied by the creator and compared afresh on each activation.
    /// </summary>
    private ModuleStateDescription m_masterStateDescription;
    private ProgressODoom.MetalProgressPainter m_metalProgressPainter;
    private ProgressODoom.GradientBackgroundPainter m_progressBackgroundPainter;
    private ProgressODoom.ProgressBarEx m_progressBar;
    private ProgressODoom.PlainBorderPainter m_progressBorderPainter;
    /// <summary>
    /// The running comparator, or null when no comparison is pending.
    /// </summary>
    private ModuleStateComparator m_stateComparator;
    private ComponentFactory.Krypton.Toolkit.KryptonBorderEdge m_upperBorderEdge;
    #endregion
    #endregion
  }
}
