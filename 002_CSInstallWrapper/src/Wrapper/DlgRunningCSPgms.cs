/*
 * Lays out a fixed dialog with a checked list, a kill checkbox and Retry and Cancel buttons that
 * close it with their DialogResult. The caption and both labels are copied on Load, so sCaption,
 * sText1 and sText2 must be set before it is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace _CSInstallWrapper
{
	/// <summary>
	/// Lists the CASE programs that are running; Retry checks again, after killing the checked ones if asked to.
	/// </summary>
	public class DlgRunningCSPgms : Form
	{
		public string sCaption = "";
		public string sText1 = "";
		public string sText2 = "";
		public CheckedListBox checkedListBox1;
		public CheckBox checkBoxKill;
		private Label labelText1;
		private Label labelText2;
		private Button buttonRetry;
		private Button buttonCancel;

		public DlgRunningCSPgms()
		{
			InitializeComponent();
		}

		public void ClearText()
		{
			checkedListBox1.Items.Clear();
		}

		public void AddText(string sText)
		{
			// Each added entry starts checked.
			checkedListBox1.Items.Add(sText, true);
		}

		private void DlgRunningCSPgms_Load(object sender, EventArgs e)
		{
			this.Text = sCaption;
			labelText1.Text = sText1;
			labelText2.Text = sText2;
		}

		private void InitializeComponent()
		{
			this.labelText1 = new Label();
			this.checkedListBox1 = new CheckedListBox();
			this.labelText2 = new Label();
			this.checkBoxKill = new CheckBox();
			this.buttonRetry = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			this.labelText1.Location = new Point(12, 12);
			this.labelText1.Size = new Size(400, 20);
			this.checkedListBox1.Location = new Point(12, 36);
			this.checkedListBox1.Size = new Size(400, 100);
			this.labelText2.Location = new Point(12, 142);
			this.labelText2.Size = new Size(400, 34);
			this.checkBoxKill.Location = new Point(12, 178);
			this.checkBoxKill.Size = new Size(400, 24);
			this.checkBoxKill.Text = "Kill the checked programs";
			this.buttonRetry.Location = new Point(236, 210);
			this.buttonRetry.Size = new Size(85, 25);
			this.buttonRetry.Text = "Retry";
			this.buttonRetry.DialogResult = DialogResult.Retry;
			this.buttonCancel.Location = new Point(327, 210);
			this.buttonCancel.Size = new Size(85, 25);
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.buttonRetry;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(424, 247);
			this.Controls.AddRange(new Control[] { this.labelText1, this.checkedListBox1, this.labelText2, this.checkBoxKill, this.buttonRetry, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgRunningCSPgms";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Load += new EventHandler(this.DlgRunningCSPgms_Load);
			this.ResumeLayout(false);
		}
	}
}
