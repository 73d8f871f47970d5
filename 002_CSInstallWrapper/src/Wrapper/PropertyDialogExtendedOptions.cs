/*
 * Shows an info page with one resource-defined label. Activation sets the header title and the
 * Back, Next and Cancel buttons; leaving always advances to the following page. A culture change
 * clears the dialog panel and reruns InitializeComponent, so the label is rebuilt from resources
 * in the new culture.
 */
namespace _CSInstallWrapper
{
	/// <summary>
	/// Summary description for PropertyDialogExtendedOptions.
	/// </summary>
	/// 
    public class PropertyDialogExtendedOptions : PropertyPageInfo
    {
        private Wrapper w;
        private System.Windows.Forms.Label labelDefault;

        public PropertySheet ps;

        public PropertyDialogExtendedOptions(string sName, Wrapper w)
        {
            this.w = w;
            this.ps = w.ps;
            this.m_sName = sName;

            InitializeComponent();
            this.BackColor = this.w.talnodorBlue;
        }

        public override void SetUICulture()
        {
            ClearControls(this.panelDialogs);
            InitializeComponent();
        }

        public override bool OnPageActivate()
        {
            this.ps.ShowButtons((int)PropertySheet.Buttons.btBACK |
                (int)PropertySheet.Buttons.btNEXT |
                (int)PropertySheet.Buttons.btCANCEL);
            this.labelTitle1.Text = WrapperTexts.IDS_EXTENDED_OPTIONS;
            return true;
        }

        public override bool OnPageLeave()
        {
            ps.actualPage.m_sWantedPage = ps.pdFollowingPage;
            return true;
        }


        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialogExtendedOptions));
            this.labelDefault = new System.Windows.Forms.Label();
            this.panelHeader.SuspendLayout();
            this.panelDialogs.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDialogs
            // 
            this.panelDialogs.Controls.Add(this.labelDefault);
            // 
            // labelDefault
            // 
            resources.ApplyResources(this.labelDefault, "labelDefault");
            this.labelDefault.Name = "labelDefault";
            // 
            // PropertyDialogExtendedOptions
            // 
            this.Name = "PropertyDialogExtendedOptions";
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.panelDialogs.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
