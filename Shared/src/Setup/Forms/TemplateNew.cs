/*
 * Base form of the setup wizards. The constructor places the header labels, icon, status bar and
 * Back/Next/Cancel buttons at fixed pixel positions on a fixed-size 644×432 dialog. It exposes
 * them as public fields so that pages can relabel them, move them and hook their Click events.
 * Pages override enter, validateFields and saveData, whose base versions do nothing and let
 * validation pass. Template derives from this form, adds a read-only help box and moves the shared
 * controls onto its smaller 584×405 layout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Shared.Setup.Forms
{
	/// <summary>
	/// Wizard page: a header band with title, configLabel and icon, a status bar and the Back,
	/// Next and Cancel buttons, all direct children of the form. Pages override the virtuals.
	/// </summary>
	public class TemplateNew : Form
	{
		/// <summary>
		/// The base attaches no Click handlers, so each button does nothing until a page or its
		/// caller hooks one.
		/// </summary>
		public Button btnBack;
		public Button btnNext;
		public Button btnCancel;
		public Label title;
		public Label configLabel;
		public PictureBox iconPictureBox;
		public Label statusBar;

		public TemplateNew()
		{
			this.btnBack = new Button();
			this.btnNext = new Button();
			this.btnCancel = new Button();
			this.title = new Label();
			this.configLabel = new Label();
			this.iconPictureBox = new PictureBox();
			this.statusBar = new Label();
			((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
			// SuspendLayout defers layout until ResumeLayout(false) at the end, so the many
			// position and size changes do not each trigger a layout pass.
			this.SuspendLayout();
			this.btnBack.Text = "< Back";
			// Back ends at x 474 (402 + 72), exactly where Next starts. Next ends at 546, which
			// leaves a 12-pixel gap before Cancel at 558.
			this.btnBack.Location = new Point(402, 397);
			this.btnBack.Size = new Size(72, 24);
			this.btnNext.Text = "Next >";
			this.btnNext.Location = new Point(474, 397);
			this.btnNext.Size = new Size(72, 24);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Location = new Point(558, 397);
			this.btnCancel.Size = new Size(72, 24);
			this.title.Font = new Font(FontFamily.GenericSansSerif, 12F, FontStyle.Bold);
			this.title.Location = new Point(60, 12);
			this.title.Size = new Size(560, 24);
			this.configLabel.Location = new Point(60, 40);
			this.configLabel.Size = new Size(560, 20);
			this.iconPictureBox.Location = new Point(12, 12);
			this.iconPictureBox.Size = new Size(40, 40);
			this.statusBar.Location = new Point(9, 383);
			this.statusBar.Size = new Size(380, 40);
			this.ClientSize = new Size(644, 432);
			// A fixed border and no maximize box keep the client size constant, which the absolute
			// positions above depend on.
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.title);
			this.Controls.Add(this.configLabel);
			this.Controls.Add(this.iconPictureBox);
			this.Controls.Add(this.statusBar);
			((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The property is write-only. Refresh repaints at once, so the text appears even while the
		/// UI thread stays busy in a long step.
		/// </summary>
		public string status
		{
			set
			{
				statusBar.Text = value;
				statusBar.Refresh();
			}
		}

		/// <summary>
		/// Called when the page is shown.
		/// </summary>
		public virtual void enter()
		{
		}

		public virtual bool validateFields()
		{
			return true;
		}

		public virtual void saveData()
		{
		}
	}

	/// <summary>
	/// The older wizard page: the same page with a help text (description) on the left side.
	/// </summary>
	public class Template : TemplateNew
	{
		public RichTextBox description;

		public Template()
		{
			// Template's constructor runs after TemplateNew's, so the buttons and status bar
			// already exist here and are only moved.
			this.description = new RichTextBox();
			this.SuspendLayout();
			this.description.Location = new Point(8, 72);
			this.description.Size = new Size(256, 280);
			this.description.ReadOnly = true;
			this.description.BorderStyle = BorderStyle.None;
			this.description.BackColor = SystemColors.Control;
			// The new gaps are 8 pixels from Back to Next (336 + 72 = 408 vs 416) and 16 pixels
			// from Next to Cancel (416 + 72 = 488 vs 504).
			this.btnBack.Location = new Point(336, 368);
			this.btnNext.Location = new Point(416, 368);
			this.btnCancel.Location = new Point(504, 368);
			this.statusBar.Location = new Point(8, 356);
			this.statusBar.Size = new Size(320, 40);
			// The buttons must move with this smaller size. At the base y of 397 they would end at
			// 421, below the 405-pixel client area.
			this.ClientSize = new Size(584, 405);
			this.Controls.Add(this.description);
			this.ResumeLayout(false);
		}
	}
}
