/*
 * Tells the user how many outdated files will be downloaded and their total size, then waits for a
 * choice. Cancel closes the host window. Update hands the same list on to StateUpdatingPage, which
 * performs the download.
 */
using ComponentFactory.Krypton.Toolkit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValdeDor
{
    /// <summary>
    /// Says what the update will download and asks before it starts.
    /// </summary>
    public class StateUpdatingPrefacePage : UpdaterWindowPage
    {
        public StateUpdatingPrefacePage(List<FileStateDescription> outdatedFiles)
        {
            // Must run before the label text is set, because m_label is created inside it.
            InitializeComponent();
            m_outdatedFiles = outdatedFiles;
            // The sizes are summed in a long; for example, files of 1000 and 2500 give 3500, which
            // ModuleIO.ReadableFileSize then formats. An empty list gives 0 files of size 0.
            long totalSize = 0;
            foreach (FileStateDescription file in outdatedFiles)
                totalSize += file.Size;
            m_label.Text = string.Format("Your version of the module is out of date. {0} files in total size of {1} will be downloaded.", outdatedFiles.Count, ModuleIO.ReadableFileSize(totalSize));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        protected override void Activate()
        {
            base.Activate();
            // Closing is allowed here, in contrast to the updating page that follows.
            HostWindow.CanBeClosed = true;
        }

        private void HandleCancelButtonClick(object sender, EventArgs e)
        {
            HostWindow.Close();
        }

        private void HandleUpdateButtonClick(object sender, EventArgs e)
        {
            // The same list object is passed on, so the updating page downloads exactly the files
            // counted in the label.
            HostWindow.ActivatePage(new StateUpdatingPage(m_outdatedFiles));
        }

        #region Methods: Initialization

        /// <summary>
        /// The label is 75 pixels tall so that the constructor's sentence can wrap over several
        /// lines. Update and Cancel sit side by side in the bottom panel, and neither starts
        /// disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_bodyPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.m_bottomPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.m_updateButton = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.m_cancelButton = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.m_lowerBorderEdge = new ComponentFactory.Krypton.Toolkit.KryptonBorderEdge();
            this.m_upperBorderEdge = new ComponentFactory.Krypton.Toolkit.KryptonBorderEdge();
            this.m_label = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            ((System.ComponentModel.ISupportInitialize)(this.m_bodyPanel)).BeginInit();
            this.m_bodyPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_bottomPanel)).BeginInit();
            this.m_bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_bodyPanel
            // 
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
            this.m_bodyPanel.StateCommon.ColorStyle = PaletteColorStyle.LinearVertical;
            this.m_bodyPanel.TabIndex = 6;
            // 
            // m_bottomPanel
            // 
            this.m_bottomPanel.Controls.Add(this.m_updateButton);
            this.m_bottomPanel.Controls.Add(this.m_cancelButton);
            this.m_bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_bottomPanel.Location = new System.Drawing.Point(0, 110);
            this.m_bottomPanel.Name = "m_bottomPanel";
            this.m_bottomPanel.Size = new System.Drawing.Size(470, 51);
            this.m_bottomPanel.StateCommon.Color1 = System.Drawing.Color.FromArgb(255, 255, 192);
            this.m_bottomPanel.StateCommon.Color2 = System.Drawing.Color.FromArgb(192, 255, 192);
            this.m_bottomPanel.StateCommon.ColorStyle = PaletteColorStyle.LinearVertical;
            this.m_bottomPanel.StateCommon.Image = global::ValdeDor.Properties.Resources.Background;
            this.m_bottomPanel.StateCommon.ImageStyle = PaletteImageStyle.CenterMiddle;
            this.m_bottomPanel.TabIndex = 2;
            // 
            // m_updateButton
            // 
            this.m_updateButton.Location = new System.Drawing.Point(272, 13);
            this.m_updateButton.Name = "m_updateButton";
            this.m_updateButton.Size = new System.Drawing.Size(90, 25);
            this.m_updateButton.TabIndex = 0;
            this.m_updateButton.Values.Text = "Update";
            this.m_updateButton.Click += new System.EventHandler(this.HandleUpdateButtonClick);
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Location = new System.Drawing.Point(368, 13);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(90, 25);
            this.m_cancelButton.TabIndex = 1;
            this.m_cancelButton.Values.Text = "Cancel";
            this.m_cancelButton.Click += new System.EventHandler(this.HandleCancelButtonClick);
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
            // m_upperBorderEdge
            // 
            this.m_upperBorderEdge.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_upperBorderEdge.Location = new System.Drawing.Point(0, 108);
            this.m_upperBorderEdge.Name = "m_upperBorderEdge";
            this.m_upperBorderEdge.Size = new System.Drawing.Size(470, 1);
            this.m_upperBorderEdge.StateCommon.Color1 = System.Drawing.Color.FromArgb(26, 15, 8);
            this.m_upperBorderEdge.Text = "kryptonBorderEdge2";
            // 
            // m_label
            // 
            this.m_label.AutoEllipsis = true;
            this.m_label.AutoSize = false;
            this.m_label.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_label.ForeColor = System.Drawing.Color.FromArgb(184, 148, 109);
            this.m_label.Location = new System.Drawing.Point(17, 17);
            this.m_label.Margin = new System.Windows.Forms.Padding(8, 8, 8, 4);
            this.m_label.Name = "m_label";
            this.m_label.Size = new System.Drawing.Size(436, 75);
            // 
            // StateUpdatingPrefacePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_bodyPanel);
            this.Name = "StateUpdatingPrefacePage";
            ((System.ComponentModel.ISupportInitialize)(this.m_bodyPanel)).EndInit();
            this.m_bodyPanel.ResumeLayout(false);
            this.m_bodyPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_bottomPanel)).EndInit();
            this.m_bottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Fields: Components

        private IContainer components;
        private KryptonPanel m_bodyPanel;
        private KryptonPanel m_bottomPanel;
        private KryptonButton m_cancelButton;
        private KryptonButton m_updateButton;
        private KryptonBorderEdge m_lowerBorderEdge;
        private KryptonBorderEdge m_upperBorderEdge;
        private KryptonWrapLabel m_label;

        #endregion

        #region Fields

        /// <summary>
        /// Outdated files received from the comparison page and passed unchanged to
        /// StateUpdatingPage.
        /// </summary>
        private List<FileStateDescription> m_outdatedFiles;

        #endregion
    }
}
