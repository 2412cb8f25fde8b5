/*
 * Base control for pages shown inside an UpdaterWindow. SetHostWindow stores the host and calls
 * the Activate hook, and ResetHostWindow clears it, marks the page removed and calls Deactivate,
 * so subclasses override these hooks to start and stop their work.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValdeDor
{
	public class UpdaterWindowPage : UserControl
	{
		private IContainer components = null;

		private UpdaterWindow m_hostWindow;
		private bool m_isRemoved;

		public UpdaterWindowPage()
		{
			InitializeComponent();

			m_hostWindow = null;
			m_isRemoved = false;
		}

		protected virtual void Activate()
		{
		}

		protected virtual void Deactivate()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();

			//
			// UpdaterWindowPage
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "UpdaterWindowPage";
			this.Size = new System.Drawing.Size(470, 161);
			this.ResumeLayout(false);
		}

		public void ResetHostWindow()
		{
			// Host and flag are changed before Deactivate, so anything checking IsActive sees the
			// page as gone.
			m_hostWindow = null;
			m_isRemoved = true;

			Deactivate();
		}

		public void SetHostWindow(UpdaterWindow newHostWindow)
		{
			m_hostWindow = newHostWindow;

			Activate();
		}

		public UpdaterWindow HostWindow
		{
			get
			{
				return m_hostWindow;
			}
		}

		public bool IsActive
		{
			get
			{
				// m_isRemoved is never cleared, so a page reset once stays inactive even if hosted
				// again.
				return (m_hostWindow != null) && (!m_isRemoved);
			}
		}

		public bool IsRemoved
		{
			get
			{
				return m_isRemoved;
			}
		}
	}
}
