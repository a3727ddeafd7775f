using System;
using System.Drawing;
using System.Windows.Forms;

namespace AppGalmetraConfiguration
{
	/// <summary>
	/// Page of the configuration wizard, on the shared wizard page, with the wizard's own
	/// protected validateFields and saveFields. Cancel, or closing the window, ends the wizard,
	/// whose other pages are only hidden.
	/// </summary>
	public class TemplateNew : Shared.Setup.Forms.TemplateNew
	{
		public TemplateNew()
		{
			this.btnBack.Name = "btnBack";
			this.btnNext.Name = "btnNext";
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Click += new EventHandler(this.cancel_Click);
			this.title.Name = "title";
			this.title.Location = new Point(17, 20);
			this.title.Size = new Size(600, 40);
			this.statusBar.Name = "statusBar";
			this.Text = "App-Galmetra Configuration";
		}

		public virtual void initFields()
		{
		}

		protected virtual void saveFields()
		{
		}

		protected new virtual bool validateFields()
		{
			return true;
		}

		public DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(this, text, caption, buttons, icon);
		}

		/// <summary>
		/// Shows the page in this page's place and hides this one.
		/// </summary>
		protected void moveTo(Form page)
		{
			page.Location = this.Location;
			page.Show();
			this.Hide();
		}

		/// <summary>
		/// Adds a field with its label on the given row of the page, under the title.
		/// </summary>
		protected T addField<T>(string name, string label, T field, int row) where T : Control
		{
			Label text = new Label();
			text.Text = label;
			text.Location = new Point(40, 93 + row * 34);
			text.Size = new Size(200, 20);
			field.Name = name;
			field.Location = new Point(250, 90 + row * 34);
			field.Size = new Size(340, 24);
			this.Controls.Add(text);
			this.Controls.Add(field);
			return field;
		}

		/// <summary>
		/// Adds a drop-down list of the given items as a field.
		/// </summary>
		protected ComboBox addList(string name, string label, int row, params string[] items)
		{
			ComboBox list = addField(name, label, new ComboBox(), row);
			list.DropDownStyle = ComboBoxStyle.DropDownList;
			list.Items.AddRange(items);
			return list;
		}

		private void cancel_Click(object sender, EventArgs e)
		{
			Application.Exit();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			if (e.CloseReason == CloseReason.UserClosing)
				Application.Exit();
		}
	}

	/// <summary>
	/// The older page: the same page with a help text (description) on the left side.
	/// </summary>
	public class Template : TemplateNew
	{
		public RichTextBox description;

		public Template()
		{
			this.description = new RichTextBox();
			this.SuspendLayout();
			this.description.Location = new Point(8, 72);
			this.description.Size = new Size(248, 280);
			this.description.ReadOnly = true;
			this.description.BorderStyle = BorderStyle.None;
			this.description.BackColor = SystemColors.Control;
			this.title.Visible = false;
			this.btnBack.Location = new Point(336, 368);
			this.btnNext.Location = new Point(416, 368);
			this.btnCancel.Location = new Point(504, 368);
			this.statusBar.Location = new Point(8, 356);
			this.statusBar.Size = new Size(320, 40);
			this.ClientSize = new Size(584, 405);
			this.Controls.Add(this.description);
			this.ResumeLayout(false);
		}
	}
}
