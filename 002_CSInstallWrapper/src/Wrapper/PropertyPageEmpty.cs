using System;
using System.Drawing;
using System.Windows.Forms;

namespace _CSInstallWrapper
{
	/// <summary>
	/// Base of all wizard pages: a page without header (Entry, Done); the page area is panelDialogs.
	/// </summary>
	public class PropertyPageEmpty : UserControl
	{
		public string m_sName = "";
		public PropertyPageEmpty m_sWantedPage;                  // Page shown after Next (set by the page)
		public Panel panelDialogs;

		public PropertyPageEmpty()
		{
			panelDialogs = new Panel();
			panelDialogs.Name = "panelDialogs";
			panelDialogs.Location = new Point(0, 0);
			// The panel fills the whole 500x310 page; the Wrapper form's 355-high client area
			// leaves 45 pixels below it.
			panelDialogs.Size = new Size(500, 310);
			Size = new Size(500, 310);
			Controls.Add(panelDialogs);
		}

		public virtual void SetUICulture()
		{
		}

		/// <summary>
		/// Removes the controls of a panel and disposes them (Controls.Clear alone keeps their window handles).
		/// </summary>
		protected static void ClearControls(Control parent)
		{
			// Snapshot the children first, because Clear empties the collection and disposing
			// controls while enumerating parent.Controls would change it under the loop.
			Control[] controls = new Control[parent.Controls.Count];
			parent.Controls.CopyTo(controls, 0);
			parent.Controls.Clear();
			foreach (Control control in controls)
				control.Dispose();
		}

		public virtual bool OnPageActivate()
		{
			return true;
		}

		public virtual bool OnAfterActivation()
		{
			return true;
		}

		public virtual bool OnPageLeave()
		{
			return true;
		}

		/// <summary>
		/// Cancel pressed; false: the sheet asks whether to cancel the installation.
		/// </summary>
		public virtual bool AskCancel()
		{
			return false;
		}
	}
}
