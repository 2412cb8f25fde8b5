/*
 * Shows a wait page while a ModuleStateReceiver fetches the latest version's state, then hands the
 * host window over to a comparison page on success or an error page on failure. Activate starts
 * the receiver and a delay timer, and Deactivate stops both. The receiver's progress and
 * completion events are marshalled onto the UI thread and ignored once the page is no longer
 * active. If no progress arrives within TimeoutMs, the timer enables a button that ends the
 * process.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;
using ProgressODoom;

namespace ValdeDor
{
	public class StateReceivingPage : UpdaterWindowPage
	{
		private IContainer components = null;

		private KryptonPanel m_bodyPanel;
		private KryptonPanel m_bottomPanel;
		private KryptonButton m_cancelButton;
		private Timer m_delayTimer;
		private KryptonWrapLabel m_label;
		private KryptonBorderEdge m_lowerBorderEdge;
		private MetalProgressPainter m_metalProgressPainter;
		private GradientBackgroundPainter m_progressBackgroundPainter;
		private ProgressBarEx m_progressBar;
		private PlainBorderPainter m_progressBorderPainter;
		private ModuleStateReceiver m_stateReceiver;
		private KryptonBorderEdge m_upperBorderEdge;

		/// <summary>
		/// Milliseconds of silence before the terminate button is enabled; each progress event
		/// restarts this countdown.
		/// </summary>
		private int TimeoutMs = 60000;

		public StateReceivingPage()
		{
			InitializeComponent();

			m_delayTimer = new Timer();
		}

		protected override void Activate()
		{
			base.Activate();

			// The host is marked as not closable for as long as this page is receiving.
			HostWindow.CanBeClosed = false;

			m_cancelButton.Enabled = false;

			m_stateReceiver = new ModuleStateReceiver();
			m_stateReceiver.ProgressChanged += HandleStateReceivingProgressChange;
			m_stateReceiver.Completed += HandleStateReceivingResult;
			m_stateReceiver.Start();

			m_delayTimer.Interval = TimeoutMs;
			m_delayTimer.Start();
			m_delayTimer.Tick += HandleTimerTick;
		}

		protected override void Deactivate()
		{
			base.Deactivate();

			// Null after a previous Deactivate, so a second call does not stop the receiver twice.
			if(m_stateReceiver != null)
			{
				m_stateReceiver.Stop();
				m_stateReceiver = null;
			}

			m_delayTimer.Stop();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Reachable only after HandleTimerTick has enabled the button.
		/// </summary>
		private void HandleCancelButtonClick(object sender, EventArgs arguments)
		{
			// Terminate the application as a last resort.
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}

		private void HandleStateReceivingProgressChange(object sender, ModuleStateReceiverProgress progress)
		{
			// Receiver events may arrive off the UI thread; BeginInvoke re-posts this same handler
			// there without blocking the sender.
			if(InvokeRequired)
			{
				EventHandler<ModuleStateReceiverProgress> progressChangeHandler = HandleStateReceivingProgressChange;
				BeginInvoke(progressChangeHandler, new object[] { sender, progress });
			}
			else
			{
				// Drops events queued before the page was removed, so a stale receiver cannot
				// touch a page that is no longer shown.
				if(IsActive)
				{
					m_label.Text = "Receiving information about the latest version...";
					m_progressBar.Visible = true;
					m_progressBar.Value = progress.Percentage;

					// Stop then Start resets the countdown, so the 60000 ms are counted from the
					// latest progress event.
					m_delayTimer.Stop();
					m_delayTimer.Start();
				}
			}
		}

		private void HandleStateReceivingResult(object sender, ModuleStateReceiverResult result)
		{
			if(InvokeRequired)
			{
				EventHandler<ModuleStateReceiverResult> resultHandler = HandleStateReceivingResult;
				BeginInvoke(resultHandler, new object[] { sender, result });
			}
			else
			{
				if(IsActive)
				{
					if(result.IsSuccessful)
					{
						StateComparisonPage comparisonPage = new StateComparisonPage(result.StateDescription);
						HostWindow.ActivatePage(comparisonPage);
					}
					else
					{
						ErrorPage errorPage = new ErrorPage("Couldn't receive information about the latest version!");
						HostWindow.ActivatePage(errorPage);
					}
				}
			}
		}

		/// <summary>
		/// Stops itself, so " (not responding)" is appended once per timeout rather than every
		/// interval.
		/// </summary>
		private void HandleTimerTick(object sender, EventArgs arguments)
		{
			m_cancelButton.Enabled = true;
			m_cancelButton.Text = "Terminate";
			m_label.Text += " (not responding)";
			m_delayTimer.Stop();
		}

		private void InitializeComponent()
		{
			m_bodyPanel = new KryptonPanel();
			m_progressBar = new ProgressBarEx();
			m_progressBackgroundPainter = new GradientBackgroundPainter();
			m_progressBorderPainter = new PlainBorderPainter();
			m_metalProgressPainter = new MetalProgressPainter();
			m_label = new KryptonWrapLabel();
			m_upperBorderEdge = new KryptonBorderEdge();
			m_lowerBorderEdge = new KryptonBorderEdge();
			m_bottomPanel = new KryptonPanel();
			m_cancelButton = new KryptonButton();
			m_bodyPanel.BeginInit();
			m_bodyPanel.SuspendLayout();
			m_bottomPanel.BeginInit();
			m_bottomPanel.SuspendLayout();
			SuspendLayout();

			//
			// bodyPanel
			//
			m_bodyPanel.Controls.Add(m_progressBar);
			m_bodyPanel.Controls.Add(m_label);
			m_bodyPanel.Controls.Add(m_upperBorderEdge);
			m_bodyPanel.Controls.Add(m_lowerBorderEdge);
			m_bodyPanel.Controls.Add(m_bottomPanel);
			m_bodyPanel.Dock = DockStyle.Fill;
			m_bodyPanel.Location = new Point(0, 0);
			m_bodyPanel.Name = "m_bodyPanel";
			m_bodyPanel.Size = new Size(470, 161);
			m_bodyPanel.StateCommon.Color1 = Color.FromArgb(87, 58, 38);
			m_bodyPanel.StateCommon.Color2 = Color.FromArgb(49, 23, 3);
			m_bodyPanel.StateCommon.ColorStyle = PaletteColorStyle.OneNote;
			m_bodyPanel.TabIndex = 4;

			//
			// progressBar
			//
			m_progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			m_progressBar.BackgroundPainter = m_progressBackgroundPainter;
			m_progressBar.BorderPainter = m_progressBorderPainter;
			m_progressBar.Location = new Point(17, 38);
			m_progressBar.MarqueePercentage = 25;
			m_progressBar.MarqueeSpeed = 30;
			m_progressBar.MarqueeStep = 1;
			m_progressBar.Maximum = 100;
			m_progressBar.Minimum = 0;
			m_progressBar.Name = "m_progressBar";
			m_progressBar.ProgressPadding = 0;
			m_progressBar.ProgressPainter = m_metalProgressPainter;
			m_progressBar.ProgressType = ProgressType.Smooth;
			m_progressBar.ShowPercentage = false;
			m_progressBar.Size = new Size(436, 35);
			m_progressBar.TabIndex = 3;
			m_progressBar.Value = 0;
			m_progressBar.Visible = false;

			//
			// progressBackgroundPainter
			//
			m_progressBackgroundPainter.BottomColor = Color.FromArgb(58, 33, 20);
			m_progressBackgroundPainter.GlossPainter = null;
			m_progressBackgroundPainter.TopColor = Color.FromArgb(58, 33, 20);

			//
			// progressBorderPainter
			//
			m_progressBorderPainter.Color = Color.FromArgb(26, 15, 8);
			m_progressBorderPainter.RoundedCorners = false;
			m_progressBorderPainter.Style = PlainBorderPainter.PlainBorderStyle.Flat;

			//
			// metalProgressPainter
			//
			m_metalProgressPainter.Color = Color.FromArgb(173, 138, 99);
			m_metalProgressPainter.GlossPainter = null;
			m_metalProgressPainter.Highlight = Color.FromArgb(176, 177, 176);
			m_metalProgressPainter.ProgressBorderPainter = null;

			//
			// label
			//
			m_label.AutoEllipsis = true;
			m_label.AutoSize = false;
			m_label.Font = new Font("Tahoma", 9F);
			m_label.ForeColor = Color.FromArgb(184, 148, 109);
			m_label.Location = new Point(17, 17);
			m_label.Margin = new Padding(8, 8, 8, 4);
			m_label.Name = "m_label";
			m_label.Size = new Size(436, 18);
			m_label.Text = "Connecting to the main server...";

			//
			// upperBorderEdge
			//
			m_upperBorderEdge.Dock = DockStyle.Bottom;
			m_upperBorderEdge.Location = new Point(0, 108);
			m_upperBorderEdge.Name = "m_upperBorderEdge";
			m_upperBorderEdge.Size = new Size(470, 1);
			m_upperBorderEdge.StateCommon.Color1 = Color.FromArgb(26, 15, 8);
			m_upperBorderEdge.Text = "kryptonBorderEdge2";

			//
			// lowerBorderEdge
			//
			m_lowerBorderEdge.Dock = DockStyle.Bottom;
			m_lowerBorderEdge.Location = new Point(0, 109);
			m_lowerBorderEdge.Name = "m_lowerBorderEdge";
			m_lowerBorderEdge.Size = new Size(470, 1);
			m_lowerBorderEdge.StateCommon.Color1 = Color.FromArgb(72, 43, 26);
			m_lowerBorderEdge.Text = "kryptonBorderEdge1";

			//
			// bottomPanel
			//
			m_bottomPanel.Controls.Add(m_cancelButton);
			m_bottomPanel.Dock = DockStyle.Bottom;
			m_bottomPanel.Location = new Point(0, 110);
			m_bottomPanel.Name = "m_bottomPanel";
			m_bottomPanel.Size = new Size(470, 51);
			m_bottomPanel.StateCommon.Color1 = Color.FromArgb(255, 255, 192);
			m_bottomPanel.StateCommon.Color2 = Color.FromArgb(192, 255, 192);
			m_bottomPanel.StateCommon.ColorStyle = PaletteColorStyle.OneNote;
			m_bottomPanel.StateCommon.Image = Properties.Resources.Background;
			m_bottomPanel.StateCommon.ImageStyle = PaletteImageStyle.CenterMiddle;
			m_bottomPanel.TabIndex = 2;

			//
			// cancelButton
			//
			m_cancelButton.Enabled = false;
			m_cancelButton.Location = new Point(368, 13);
			m_cancelButton.Name = "m_cancelButton";
			m_cancelButton.Size = new Size(90, 25);
			m_cancelButton.TabIndex = 0;
			m_cancelButton.Values.Text = "Cancel";
			m_cancelButton.Click += HandleCancelButtonClick;

			//
			// StateReceivingPage
			//
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(m_bodyPanel);
			Name = "StateReceivingPage";
			m_bodyPanel.EndInit();
			m_bodyPanel.ResumeLayout(false);
			m_bodyPanel.PerformLayout();
			m_bottomPanel.EndInit();
			m_bottomPanel.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
