/*
 * Builds a fixed page that tells the user the module needs a system restart and shows Restart and
 * Restart Later buttons. The constructor runs InitializeComponent, which places the label, two
 * one-pixel edges and the button panel inside a body panel that fills the page.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace ValdeDor
{
    public class RebootPage : UpdaterWindowPage
    {
        private KryptonPanel m_bodyPanel;
        private KryptonPanel m_bottomPanel;
        private KryptonWrapLabel m_label;
        private KryptonBorderEdge m_lowerBorderEdge;
        /// <summary>
        /// Restart sits left of Restart Later (x 272 vs 368) but comes after it in tab order
        /// (TabIndex 2 vs 1).
        /// </summary>
        private KryptonButton m_restartButton;
        private KryptonButton m_restartLaterButton;
        private KryptonBorderEdge m_upperBorderEdge;
        private IContainer components;

        public RebootPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing here assigns components, so it stays null and the check skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Bottom-docked controls stack in reverse add order: bottom panel lowest, then the two
        /// one-pixel edges. Reordering the Adds reshuffles them.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_bodyPanel = new KryptonPanel();
            this.m_label = new KryptonWrapLabel();
            this.m_upperBorderEdge = new KryptonBorderEdge();
            this.m_lowerBorderEdge = new KryptonBorderEdge();
            this.m_bottomPanel = new KryptonPanel();
            this.m_restartLaterButton = new KryptonButton();
            this.m_restartButton = new KryptonButton();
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
            this.m_bodyPanel.StateCommon.ColorStyle = ComponentFactory.Krypton.Toolkit.PaletteColorStyle.Rounded;
            this.m_bodyPanel.TabIndex = 7;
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
            this.m_label.Size = new System.Drawing.Size(436, 73);
            this.m_label.Text = "The module has been updated but the system restart is required.";
            //
            // upperBorderEdge
            //
            this.m_upperBorderEdge.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_upperBorderEdge.Location = new System.Drawing.Point(0, 108);
            this.m_upperBorderEdge.Name = "m_upperBorderEdge";
            this.m_upperBorderEdge.Size = new System.Drawing.Size(470, 1);
            this.m_upperBorderEdge.StateCommon.Color1 = System.Drawing.Color.FromArgb(26, 15, 8);
            this.m_upperBorderEdge.Text = "kryptonBorderEdge2";
            //
            // lowerBorderEdge
            //
            this.m_lowerBorderEdge.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_lowerBorderEdge.Location = new System.Drawing.Point(0, 109);
            this.m_lowerBorderEdge.Name = "m_lowerBorderEdge";
            this.m_lowerBorderEdge.Size = new System.Drawing.Size(470, 1);
            this.m_lowerBorderEdge.StateCommon.Color1 = System.Drawing.Color.FromArgb(72, 43, 26);
            this.m_lowerBorderEdge.Text = "kryptonBorderEdge1";
            //
            // bottomPanel
            //
            this.m_bottomPanel.Controls.Add(this.m_restartButton);
            this.m_bottomPanel.Controls.Add(this.m_restartLaterButton);
            this.m_bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_bottomPanel.Location = new System.Drawing.Point(0, 110);
            this.m_bottomPanel.Name = "m_bottomPanel";
            this.m_bottomPanel.Size = new System.Drawing.Size(470, 51);
            this.m_bottomPanel.StateCommon.Color1 = System.Drawing.Color.FromArgb(255, 255, 192);
            this.m_bottomPanel.StateCommon.Color2 = System.Drawing.Color.FromArgb(192, 255, 192);
            this.m_bottomPanel.StateCommon.ColorStyle = ComponentFactory.Krypton.Toolkit.PaletteColorStyle.Rounded;
            this.m_bottomPanel.StateCommon.Image = global::ValdeDor.Properties.Resources.Background;
            this.m_bottomPanel.StateCommon.ImageStyle = ComponentFactory.Krypton.Toolkit.PaletteImageStyle.Tile;
            this.m_bottomPanel.TabIndex = 2;
            //
            // restartLaterButton
            //
            this.m_restartLaterButton.Location = new System.Drawing.Point(368, 13);
            this.m_restartLaterButton.Name = "m_restartLaterButton";
            this.m_restartLaterButton.Size = new System.Drawing.Size(90, 25);
            this.m_restartLaterButton.TabIndex = 1;
            this.m_restartLaterButton.Values.Text = "Restart Later";
            //
            // RestartButton
            //
            this.m_restartButton.Location = new System.Drawing.Point(272, 13);
            this.m_restartButton.Name = "m_restartButton";
            this.m_restartButton.Size = new System.Drawing.Size(90, 25);
            this.m_restartButton.TabIndex = 2;
            this.m_restartButton.Values.Text = "Restart";
            //
            // RebootPage
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_bodyPanel);
            this.Name = "RebootPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_bodyPanel)).EndInit();
            this.m_bodyPanel.ResumeLayout(false);
            this.m_bodyPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_bottomPanel)).EndInit();
            this.m_bottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
