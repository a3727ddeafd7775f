/*
 * Wizard page with five boxes for call manager addresses. On validation, each non-blank entry is
 * resolved through NetTools.getHostIP. The resolved addresses are packed into the first boxes in
 * entry order, and duplicates and unresolvable entries are dropped. Leftover boxes are cleared,
 * and at least one valid address is required.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Shared;
using Shared.DB;
using Shared.Net;

namespace Shared.Setup.Forms
{
	/// <summary>
	/// Summary description for CMsFormBase.
	/// </summary>
	public class CMsFormBase : Template
	{
		protected System.Windows.Forms.Label label1;
		protected System.Windows.Forms.Label label2;
		protected System.Windows.Forms.Label label3;
		protected System.Windows.Forms.Label label4;
		protected System.Windows.Forms.Label label5;
		protected System.Windows.Forms.TextBox callManager1;
		protected System.Windows.Forms.TextBox callManager2;
		protected System.Windows.Forms.TextBox callManager3;
		protected System.Windows.Forms.TextBox callManager4;
		protected System.Windows.Forms.TextBox callManager5;

		public CMsFormBase()
		{
			InitializeComponent();
		}

		public override bool validateFields()
		{
			TextBox[] callManagers = new TextBox[] {callManager1, callManager2, callManager3, callManager4, callManager5};
			int validTextBoxs = 0;
			for (int c = 0; c < 5; c++)
			{
				if (callManagers[c].Text.Trim() != "")
				{
					string ipAddress;
					try
					{
						ipAddress = NetTools.getHostIP(callManagers[c].Text);
					}
					catch
					{
						ipAddress = null;
					}

					bool isDupeEntry = false;
					// Only boxes already packed in this call are compared, and these hold resolved
					// addresses, so two names for one address count as duplicates.
					for (int i = 0; i < validTextBoxs; i++)
						if (callManagers[i].Text == ipAddress)
							isDupeEntry = true;

					if (ipAddress != null)
					{
						if (!isDupeEntry)
						{
							validTextBoxs++;
							// The write index validTextBoxs - 1 is never above c, so no unread
							// entry is overwritten. Example: entries "a", "", "b" give
							// callManager1 = address of a and callManager2 = address of b, and
							// callManager3 to callManager5 are emptied.
							callManagers[(validTextBoxs - 1)].Text = ipAddress;
						}
					}
					else
						MessageBox.Show(String.Format("Unknown address {0}.", callManagers[c].Text));
				}
			}

			for (int i = validTextBoxs; i < 5; i++)
				callManagers[i].Text = "";

			if (validTextBoxs == 0)
			{
				MessageBox.Show("Please enter at least one valid call manager address.", "Configuration");
				return false;
			}
			return true;
		}

		private void InitializeComponent()
		{
			this.callManager1 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.callManager2 = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.callManager3 = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.callManager4 = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.callManager5 = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnNext
			// 
			this.btnNext.Name = "btnNext";
			this.btnNext.TabIndex = 100;
			// 
			// btnCancel
			// 
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 101;
			// 
			// btnBack
			// 
			this.btnBack.Name = "btnBack";
			// 
			// description
			// 
			this.description.Name = "description";
			// 
			// callManager1
			// 
			this.callManager1.Location = new System.Drawing.Point(272, 112);
			this.callManager1.Name = "callManager1";
			this.callManager1.Size = new System.Drawing.Size(248, 20);
			this.callManager1.TabIndex = 1;
			this.callManager1.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(272, 96);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(248, 16);
			this.label1.TabIndex = 8;
			this.label1.Text = "Call Manager 1:";
			// 
			// callManager2
			// 
			this.callManager2.Location = new System.Drawing.Point(272, 160);
			this.callManager2.Name = "callManager2";
			this.callManager2.Size = new System.Drawing.Size(248, 20);
			this.callManager2.TabIndex = 2;
			this.callManager2.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(272, 144);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(248, 16);
			this.label2.TabIndex = 10;
			this.label2.Text = "Call Manager 2:";
			// 
			// callManager3
			// 
			this.callManager3.Location = new System.Drawing.Point(272, 208);
			this.callManager3.Name = "callManager3";
			this.callManager3.Size = new System.Drawing.Size(248, 20);
			this.callManager3.TabIndex = 3;
			this.callManager3.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(272, 192);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(248, 16);
			this.label3.TabIndex = 12;
			this.label3.Text = "Call Manager 3:";
			// 
			// callManager4
			// 
			this.callManager4.Location = new System.Drawing.Point(272, 256);
			this.callManager4.Name = "callManager4";
			this.callManager4.Size = new System.Drawing.Size(248, 20);
			this.callManager4.TabIndex = 4;
			this.callManager4.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(272, 240);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(248, 16);
			this.label4.TabIndex = 14;
			this.label4.Text = "Call Manager 4:";
			// 
			// callManager5
			// 
			this.callManager5.Location = new System.Drawing.Point(272, 304);
			this.callManager5.Name = "callManager5";
			this.callManager5.Size = new System.Drawing.Size(248, 20);
			this.callManager5.TabIndex = 5;
			this.callManager5.Text = "";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(272, 288);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(248, 16);
			this.label5.TabIndex = 16;
			this.label5.Text = "Call Manager 5:";
			// 
			// CMsFormBase
			// 
			this.Controls.Add(this.callManager5);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.callManager4);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.callManager3);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.callManager2);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.callManager1);
			this.Controls.Add(this.label1);
			this.Name = "CMsFormBase";
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.description, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.callManager1, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.callManager2, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.callManager3, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.callManager4, 0);
			this.Controls.SetChildIndex(this.label5, 0);
			this.Controls.SetChildIndex(this.callManager5, 0);
			this.ResumeLayout(false);

		}
	}
}
