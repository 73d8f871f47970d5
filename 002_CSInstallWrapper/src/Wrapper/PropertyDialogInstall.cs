/*
 * Drives the install page of a property-sheet wizard: it lists the queued installable objects in a
 * list view, grouped under version header rows, then runs each one as an external setup process
 * while progress bars and row colors show how it went. OnPageActivate builds the rows and counts
 * tasks, and OnAfterActivation walks w.installTasks in the same order, moving an index through
 * those rows, calling DoInstall and recording results and error/warning counts on w. DoInstall
 * finds the setup file, picks the executable, command line and launch mode from the file extension
 * and the configuration, waits for the process and maps its exit code to success or failure
 * through two private exception types. Before each install a reboot state file and a Run/RunOnce
 * registry entry are written, and CleanReboot removes the entry once DoInstall finishes. A cancel
 * request only sets a flag, which the install loop checks between objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using _HelperDll;
using _ConfigFile;


namespace _CSInstallWrapper
{
  /// <summary>
  /// Propertypage for installation
  /// </summary>
  public class PropertyDialogInstall : PropertyPageInfo
  {
    /// <summary>
    /// Shared wizard object that supplies the configuration, the task list, the error and warning
    /// counters, logging, registry updates and reboot handling used throughout the page.
    /// </summary>
    private Wrapper w;

    private System.Windows.Forms.Label labelPleaseWait;
    private System.Windows.Forms.ProgressBar progressBarTotal;
    private System.Windows.Forms.ProgressBar progressBarSingle;
    private System.Windows.Forms.ListView listViewCase;
    /// <summary>
    /// Animates the single-object progress bar while a setup process runs. DoInstall enables it and
    /// OnAfterActivation sets its interval.
    /// </summary>
    private System.Windows.Forms.Timer timer1;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Exit code of the most recent setup process. 0 is success, 3010 and one specific 1638 case
    /// are accepted, and any other value fails the object.
    /// </summary>
    private int lastExitCode = 0;
    /// <summary>
    /// Set for each object from its reboot kind. When true, DoInstall rewrites the reboot state and
    /// asks w to reboot at once.
    /// </summary>
    private bool needsImmediateReboot = false;
    /// <summary>
    /// Number of object rows created in OnPageActivate. It sets the step size of the total progress
    /// bar.
    /// </summary>
    private int numberOfTasks = 0;
    public PropertySheet ps;

    /// <summary>
    /// Set by AskCancel and checked only after an object has finished, so a running setup is never
    /// interrupted.
    /// </summary>
    bool bInterrupted = false;
    /// <summary>
    /// Command line built by DoInstall for the current object. It is a field so the error handler
    /// can log it after the try block.
    /// </summary>
    string sCmdLine = "";

    #region NormalExitException / InstallErrorException

    /// <summary>
    /// Thrown to leave DoInstall's try block on success or on a deliberate skip; its handler
    /// removes the reboot entry and returns true.
    /// </summary>
    private class NormalExitException : System.Exception
    {
      public NormalExitException() {}
    }

    /// <summary>
    /// Thrown for an expected install failure. myMessage becomes the object's sInstallError, which
    /// the list shows, and DoInstall returns false.
    /// </summary>
    private class InstallErrorException : System.Exception
    {
      public string myMessage = "";

      public InstallErrorException() 
      {
        myMessage = "";
      }
      public InstallErrorException(string text)
      {
        myMessage = text;
      }
    }

    #endregion

    #region standard functions

    /// <summary>
    /// Stores the wrapper and its property sheet before InitializeComponent creates the controls,
    /// and then applies the wrapper's background color.
    /// </summary>
    public PropertyDialogInstall(string sName, Wrapper w)
    {
      this.w = w;
      ps = w.ps;
      this.m_sName = sName;
      InitializeComponent();
      BackColor = w.talnodorBlue;
    }

    /// <summary>
    /// Removes the existing controls from panelDialogs and builds them again so their texts are
    /// reloaded from resources for the current UI culture.
    /// </summary>
    public override void SetUICulture()
    {
      ClearControls(this.panelDialogs);
      InitializeComponent();
    }

    /// <summary>
    /// Sets the title, builds three columns, adds a header row for the first displayed version, and
    /// then adds one row per listed object, adding a new header row whenever the version text
    /// changes.
    /// </summary>
    public override bool OnPageActivate()
    {
      ps.ShowButtons((int)PropertySheet.Buttons.btBACK | (int)PropertySheet.Buttons.btNEXT | (int)PropertySheet.Buttons.btCANCEL);
      // Ready-to-use installs replace the fixed product phrase in the installing text with the
      // configured installation title.
      if (w.cfg.installationType == ConfigFileClass.InstallationType.ibtReadyToUse)
        labelTitle1.Text = WrapperTexts.IDS_INSTALLING.Replace("CASE Suite", w.cfg.sInstallationTitle);
      else
        labelTitle1.Text = WrapperTexts.IDS_INSTALLING;
      try
      {
        // Removes the "2.0" token and collapses the double space this leaves behind. The empty
        // catch keeps a text problem from blocking page activation.
        if (labelTitle1.Text.Contains("2.0"))
        {
          labelTitle1.Text = labelTitle1.Text.Replace("2.0", "").Replace("  "," ");
        }
      }
      catch
      { }

      // While installing, only Cancel stays visible; this replaces the button set shown just
      // above.
      ps.ShowButtons((int)PropertySheet.Buttons.btCANCEL);

      listViewCase.Clear();
      listViewCase.View = View.Details;
      listViewCase.FullRowSelect = true;
      listViewCase.GridLines = true;

      listViewCase.Columns.Add(WrapperTexts.IDS_VERSION, 100, HorizontalAlignment.Left);
      listViewCase.Columns.Add(WrapperTexts.IDS_ACTION, 250, HorizontalAlignment.Left);
      // The third column takes the width left after the first two (100 + 250) minus 15 more
      // pixels, so a list 600 pixels wide gives it 235.
      listViewCase.Columns.Add("", listViewCase.Width - 365, HorizontalAlignment.Left);

      ListViewItem lvItem;

      string sPgmVersion = "";
      int nInstallableObjects = 0;
      // This first pass only finds the first displayed object, adds its version header and stops
      // at break. sPgmVersion keeps that text so the second pass does not add the same header
      // again.
      foreach (InstallableObject oInstallable in w.installTasks)
      {
        if (oInstallable != null)
        {
          // Objects from the configured package show the configured version name, and others show
          // their own package version; if that is empty, the new program version is used.
          if (!(oInstallable.doRegistryOnly) && (oInstallable.kindOfFeature != InstallableObject.KindOfFeature.sommerPlugin))
          {
            // Title row for version
            sPgmVersion = w.cfg.sPackageVersion == oInstallable.sPackageVersion ? w.cfg.sVersionName : oInstallable.sPackageVersion;
            if (String.IsNullOrEmpty(sPgmVersion))
              sPgmVersion = oInstallable.sNewPgmVersion;
            lvItem = new ListViewItem(sPgmVersion, 0);
            // Needed so the gray back color can be set on single subitems instead of being taken
            // from the item style.
            lvItem.UseItemStyleForSubItems = false;
            lvItem.SubItems.Add(WrapperTexts.IDS_INSTALL);
            lvItem.SubItems[0].BackColor = Color.LightGray;
            lvItem.SubItems[1].BackColor = Color.LightGray;
            listViewCase.Items.Add(lvItem);
            break;
          }
        }
      }

      // Second pass: objects that share a non-empty GUID are listed once, and objects whose GUID
      // is null or empty are always listed. Registry-only objects record their GUID here but get
      // no row.
      List<string> installedGuids = new List<string>();
      foreach (InstallableObject oInstallable in w.installTasks)
      {
        if (oInstallable != null)
        {
          // Check, if the package is already installed
          // When yes, don't show in listview
          if (oInstallable.sGuid != null && oInstallable.sGuid.Length > 0)
          {
            if (installedGuids.Contains(oInstallable.sGuid))
              continue;
            else
              installedGuids.Add(oInstallable.sGuid);
          }

          if (!(oInstallable.doRegistryOnly))
          {
            if (oInstallable.kindOfFeature != InstallableObject.KindOfFeature.sommerPlugin)
            { 
              // Title row for version
              // Check for same version
              string verx = w.cfg.sPackageVersion == oInstallable.sPackageVersion ? w.cfg.sVersionName : oInstallable.sPackageVersion;
              // A header row is added only when the version text differs from the previous header.
              // For objects A(v1), B(v1), C(v2) the rows are: header v1, A, B, header v2, C.
              if (sPgmVersion != verx)
              {
                // another version (actually we don't know, for sure, another pgm version than actual version ends with version 2.0!)
                sPgmVersion = verx;
                if (String.IsNullOrEmpty(sPgmVersion))
                    sPgmVersion = oInstallable.sNewPgmVersion;
                lvItem = new ListViewItem(sPgmVersion, 0);
                lvItem.UseItemStyleForSubItems = false;
                lvItem.SubItems.Add(WrapperTexts.IDS_INSTALL);
                lvItem.SubItems[0].BackColor = Color.LightGray;
                lvItem.SubItems[1].BackColor = Color.LightGray;
                listViewCase.Items.Add(lvItem);
              }
            }

            // Result of installation in same row
            lvItem = new ListViewItem("", 0);
            // Object rows leave the first column empty. OnAfterActivation relies on this to tell
            // them apart from header rows, which carry the version there.
            lvItem.UseItemStyleForSubItems = false;
            lvItem.SubItems.Add(oInstallable.GetDisplayName(w.sActualCulture.ToLower()));
            lvItem.SubItems.Add("");
            listViewCase.Items.Add(lvItem);

            // Count for progressbar
            nInstallableObjects++;
            // Plugin-kind objects also get a row and are counted, even though they never trigger a
            // header row.
            numberOfTasks++;
          }
        }
      }

      // The ready-to-use configuration with standaloneType stOPPort returns false here instead of
      // true.
      if (w.cfg.installationType == ConfigFileClass.InstallationType.ibtReadyToUse)
        if (w.cfg.standaloneType == ConfigFileClass.StandaloneType.stOPPort)
          return false;

      return true;
    }

    /// <summary>
    /// Runs the installs once the page is shown, either as a plain loop for the ready-to-use
    /// stOPPort configuration or as the tracked loop that updates rows and progress bars.
    /// </summary>
    public override bool OnAfterActivation()
    {
       // Runs before any object is installed, in both modes.
       w.CheckRegistryBeforeInstall();

       // In this mode there are no row updates, no progress bars and no GUID check. Every non-null
       // task runs, and only the last one gets blExit set to true.
       if (   (w.cfg.installationType == ConfigFileClass.InstallationType.ibtReadyToUse)
           && (w.cfg.standaloneType == ConfigFileClass.StandaloneType.stOPPort))
       {
         bool blCancel = true;
         bool blNext = true;
         try
         {
           // Saves the button states so they can be restored after the loop. The empty catches
           // keep a button problem from stopping the installs.
           blCancel = ps.buttonCancel.Enabled;
           blNext   = ps.buttonNext.Enabled;
           ps.buttonNext.Enabled = false;
           ps.buttonCancel.Enabled = false;
         }
         catch {}

         int nTasks = 0;
         List<InstallableObject> inst = new List<InstallableObject>();
         foreach (InstallableObject oInstallable in w.installTasks)
         {
           if (oInstallable != null)
           {
             nTasks ++;
             inst.Add(oInstallable);
           }
         }
         int ix = 0;
         foreach (InstallableObject oInstallable in inst)
         {
           // With three tasks, only index 2 is passed true. DoInstall then closes the wrapper
           // right after starting that setup, without waiting for it.
           if (!(DoInstall(oInstallable, ix == inst.Count - 1) ) )
           {
             // ErrorLevel 0 counts as an error and any other value as a warning, the same rule the
             // tracked loop uses.
             if (oInstallable.ErrorLevel == 0)
               w.nErrorsInstall++;
             else
               w.nWarningsInstall++;
           }
           ix++;
         }
         try
         {
           ps.buttonNext.Enabled = blNext;
           ps.buttonCancel.Enabled = blCancel;
         }
         catch {}

         // After this mode the sheet goes straight to the done page.
         ps.actualPage.m_sWantedPage = w.pdDone;
         return true;
       }

       // after activation
      timer1.Interval = 1000; // preset
      // Prevents a division by zero in the step size when no rows were counted.
      if (numberOfTasks == 0) numberOfTasks = 1;
      progressBarTotal.Minimum = 0;
      progressBarTotal.Maximum = 1000;
      // The total bar runs from 0 to 1000 and advances by the integer 1000 / numberOfTasks per
      // object, so three tasks give steps of 333 and the bar ends at 999.
      progressBarTotal.Step = progressBarTotal.Maximum / numberOfTasks; // one step by successfully install of application


      // idxSel is the list row of the current object. It moves forward through the rows built in
      // OnPageActivate and skips header rows.
      int idxSel = 0;
      // Errors are reset for each run; warnings are not reset here.
      w.nErrorsInstall = 0;
      // expectedTotalTime adds up the scaled expected times of successful objects, while the
      // stopwatch measures the real time of the loop.
      double expectedTotalTime = 0;
      Stopwatch myWatch = new Stopwatch();
      myWatch.Reset();
      myWatch.Start();
      List<string> installedGuids = new List<string>();
      foreach (InstallableObject oInstallable in w.installTasks)
      {
        if (oInstallable != null)
        {
          // A repeated GUID or a registry-only object is not run again; only its registry entries
          // are updated, and it does not move idxSel.
          if (installedGuids.Contains(oInstallable.sGuid) || oInstallable.doRegistryOnly)
            w.UpdateRegistryAfterInstall(oInstallable);
          else
          {
            if (oInstallable.sGuid != null && oInstallable.sGuid.Length > 0)
              installedGuids.Add(oInstallable.sGuid);
            progressBarSingle.Step = 1;
            // The single bar's maximum is the expected install time scaled by the system power
            // factor. With 1-second ticks, 60 × 1.5 gives 90 ticks before the bar wraps to zero.
            progressBarSingle.Maximum = (int)(oInstallable.installTime * w.commonInfo.systemInfoClass.powerFactor);
            progressBarSingle.Value = 0;
            // If the current row has text in its first column it is a header, so move one row on.
            // If that row also carries the install label in its second column, it is another
            // header, so move once more.
            if (listViewCase.Items[idxSel].SubItems[0].Text != "")
            {
              idxSel++;
              if (listViewCase.Items[idxSel].SubItems[1].Text == WrapperTexts.IDS_INSTALL)
                idxSel++;
            }
            // Light blue marks the object being installed; green, red or yellow replaces it when
            // the object is done.
            listViewCase.Items[idxSel].SubItems[1].BackColor = Color.LightBlue;
            listViewCase.Items[idxSel].EnsureVisible();

            // DoInstall blocks until the setup process exits but pumps messages while it waits, so
            // the timer and the Cancel button keep working.
            if (DoInstall(oInstallable))
            {
              listViewCase.Items[idxSel].SubItems[1].BackColor = Color.LightGreen;
              w.UpdateRegistryAfterInstall(oInstallable);
              expectedTotalTime += (oInstallable.installTime * w.commonInfo.systemInfoClass.powerFactor);
            }
            else
            {
              // A failure with ErrorLevel 0 turns the row red and counts an error. Any other level
              // turns it yellow and counts a warning. Both put sInstallError in the third column.
              if (oInstallable.ErrorLevel == 0)
              {
                listViewCase.Items[idxSel].SubItems[1].BackColor = Color.Red;
                w.nErrorsInstall++;
                listViewCase.Items[idxSel].SubItems[2].Text = WrapperTexts.IDS_ERROR + ": " + oInstallable.sInstallError;
              }
              else
              {
                listViewCase.Items[idxSel].SubItems[1].BackColor = Color.Yellow;
                w.nWarningsInstall ++;
                listViewCase.Items[idxSel].SubItems[2].Text = WrapperTexts.IDS_WARNING + ": " + oInstallable.sInstallError;
              }
            }
            // The total bar moves on after every object, whatever its result.
            progressBarTotal.PerformStep();
            idxSel++;
            // If AbortProcedure returns false, the user chose to go on: the flag is cleared, the
            // wait label is hidden and the next object runs.
            if (bInterrupted) // reaction to cancel from user
            {
              if (w.AbortProcedure())
                break;
              else
              {
                bInterrupted = false;
                labelPleaseWait.Visible = false;
              }
            }
          }
        }
      }
      // The timer is stopped and both bars are hidden once all objects are done or the loop was
      // aborted.
      myWatch.Stop();
      double realTotalTime = myWatch.Elapsed.TotalSeconds;
      timer1.Stop();
      progressBarSingle.Visible = false;
      progressBarTotal.Visible = false;

      // Only Next remains visible, so the user moves on by hand after errors, or after warnings
      // when not running silently.
      ps.ShowButtons((int)PropertySheet.Buttons.btNEXT);

      // With no errors, and either no warnings or silent mode, Next is pressed automatically to
      // move to the following page.
      if (w.nErrorsInstall == 0)
      {
        // no errors, we go automatically to next page
        if (w.nWarningsInstall == 0 || Parameters.Silent)
        {
          ps.actualPage.m_sWantedPage = ps.pdFollowingPage;
          ps.PressButton(PropertySheet.Buttons.btNEXT);
        }
      }
      return true;
    }

    /// <summary>
    /// Stops the timer and chooses the next page: the done page for the ready-to-use stOPPort
    /// configuration, otherwise the sheet's following page.
    /// </summary>
    public override bool OnPageLeave()
    {
       timer1.Stop();
       if (w.cfg.installationType == ConfigFileClass.InstallationType.ibtReadyToUse)
         if (w.cfg.standaloneType == ConfigFileClass.StandaloneType.stOPPort)
           ps.actualPage.m_sWantedPage = w.pdDone;
         else
           ps.actualPage.m_sWantedPage = ps.pdFollowingPage;
       else
         ps.actualPage.m_sWantedPage = ps.pdFollowingPage;
       return true;
    }

    /// <summary>
    /// Does not stop the running process. It shows the wait label, sets the flag the install loop
    /// checks and records a user-cancel condition, which DoInstall's repair path also checks. It
    /// always returns true.
    /// </summary>
    public override bool AskCancel()
    {
      labelPleaseWait.Visible = true;
      bInterrupted = true;
      w.errorCondition = Wrapper.ErrorCondition.userDuringInstall;
      return true;
    }

    #region generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialogInstall));
      this.listViewCase = new System.Windows.Forms.ListView();
      this.progressBarSingle = new System.Windows.Forms.ProgressBar();
      this.progressBarTotal = new System.Windows.Forms.ProgressBar();
      this.labelPleaseWait = new System.Windows.Forms.Label();
      this.timer1 = new System.Windows.Forms.Timer(this.components);
      this.panelHeader.SuspendLayout();
      this.panelDialogs.SuspendLayout();
      this.SuspendLayout();
      // 
      // panelHeader
      // 
      resources.ApplyResources(this.panelHeader, "panelHeader");
      // 
      // panelDialogs
      // 
      this.panelDialogs.Controls.Add(this.labelPleaseWait);
      this.panelDialogs.Controls.Add(this.progressBarTotal);
      this.panelDialogs.Controls.Add(this.progressBarSingle);
      this.panelDialogs.Controls.Add(this.listViewCase);
      resources.ApplyResources(this.panelDialogs, "panelDialogs");
      // 
      // listViewCase
      // 
      resources.ApplyResources(this.listViewCase, "listViewCase");
      this.listViewCase.Name = "listViewCase";
      this.listViewCase.UseCompatibleStateImageBehavior = false;
      // 
      // progressBarSingle
      // 
      resources.ApplyResources(this.progressBarSingle, "progressBarSingle");
      this.progressBarSingle.BackColor = System.Drawing.SystemColors.Control;
      this.progressBarSingle.Name = "progressBarSingle";
      // 
      // progressBarTotal
      // 
      resources.ApplyResources(this.progressBarTotal, "progressBarTotal");
      this.progressBarTotal.Name = "progressBarTotal";
      // 
      // labelPleaseWait
      // 
      resources.ApplyResources(this.labelPleaseWait, "labelPleaseWait");
      this.labelPleaseWait.ForeColor = System.Drawing.Color.Red;
      this.labelPleaseWait.Name = "labelPleaseWait";
      // 
      // timer1
      // 
      this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
      // 
      // PropertyDialogInstall
      // 
      this.Name = "PropertyDialogInstall";
      resources.ApplyResources(this, "$this");
      this.panelHeader.ResumeLayout(false);
      this.panelHeader.PerformLayout();
      this.panelDialogs.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    #endregion

    /// <summary>
    /// Moves the single bar one step and wraps it to zero at its maximum, so the bar keeps cycling
    /// when a setup takes longer than expected.
    /// </summary>
    private void timer1_Tick(object sender, EventArgs e)
    {
      progressBarSingle.PerformStep();
      if (progressBarSingle.Value >= progressBarSingle.Maximum)
        progressBarSingle.Value = 0;
    }

    /// <summary>
    /// InstallDummy, for testing purposes only
    /// </summary>
    private bool DoInstallDummy(InstallableObject oInstallable)
    {
      // Starts no process; it only adds this object's delayed-reboot need to the wrapper flag and
      // reports success.
      w.needsDelayedReboot = w.needsDelayedReboot || (oInstallable.kindOfReboot == InstallableObject.KindOfReboot.delayed);
      return true;
    }

    /// <summary>
    /// InstallDummy, for testing purposes only
    /// </summary>
    private bool DoInstallDummy(InstallableObject oInstallable, bool blExit)
    {
      // Same as the one-argument form; blExit has no effect here.
      w.needsDelayedReboot = w.needsDelayedReboot || (oInstallable.kindOfReboot == InstallableObject.KindOfReboot.delayed);
      return true;
    }

    /// <summary>
    /// Execute install for one object
    /// </summary>
    /// <param name="oInstallable">Object defined to install</param>
    /// <returns>true, if successful, false otherwise</returns>
    private bool DoInstall(InstallableObject oInstallable)
    {
       // Passes blExit false, so the caller waits for the setup process to end and its exit code
       // is checked.
       return DoInstall(oInstallable, false);
    }

    /// <summary>
    /// Execute install for one object
    /// This was a test to reboot after a package, but it didn't work reliable, better to reboot at the end of the installation
    /// </summary>
    /// <param name="oInstallable">Object defined to install</param>
    /// <param name="blExit">determines, if installation ends, after this package, code not tested correctly</param>
    /// <returns>true, if successful, false otherwise</returns>
    private bool DoInstall(InstallableObject oInstallable, bool blExit)
    {
      // Launch mode chosen by branch: true for .exe setups and false for .msi. The first prefix
      // branch leaves it false.
      bool blUseShellAPI = false;
      try 
      {
        string sPath = "";
        string sInfo = "";

        ProcessStartInfo psi;

        InstalledObject instObj = oInstallable.oInstalled;

        // Writes the state file and the startup registry entry before anything runs. The exception
        // handlers call CleanReboot to remove the entry again.
        PrepareReboot(false);

        // A license culture of "---" makes the UI culture choose the object's source path instead.
        string sCulture = w.sLicenseCulture;
        if (sCulture == "---")
          sCulture = w.sActualCulture;
          
        string sCDPath = oInstallable.GetCDPath(sCulture);
        sPath = Path.Combine(w.sCaseSuiteFolder, sCDPath);


        // Loops until the setup file exists. On Cancel, if AbortProcedure returns true the object
        // fails with the definitive-cancel text; if it returns false the dialog appears again. An
        // entered folder becomes w.sCaseSuiteFolder for all later objects too.
        while (!File.Exists(sPath))
        {
          // ask for another path

          DlgChangeCD dlgCd = new DlgChangeCD();
          dlgCd.Text = WrapperTexts.IDS_CHANGE_CD;
          dlgCd.buttonCancel.Text = ps.buttonCancel.Text;

          sInfo = WrapperTexts.IDS_CD_2;
          // Fills placeholder {0} with the object's CD name and {1} with "2".
          sInfo = sInfo.Replace("{0}", oInstallable.sCD).Replace("{1}", "2");
          dlgCd.labelText.Text = sInfo;

          dlgCd.textBoxPath.Text = w.sCaseSuiteFolder;
          if (dlgCd.ShowDialog() == DialogResult.Cancel)
          {
            // The wanted page is set to done before asking, so it stays set even when the user
            // chooses not to abort.
            ps.actualPage.m_sWantedPage = w.pdDone;
            w.errorCondition = Wrapper.ErrorCondition.changeCD;
            if (w.AbortProcedure())
              throw new InstallErrorException(WrapperTexts.IDS_CANCEL_DEFINITIVE);
            else
              continue;
          }          
          w.sCaseSuiteFolder = dlgCd.textBoxPath.Text;
          sPath = Path.Combine(w.sCaseSuiteFolder, sCDPath);
        }

        RetVal kindOfInstall = RetVal.notFound;

        sInfo = oInstallable.sInstallMode;
        // Maps the mode text to an action. Unknown text is shown to the user and handled like
        // "#keep".
        switch (sInfo)
        {
          case "#keep":
            kindOfInstall = RetVal.keepOldAndSkipNew;
            break;
          case "#new":
            kindOfInstall = RetVal.deinstallOldAndInstallNew;
            break;
          case "#repair":
            kindOfInstall = RetVal.repair;
            break;
          default:
            Helper.Show("InstallMode: " + sInfo);
            kindOfInstall = RetVal.keepOldAndSkipNew;
            break;
        }


        switch (kindOfInstall)
        {
          case RetVal.keepOldAndSkipNew: 
            // Keep: nothing runs. The object's error text says it is already installed, and the
            // exception makes DoInstall return true.
            oInstallable.sInstallError = WrapperTexts.IDS_ALREADY_INSTALLED;
            throw new NormalExitException();

          case RetVal.repair: 
            // Reuses the stored uninstall string: the msiexec prefix is removed and /x becomes /i,
            // so "msiexec.exe /x{code}" is run as msiexec with "/i{code}".
            psi = new ProcessStartInfo();
            psi.FileName = @"msiexec.exe";
            string param = instObj.sMSUninstallString.Replace("msiexec.exe ","");
            param = param.Replace("/x","/i"); // for repair operation
            psi.Arguments = param;
            psi.UseShellExecute = true;
            Process procx = Process.Start(psi);
            // Polls every half second while pumping messages, with no timeout.
            while (!procx.HasExited)
            {
              Thread.Sleep(500);
              Application.DoEvents();
            }
            // Marked keep so any later pass over this object skips it.
            oInstallable.sInstallMode = "#keep";

            // A cancel pressed during the repair is handled here: if confirmed, the object fails
            // with the definitive-cancel text.
            if (w.errorCondition == Wrapper.ErrorCondition.userDuringInstall)
              if (w.AbortProcedure())
                throw new InstallErrorException(WrapperTexts.IDS_CANCEL_DEFINITIVE);
            throw new NormalExitException();

          case RetVal.deinstallOldAndInstallNew: 
          case RetVal.notFound: 
          default:

            // realFileName starts as the found source path and changes only when the folder is
            // copied to temp.
            string realFileName = sPath;
            string sProgramPath = "";
            string sInstallPath = oInstallable.sInstallPath;
            string sExtension = Path.GetExtension(sPath).ToLower();
            string langExt = "";

            #region Wait for microsoft installer
            // Wait, before BACnet Stack Service process is installed as well
            if (oInstallable.sInternalName.StartsWith("BACnetStackService") && sExtension == ".exe" && w.blWaitingBeforeBACstackService)
            {
              // Checks up to 20 times for a running msiexec process and sleeps a minute after each
              // hit, so it waits about 20 minutes at most. A failed query is ignored and still
              // counts as a round.
              w.Log("Microsoft installer process has to finish before installation of BACnet Stack Service.");
              int i = 0;
              do
              {
                try
                {
                  Process[] pfMsiExec = Process.GetProcessesByName("msiexec");
                  if (pfMsiExec != null && pfMsiExec.Length > 0)
                  {
                    // another microsoft installer process (probably visual c++) is still working
                    w.Log("Microsoft installer process is running, waiting.");
                    Thread.Sleep(60000);
                  }
                  else
                  {
                    w.Log("Microsoft installer process is not running.");
                    break;
                  }
                }
                catch { }
              } while (++i < 20);
              // i reaches 20 only when every round found the process or failed; a break leaves it
              // lower.
              if (i >= 20)
                w.Log("Waiting for microsoft installer process finished by timeout.");
            }
            #endregion

            // For this prefix the configured command line is used, with [StartupPath] replaced by
            // an opening quote plus the setup folder and a closing quote added at the end, so
            // "/p:[StartupPath]" becomes /p:"C:\src".
            if (oInstallable.sInternalName.StartsWith("AccessRuntime") && sExtension == ".exe")
            {
              sCmdLine = oInstallable.sCmdLine.Replace("[StartupPath]", "\"" + Path.GetDirectoryName(sPath)) + "\"";
            }
            #region EXE
            else if (sExtension == ".exe") // extender.exe --> suitcontainer installation
            {
              // Installation for .exe file as source file, '.exe' file is an innosetup file with automatic parameter
              // Check, if innosetup file is allowed to install on this pc
              string cond = oInstallable.sCondition;
              // The condition must be one of the listed names. A missing framework is installed
              // through w, and if that fails the object fails; a missing graphics suite or an
              // unknown name also fails the object.
              if (!string.IsNullOrEmpty(cond))
              {
                switch (cond)
                {
                  case "dotNetFramework472":
                    if (!w.commonInfo.dotNetInfoClass.b_4_7_2_installed)
                      if (!w.InstallDotNetFramework472())
                        throw new InstallErrorException(WrapperTexts.IDS_DOTNET_FRAMEWORK_35_REQUIRED.Replace("3.5", "4.7.2").Replace("SP1", "") + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED);
                    break;
                  case "dotNetFramework40":
                    if (!w.commonInfo.dotNetInfoClass.b_4_0_installed)
                      if (!w.InstallDotNetFramework40())
                        throw new InstallErrorException(WrapperTexts.IDS_DOTNET_FRAMEWORK_35_REQUIRED.Replace("3.5", "4.0").Replace("SP1", "") + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED);
                    break;
                  case "dotNetFramework35_SP1":
                    if (!w.commonInfo.dotNetInfoClass.b_3_5_SP1_installed)
                      if (!w.InstallDotNetFramework35SP1())
                        throw new InstallErrorException(WrapperTexts.IDS_DOTNET_FRAMEWORK_35_REQUIRED + " " + WrapperTexts.IDS_INSTALLATION_CANCELLED);
                    break;
                  case "CASECorel":
                    if (!w.commonInfo.corelDrawInfoClass.isInstalledCorelDraw)
                      throw new InstallErrorException(WrapperTexts.IDS_INSTALL_COREL);
                    break;
                  default:
                    throw new InstallErrorException("Wrong install condition: " + cond);
                }
              }

              // Folder rules: "#iis" takes the root path from iisInfoClass and "#default" the
              // programs folder, with a tools subfolder for tool objects. "%root%X" appends X to
              // that folder, so "%root%Sub" becomes C:\P\Sub for programs folder C:\P. "#empty"
              // and any other value leave the folder empty.
              if (sInstallPath == "#iis")
                sProgramPath = w.commonInfo.iisInfoClass.sRootPath;

              if (sInstallPath == "#default")
              { 
                sProgramPath = w.m_sInstallFolderPrograms;
                if (oInstallable.isTool)
                  sProgramPath = Path.Combine(sProgramPath, "CASE-Tools");
              }

              if (sInstallPath.StartsWith("%root%"))
              {
                sProgramPath = w.m_sInstallFolderPrograms;
                if (oInstallable.isTool)
                  sProgramPath = Path.Combine(sProgramPath, "CASE-Tools");
                sProgramPath = Path.Combine(sProgramPath, sInstallPath.Substring(6));
              }

              if (sInstallPath == "#empty")
                sProgramPath = "";

              // Passes properties to the embedded installer through /v: INSTALLDIR with escaped
              // quotes and WRAPPER=1, then the language code. Folder C:\P gives
              // /v"INSTALLDIR=\"C:\P\" WRAPPER=1" followed by the code.
              sCmdLine = "/v\"INSTALLDIR=\\\"" + sProgramPath + "\\\" WRAPPER=1\" " + w.sInstallLanguageCode;

              // Quiet mode adds /quiet and an /L* log file named after the object inside /v, plus
              // /s at the end. The log folder is created first.
              if (w.cfg.verboseMode == ConfigFileClass.KindOfVerboseMode.quiet) // quiet
              {
                if (!Directory.Exists(@"c:\Temp\instlogs"))
                  Directory.CreateDirectory(@"c:\Temp\instlogs");

                string filename = oInstallable.sInternalName + "_msi.log";
                string logCmd = " /L* c:\\Temp\\instlogs\\" + filename;

                sCmdLine = "/v\"/quiet INSTALLDIR=\\\"" + sProgramPath + "\\\" WRAPPER=1" + langExt + logCmd + "\" " + w.sInstallLanguageCode + " /s";
              }

              if (w.cfg.verboseMode == ConfigFileClass.KindOfVerboseMode.passive) // passive
                sCmdLine = "/v\"/passive INSTALLDIR=\\\"" + sProgramPath + "\\\" WRAPPER=1" + langExt + "\" " + w.sInstallLanguageCode + " /s";

              // For "#empty" the empty property is removed, so /v"INSTALLDIR=\"\" WRAPPER=1"
              // becomes /v"WRAPPER=1".
              if (sInstallPath == "#empty")
                sCmdLine = sCmdLine.Replace("INSTALLDIR=\\\"\\\" ", "");

              // Any configured command line other than "#default" or one starting with "%root%"
              // replaces the built one, and "#empty" then clears it.
              if (oInstallable.sCmdLine != "#default")
                if (!(oInstallable.sCmdLine.StartsWith("%root%")))
                  sCmdLine = oInstallable.sCmdLine;

              if (oInstallable.sCmdLine == "#empty")
                sCmdLine = "";

              blUseShellAPI = true; 
            }
            #endregion
            #region MSI
            else if (sExtension == ".msi") // msi-file --> installation
            {
              // The .msi branch applies the same folder rules as the .exe branch and appends the
              // quiet or passive switch to the folder text.
              if (sInstallPath == "#iis")
                sProgramPath = w.commonInfo.iisInfoClass.sRootPath;

              if (sInstallPath == "#default")
              { 
                sProgramPath = w.m_sInstallFolderPrograms;
                if (oInstallable.isTool)
                  sProgramPath = Path.Combine(sProgramPath, "CASE-Tools");
              }

              if (sInstallPath.StartsWith("%root%"))
              {
                sProgramPath = w.m_sInstallFolderPrograms;
                if (oInstallable.isTool)
                  sProgramPath = Path.Combine(sProgramPath, "CASE-Tools");
                sProgramPath = Path.Combine(sProgramPath, sInstallPath.Substring(6));
              }

              if (sInstallPath == "#empty")
                sProgramPath = "";

              if (oInstallable.sCmdLine == "#empty")
                sCmdLine = "";
              else
                sCmdLine = sProgramPath;


              if (w.cfg.verboseMode == ConfigFileClass.KindOfVerboseMode.quiet) // quiet
                sCmdLine += " /quiet";

              if (w.cfg.verboseMode == ConfigFileClass.KindOfVerboseMode.passive) // passive
                sCmdLine += " /passive";

              blUseShellAPI = false;  // use msiexec.exe for installation
            }
            #endregion
            else
              Helper.Show("unknown file extension in CD-path: " + sExtension + 
                " in: " + oInstallable.sInternalName);

            // The whole source folder is copied into a temp subfolder, which is deleted first so
            // no stale files remain, and the setup runs from the copy. On any failure a message is
            // shown and the original path is kept.
            if (oInstallable.copyToTemp)
            {
              try
              {
                string sourceDir = Path.GetDirectoryName(realFileName);
                string destDir = Path.Combine(Path.GetTempPath(), "Talnodor");
                if (Directory.Exists(destDir))
                {
                  Directory.Delete(destDir, true);  // delete all existing files in directory, because of possible changed packacges
                }

                Directory.CreateDirectory(destDir);
                w.CopyDirectory(null, sourceDir, destDir, false);
                realFileName = Path.Combine(destDir,Path.GetFileName(realFileName));
              }
              catch (System.Exception exx)
              {
                Helper.Show(exx.Message);
              }
            }

            // Current directory have to where file is located
            string fileDir = Path.GetDirectoryName(realFileName);
            // The working directory of the whole wrapper process changes and stays changed after
            // the install.
            if (fileDir != "")
              Environment.CurrentDirectory = fileDir;

            psi = new ProcessStartInfo();
            psi.FileName = realFileName;
            // Ready-to-use installs pass WRAPPER=2 instead of WRAPPER=1.
            if (w.cfg.installationType == ConfigFileClass.InstallationType.ibtReadyToUse)
              sCmdLine = sCmdLine.Replace("WRAPPER=1","WRAPPER=2");
            psi.Arguments = sCmdLine;
            // The title names the object while it installs and is set back to the overall title
            // after the process ends.
            labelTitle1.Text = string.Format(WrapperTexts.IDS_BEING_INSTALLED, oInstallable.GetDisplayName(w.sActualCulture));
            psi.UseShellExecute = blUseShellAPI;

            // For .msi files the process is msiexec with /i, the quoted file and /q, which
            // replaces the arguments set above and turns shell execution off.
            if (sExtension == ".msi")
            {
              // /norestart /quiet/passive 
              psi.FileName = "msiexec.exe"; // always use the ms installer
              psi.UseShellExecute = false;  // even if no parameter set /quiet/passive right now
              psi.Arguments = "/i \"" + realFileName + "\" /q";                       
            }

            // In the ready-to-use stOPPort configuration the arguments are cleared unless they
            // equal the object's own command line; "#default" and "%root%" lines are always
            // cleared.
            if (w.cfg.installationType == ConfigFileClass.InstallationType.ibtReadyToUse)
              if (w.cfg.standaloneType == ConfigFileClass.StandaloneType.stOPPort)
                if ((oInstallable.sCmdLine == "#default") || oInstallable.sCmdLine.StartsWith("%root%") || (psi.Arguments != oInstallable.sCmdLine))
                   psi.Arguments = "";

            w.Log("Installing " + realFileName);

            Application.DoEvents();
            // On OS major version 6 or later the runas verb asks for elevation. Process.Start uses
            // a verb only when UseShellExecute is true, as it is for .exe setups.
            try { if (System.Environment.OSVersion.Version.Major >= 6)
                    psi.Verb = "runas"; } //enable administrator to execute the process
            catch (Exception ex){ if (ex != null) w.Log("Runas exception " + (ex.Message == null?"":ex.Message)); }
            w.Log("Command line: " + psi.Arguments);

            w.Log("Starting process: " + realFileName);
            Process proc = Process.Start(psi);
            w.Log("Process started, wait for exit.");

            // In quiet mode the total bar is shown again while the process runs.
            if (w.cfg.verboseMode == ConfigFileClass.KindOfVerboseMode.quiet)
              progressBarTotal.Visible = true;

            // Starts the single-bar animation, which is turned off once the process exits.
            timer1.Enabled = true;
            Application.DoEvents();

            // With blExit the reboot entry is removed and the wrapper closes right after starting
            // the process, without waiting or checking the exit code.
            if (blExit)
            {
              CleanReboot();
              w.DoClose();
              return true;
            }

            // Polls every five seconds while pumping messages, so the timer and Cancel keep
            // working; there is no timeout.
            while (!proc.HasExited)
            {
              Thread.Sleep(5000);
              Application.DoEvents();
            }
            w.Log("Process finished.");

            if (proc.HasExited)
              lastExitCode = proc.ExitCode;
            else
              lastExitCode = 1602;
            proc.Dispose();

            w.Log("Installed with exit code " + lastExitCode.ToString());

            Application.DoEvents();
            timer1.Enabled = false;
            oInstallable.isAlreadyInstalled = true;
            oInstallable.sInstallMode = "#keep"; // if some additional installable objects in one program preset state to "alredy installed")

            // Registry prefix passed to GetInstallDetails so it can read what this install left
            // behind, except in the ready-to-use stOPPort configuration.
            string regPrefix = @"Software\Talnodor\CASE";

            if ((w.cfg.installationType != ConfigFileClass.InstallationType.ibtReadyToUse) ||
                (w.cfg.standaloneType != ConfigFileClass.StandaloneType.stOPPort))
              w.commonInfo.GetInstallDetails(regPrefix, oInstallable);

            sInfo = WrapperTexts.IDS_INSTALLING_CASESUITE;
            labelTitle1.Text = string.Format(sInfo, w.cfg.sInstallationTitle);

            Application.DoEvents();

            #region check last exit code
            string errText = WrapperTexts.IDS_GENERAL_ERROR;
            // Exit code 0 passes. 1638 for one specific internal name is only logged and passes,
            // and 3010 passes with a logged delayed-reboot request. Any other code throws with the
            // text from GetInstallErrorText.
            if (lastExitCode != 0)
            {
              errText = w.GetInstallErrorText(lastExitCode);

              bool okCheck = true;
              try
              {
                if ((lastExitCode == 1638) && (oInstallable.sInternalName == "VC2019Redist_x64")) //another version is already installed
                {
                  w.Log("Another version of VC++ 2015-2022 Redistributable is already installed (Return code 1638).");
                  okCheck = false;
                }
              }
              catch { }
              if (okCheck)
              {
                // Exit Code 3010 is accepted as successful install, needs reboot after finishing of all installations
                if (lastExitCode != 3010)
                {
                  throw new InstallErrorException(errText); // error exit
                }
                else
                {
                  w.Log("Delayed reboot requested");
                }
              }
            }
            #endregion
            // The delayed flag adds up over objects and, once true, stays true; it depends only on
            // the object's reboot kind, not on exit code 3010. The immediate flag reflects this
            // object alone.
            w.needsDelayedReboot = w.needsDelayedReboot || (oInstallable.kindOfReboot == InstallableObject.KindOfReboot.delayed);
            needsImmediateReboot = oInstallable.kindOfReboot == InstallableObject.KindOfReboot.immediate;
            if (needsImmediateReboot)
            {
              // Rewrites the state file, now with this object set to keep, and the startup entry,
              // then asks w to reboot.
              PrepareReboot(true);
            }
            throw new NormalExitException(); // normal exit
          }
      }
      #region Exeptions as "control device" for execution
      catch (NormalExitException)
      {
        // Success and skip both end here, and the startup entry is removed.
        CleanReboot(); // will be called always
        return true;
      }
      catch (InstallErrorException ex)
      {
        // The failure text becomes the object's sInstallError for the list and is logged together
        // with the command line that was used.
        string dbt = "Abnormal exit: " + ex.myMessage;
        w.DebugTrace(dbt);
        dbt = dbt.Replace("\r\n", "");
        oInstallable.sInstallError = ex.myMessage;
        w.Log("Error text: " + ex.myMessage);
        w.Log("Cmd line: " + sCmdLine);
        CleanReboot(); // will be called and overwrite the other reboot, if setup automaticaly
        return false;
      }
      catch (System.Exception ex)
      {
        // Any other exception, such as Process.Start failing, also fails the object with its
        // message, but writes no log lines.
        string dbt = "Abnormal exit: " + ex.Message;
        w.DebugTrace(dbt);
        dbt = dbt.Replace("\r\n", "");
        oInstallable.sInstallError = ex.Message;
        CleanReboot(); // will be called and overwrite the other reboot, if setup automaticaly
        return false;
      }
      #endregion
    } // of DoInstall()

    /// <summary>
    /// Saves the state, then registers the wrapper with a -reboot argument under Run on systems
    /// flagged isW2K and under RunOnce otherwise. Exe C:\W\w.exe with folder D:\S gives C:\W\w.exe
    /// -reboot:"D:\S".
    /// </summary>
    private void PrepareReboot(bool rebootNow)
    {
      DoPrepareReboot();

      // Combining with an empty string leaves the executable path unchanged.
      string path = Path.Combine(Application.ExecutablePath, "");

      string RebootRegister = @" -reboot:" + '\u0022' + w.sCaseSuiteFolder + '\u0022'; 
      string RebootRegistry;

      if (w.commonInfo.osInfo.isW2K) // W2K, 2008
        RebootRegistry = @"Software\Microsoft\Windows\CurrentVersion\Run";
      else
        RebootRegistry = @"Software\Microsoft\Windows\CurrentVersion\RunOnce";

      RegistryFunctions.SetRegVal(RegistryFunctions.Regkind.LocalMachine, RebootRegistry, "CSWrapper", path + RebootRegister);

      if (rebootNow)
      {
        w.DoReboot();
      }
    }

    /// <summary>
    /// Save actual state before reboot into file at temp directory
    /// </summary>
    private void DoPrepareReboot()
    {
      // Overwrites reboot.xml in the temp folder: a root element with the install folder, both
      // cultures and the single bar value, then one Program element per selected configured
      // program with its name, install mode and language. It reads w.cfg.installablePrograms, not
      // w.installTasks.
      InstallableObject oInstallable;

      // for reboot
      XmlTextWriter xmlw = new XmlTextWriter(Path.Combine(Path.GetTempPath(), "reboot.xml"), System.Text.Encoding.UTF8);
      xmlw.Formatting = Formatting.Indented;
      xmlw.Indentation = 2;

      xmlw.WriteStartDocument();
      xmlw.WriteStartElement("CSWrapperRebootFile");
      xmlw.WriteStartElement("InstallFolder");
      xmlw.WriteString(w.m_sInstallFolderPrograms);
      xmlw.WriteEndElement();
      xmlw.WriteStartElement("InstallLanguage");
      xmlw.WriteString(w.sActualCulture);
      xmlw.WriteEndElement();
      xmlw.WriteStartElement("LicenseLanguage");
      xmlw.WriteString(w.sLicenseCulture);
      xmlw.WriteEndElement();
      xmlw.WriteStartElement("ProgressBarValue");
      xmlw.WriteString(progressBarSingle.Value.ToString());
      xmlw.WriteEndElement();
      for (int i = 0; i < w.cfg.installablePrograms.Count; i++)
      {
        oInstallable = w.cfg.installablePrograms[i];
        if (oInstallable.isSelected)
        {
          xmlw.WriteStartElement("Program");
          xmlw.WriteStartElement("Name");
          xmlw.WriteString(oInstallable.sInternalName);
          xmlw.WriteEndElement();
          xmlw.WriteStartElement("InstallMode");
          xmlw.WriteString(oInstallable.sInstallMode);
          xmlw.WriteEndElement();
          xmlw.WriteStartElement("InstallLanguage");
          xmlw.WriteString(oInstallable.sInstallLanguage);
          xmlw.WriteEndElement();
          xmlw.WriteEndElement();
        }
      }
      xmlw.WriteEndElement();
      xmlw.Flush();
      xmlw.Close();
    }

    /// <summary>
    /// Deletes the CSWrapper value from both RunOnce and Run, so no entry is left whichever key
    /// PrepareReboot used.
    /// </summary>
    private void CleanReboot()
    {
      string RebootRegistry;
      RebootRegistry = @"Software\Microsoft\Windows\CurrentVersion\RunOnce";
      RegistryFunctions.DeleteRegVal(RegistryFunctions.Regkind.LocalMachine, RebootRegistry, "CSWrapper");

      RebootRegistry = @"Software\Microsoft\Windows\CurrentVersion\Run";
      RegistryFunctions.DeleteRegVal(RegistryFunctions.Regkind.LocalMachine, RebootRegistry, "CSWrapper");
    }
  }
}
