/*
 * Builds a fixed modal dialog whose OK and Cancel buttons close it with their DialogResult, with
 * Enter and Esc mapped to them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace _CSInstallWrapper
{
	/// <summary>
	/// Asks for the folder of the CD that holds the next package.
	/// </summary>
	public class DlgChangeCD : Form
	{
		public Label labelText;
		public TextBox textBoxPath;
		public Button buttonOK;
		public Button buttonCancel;

		public DlgChangeCD()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labelText = new Label();
			this.textBoxPath = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			this.labelText.Location = new Point(12, 12);
			this.labelText.Size = new Size(400, 40);
			this.textBoxPath.Location = new Point(12, 60);
			this.textBoxPath.Size = new Size(400, 20);
			this.buttonOK.Location = new Point(236, 95);
			this.buttonOK.Size = new Size(85, 25);
			this.buttonOK.Text = "OK";
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonCancel.Location = new Point(327, 95);
			this.buttonCancel.Size = new Size(85, 25);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(424, 132);
			this.Controls.AddRange(new Control[] { this.labelText, this.textBoxPath, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgChangeCD";
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
