namespace _CSInstallWrapper
{
	partial class Wrapper
	{
		/// <summary>
		/// The form itself; the wizard (PropertySheet) adds itself when it is created.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// Wrapper
			// 
			this.ClientSize = new System.Drawing.Size(500, 355);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "Wrapper";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "CSInstallWrapper";
			this.Load += new System.EventHandler(this.Wrapper_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Wrapper_FormClosed);
			this.ResumeLayout(false);
		}
	}
}
