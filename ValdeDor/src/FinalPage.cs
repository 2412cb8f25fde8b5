/*
 * Last page of the updater window. It shows an up-to-date message and adds a restart note when
 * files were scheduled; on activation it lets the window close and enables Play. Clicking Play
 * hides the host window, calls StartGameLauncher with null, then closes the window.
 */
using ComponentFactory.Krypton.Toolkit;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValdeDor
{
    public class FinalPage : UpdaterWindowPage
    {
        public FinalPage(int scheduledFilesNumber)
        {
            InitializeComponent();
            m_scheduledFilesNumber = scheduledFilesNumber;
            // Must come after InitializeComponent, because m_label exists only from then on. For
            // example, 2 scheduled files add the restart line, while 0 leaves the text unchanged.
            if (m_scheduledFilesNumber > 0)
                m_label.Text += "\nThe updater itself will be updated after the system restart.";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void HandlePlayButtonClick(object sender, EventArgs e)
        {
            HostWindow.Hide();
            UpdaterApplication.Instance.StartGameLauncher(null);
            HostWindow.Close();
        }

        protected override void Activate()
        {
            base.Activate();
            HostWindow.CanBeClosed = true;
            m_playButton.Enabled = true;
        }

        #region Methods: Initialization

        /// <summary>
        /// Docked controls are laid out in reverse order of addition. m_bottomPanel, added last,
        /// takes the bottom edge, and the two 1-pixel edges stack above it at y 109 and 108.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_bodyPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.m_bottomPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.m_playButton = new ComponentFactory.Krypton.Toolkit.KryptonButton();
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
            this.m_bottomPanel.Controls.Add(this.m_playButton);
            this.m_bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_bottomPanel.Location = new System.Drawing.Point(0, 110);
            this.m_bottomPanel.Name = "m_bottomPanel";
            this.m_bottomPanel.Size = new System.Drawing.Size(470, 51);
            this.m_bottomPanel.StateCommon.Color1 = System.Drawing.Color.FromArgb(255, 255, 192);
            this.m_bottomPanel.StateCommon.Color2 = System.Drawing.Color.FromArgb(192, 255, 192);
            this.m_bottomPanel.StateCommon.ColorStyle = PaletteColorStyle.LinearVertical;
            this.m_bottomPanel.StateCommon.Image = global::ValdeDor.Properties.Resources.Background;
            this.m_bottomPanel.StateCommon.ImageStyle = PaletteImageStyle.CenterRight;
            this.m_bottomPanel.TabIndex = 2;
            // 
            // m_playButton
            // 
            this.m_playButton.Location = new System.Drawing.Point(368, 13);
            this.m_playButton.Name = "m_playButton";
            this.m_playButton.Size = new System.Drawing.Size(90, 25);
            this.m_playButton.TabIndex = 1;
            this.m_playButton.Values.Text = "Play";
            this.m_playButton.Click += new System.EventHandler(this.HandlePlayButtonClick);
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
            this.m_label.Text = "Congratulations! Your version of the module is up to date.";
            // 
            // FinalPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_bodyPanel);
            this.Name = "FinishPage";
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
        private KryptonButton m_playButton;
        private KryptonBorderEdge m_lowerBorderEdge;
        private KryptonBorderEdge m_upperBorderEdge;
        private KryptonWrapLabel m_label;

        #endregion

        #region Fields

        private int m_scheduledFilesNumber;

        #endregion
    }
}
