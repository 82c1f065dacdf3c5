/*
 * Keeps the antenna-base settings screen consistent: the operation mode (Standard or
 * Compatibility), each port's antenna connection (CMB_01 and CMB_11) and each port's antenna mode
 * (CMB_03 and CMB_13) decide which items in the dependent combo boxes, and which controls on other
 * pages of SysPm.mainWin, can be used. A user change of comboBoxOpeMode may ask for confirmation
 * and reset the SysPm parameters before the enable rules are applied. Those rules then run through
 * the port handlers, SetAntenaMode and SetOtherTab, and the result is written back into SysPm. Two
 * flags coordinate re-entrant SelectionChanged events: the static bLoadingChangeFlag, which is
 * shared by every instance, marks programmatic loading, and bComboBoxOpeModeCancel swallows one
 * change that this control makes itself. The Read and Write buttons move settings between SysPm
 * and the device.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp.CTL_Setting
{
    /// <summary>
    /// UserControl_StandardSettings.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_StandardSettings : UserControl
    {
        /// <summary>
        /// Set to true just before this control changes comboBoxOpeMode itself, either to revert
        /// after the user answers No or to push reset parameters to the UI, so the next
        /// ComboBoxOpeMode_SelectionChanged returns at its guard and clears it; a full run also
        /// clears it at the end.
        /// </summary>
        private bool bComboBoxOpeModeCancel = false;
        /// <summary>
        /// Scratch AppInfo used only by DiffIniAntBaseWithOutOpeMode; its wOpeMode is set to the
        /// candidate mode before it is compared with SysPm.ap.
        /// </summary>
        private AppInfo tmpap;
        //  すべての初期化メソッド内で各コントロールで変更があった場合のイベント処理を呼び出さないようにする為のフラグ
        private static bool bLoadingChangeFlag = false;

        public UserControl_StandardSettings()
        {
            InitializeComponent();
            tmpap = new AppInfo();
            // On the wizard screen the Read and Write buttons are hidden, so transfers to and from
            // the device start only from the main-menu instance; Hidden keeps their layout space.
            if (!SysPm.bMainMenu)
            {
                buttonRead.Visibility = Visibility.Hidden;
                buttonWrite.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Unless loading, first copies the current UI into SysPm (main or wizard variant), so the
        /// comparison sees what is on screen. It then sets tmpap's mode from sel and returns
        /// SysPm.PmAntBaseCompare(SysPm.ap, tmpap). The mode handler takes its confirm-and-reset
        /// path only when this returns false.
        /// </summary>
        private bool DiffIniAntBaseWithOutOpeMode(string sel)
        {
            if (!bLoadingChangeFlag)
            {
                if (SysPm.bMainMenu)
                {
                    SysPm.UI2pm_MainAntBase();
                }
                else
                {
                    SysPm.UI2pm_WizardAntBase();
                }
            }

            // Only the exact string "Standard" selects StandardMode; any other value, including an
            // unexpected one, maps to CompatibilityMode.
            if (sel == "Standard")
            {
                tmpap.wOpeMode = EmOpeMode.StandardMode;
            }
            else
            {
                tmpap.wOpeMode = EmOpeMode.CompatibilityMode;
            }
            return SysPm.PmAntBaseCompare(SysPm.ap, tmpap);
        }

        /// <summary>
        /// The shared flag is raised around the reset, so any SelectionChanged with a real sender
        /// raised while InitializePm runs returns at the first guard of
        /// ComboBoxOpeMode_SelectionChanged. Because the flag is static, every instance is muted
        /// during this time.
        /// </summary>
        private void InitAntBase()
        {
            bLoadingChangeFlag = true;
            SysPm.InitializePm(ref SysPm.ap, 0, 0);
            bLoadingChangeFlag = false;
        }

        /// <summary>
        /// Overload for callers that need only the UHF item of CMB_01; the None item is found and
        /// then discarded.
        /// </summary>
        private void GetItem0(ref ComboBoxItem iUHF0)
        {
            ComboBoxItem iNone = null;
            GetItem0(ref iNone, ref iUHF0);
        }
        /// <summary>
        /// Matches items by their string Tag. The last match wins, and a ref that finds no match is
        /// left unchanged, so callers set both refs to null first and test for null afterwards.
        /// </summary>
        private void GetItem0(ref ComboBoxItem iNone0, ref ComboBoxItem iUHF0)
        {
            foreach (ComboBoxItem opeCItem in CMB_01.Items)
            {
                string opeMode = (string)opeCItem.Tag;
                switch (opeMode)
                {
                    case "UHF":
                        iUHF0 = opeCItem;
                        break;
                    case "None":
                        iNone0 = opeCItem;
                        break;
                }
            }
        }

        /// <summary>
        /// Same as the single-item GetItem0, but for port 1's connection combo CMB_11.
        /// </summary>
        private void GetItem1(ref ComboBoxItem iUHF1)
        {
            ComboBoxItem iNone = null;
            GetItem1(ref iNone, ref iUHF1);
        }
        /// <summary>
        /// Mirrors GetItem0 over CMB_11, with the same last-match and left-unchanged rules.
        /// </summary>
        private void GetItem1(ref ComboBoxItem iNone1, ref ComboBoxItem iUHF1)
        {
            foreach (ComboBoxItem opeCItem in CMB_11.Items)
            {
                string opeMode = (string)opeCItem.Tag;
                switch (opeMode)
                {
                    case "UHF":
                        iUHF1 = opeCItem;
                        break;
                    case "None":
                        iNone1 = opeCItem;
                        break;
                }
            }
        }

        /// <summary>
        /// Enables or disables every CMB_21 item except the one tagged "OnDemand", which this
        /// method never disables; Standard mode selects OnDemand first and then calls this with
        /// false, so OnDemand stays selectable.
        /// </summary>
        private void CMB_21IsEnabled(bool mode)
        {
            foreach (ComboBoxItem tableCItem in CMB_21.Items)
            {
                string table = (string)tableCItem.Tag;
                if (table != "OnDemand")
                {
                    tableCItem.IsEnabled = mode;
                }
            }
        }

        public void ComboBoxOpeMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While loading, only real UI events (non-null sender) are ignored; a call with a null
            // sender still runs, so the mode rules can be reapplied from code during a load.
            if (bLoadingChangeFlag && sender != null)
            {
                return;
            }
            // Returns early when a named control is still null (WPF can raise SelectionChanged
            // during InitializeComponent before later elements are assigned), when
            // SysPm.bAllInitEnd is false, or when the cancel flag marks a self-made change; in
            // that last case the flag is consumed here so that only one event is swallowed.
            if (CMB_01 == null || CMB_11 == null ||
                CMB_02 == null || CMB_12 == null ||
                CMB_03 == null || CMB_13 == null ||
                CMB_21 == null || !SysPm.bAllInitEnd || bComboBoxOpeModeCancel)
            {
                if (bComboBoxOpeModeCancel)
                {
                    bComboBoxOpeModeCancel = false;
                }
                return;
            }

            // The None/UHF items of both ports and CMB_21's OnDemand item are located by Tag; if
            // any one is missing, nothing is changed at all.
            ComboBoxItem none0 = null;
            ComboBoxItem iUHF0 = null;
            ComboBoxItem none1 = null;
            ComboBoxItem iUHF1 = null;
            ComboBoxItem onDemandC = null;

            GetItem0(ref none0, ref iUHF0);
            GetItem1(ref none1, ref iUHF1);
            foreach (ComboBoxItem c in CMB_21.Items)
            {
                string table = (string)c.Tag;
                if (table == "OnDemand")
                {
                    onDemandC = c;
                    break;
                }
            }
            if (none0 == null || iUHF0 == null || none1 == null || iUHF1 == null || onDemandC == null)
            {
                return;
            }
            // The value is expected to be "Standard" or "Compatibility", the same two strings used
            // for the revert below.
            string cbStr = comboBoxOpeMode.SelectedValue.ToString();

            // The confirm-and-reset path runs only for a real event whose current settings compare
            // false against the candidate mode; internal calls (null sender) apply only the enable
            // rules below.
            if (sender != null && DiffIniAntBaseWithOutOpeMode(cbStr) == false)
            {
                // While loading, the dialog and the reset are skipped, but the chosen mode is
                // still stored in SysPm.ap and pushed to both screens.
                if (!bLoadingChangeFlag)
                {
                    //  check dialog
                    string strText;
                    if (cbStr == "Compatibility")
                    {
                        strText = Properties.Resources.MsgBoxStandardOrCompatiToCompati;
                    }
                    else
                    {
                        strText = Properties.Resources.MsgBoxStandardOrCompatiToStandard;
                    }
                    // The dialog appears only while the control is visible; when it is hidden the
                    // code continues as if Yes had been chosen. On No, the cancel flag is raised
                    // before the selection is reverted, so the event raised by the revert returns
                    // at the guard.
                    if ((this.IsVisible == true) && (cMessageBox.Show(strText, "確認", MessageBoxButton.YesNo) == MessageBoxResult.No))
                    {
                        bComboBoxOpeModeCancel = true;
                        //  back old value.
                        if (cbStr == "Compatibility")
                        {
                            comboBoxOpeMode.SelectedValue = "Standard";
                        }
                        else
                        {
                            comboBoxOpeMode.SelectedValue = "Compatibility";
                        }
                        return;
                    }
                    // bAllInitEnd is cleared during the reset so that any nested handler call
                    // stops at the guard; it is set back to true at the end of this method.
                    SysPm.bAllInitEnd = false;
                    InitAntBase();
                }
                // InitAntBase reinitialises SysPm.ap, so the chosen mode is stored again
                // afterwards; otherwise the reset would not keep the mode the user just picked.
                if (cbStr == "Compatibility")
                {
                    if (SysPm.ap.wOpeMode != EmOpeMode.CompatibilityMode)
                    {
                        SysPm.ap.wOpeMode = EmOpeMode.CompatibilityMode;
                    }
                }
                else
                {
                    if (SysPm.ap.wOpeMode != EmOpeMode.StandardMode)
                    {
                        SysPm.ap.wOpeMode = EmOpeMode.StandardMode;
                    }
                }
                // Pushing SysPm to both the main and wizard UI can set comboBoxOpeMode again; the
                // raised flag makes that nested event return at the guard instead of repeating
                // this whole path.
                bComboBoxOpeModeCancel = true;
                SysPm.Pm2UI_MainAntBase();
                SysPm.Pm2UI_WizardAntBase();
            }

            // Compatibility: UHF cannot be chosen on either port, and a port that had UHF falls
            // back to None. All CMB_21 items are enabled, CMB_03/CMB_13 are disabled and cleared,
            // and the host combo is enabled with RS232C as default when empty.
            if (cbStr == "Compatibility")
            {
                iUHF0.IsEnabled = false;
                iUHF1.IsEnabled = false;
                if (iUHF0.IsSelected == true)
                {
                    none0.IsSelected = true;
                }
                if (iUHF1.IsSelected == true)
                {
                    none1.IsSelected = true;
                }
                CMB_21IsEnabled(true);
                CMB_03.IsEnabled = false;
                CMB_13.IsEnabled = false;
                CMB_03.SelectedItem = null;
                CMB_13.SelectedItem = null;
                comboBoxCompatibilityHost.IsEnabled = true;
                if (comboBoxCompatibilityHost.SelectedValue == null)
                {
                    comboBoxCompatibilityHost.SelectedValue = "RS232C"; // default=RS232C
                }
            }
            else
            {
                // Standard: UHF is allowed again and the compatibility host combo is disabled and
                // cleared. CMB_21 is forced to OnDemand and its other items are disabled, and the
                // antenna mode combos are enabled.
                iUHF0.IsEnabled = true;
                iUHF1.IsEnabled = true;
                comboBoxCompatibilityHost.IsEnabled = false;
                comboBoxCompatibilityHost.SelectedItem = null;
                onDemandC.IsSelected = true;
                CMB_21IsEnabled(false);
                CMB_03.IsEnabled = true;
                CMB_13.IsEnabled = true;
            }
            //common(Standard or Compatibility)
            CMB_01_SelectionChanged_Base(iUHF0, iUHF1);
            // Both port handlers and both mode handlers are rerun with the items already found, so
            // that CMB_02/CMB_12, CMB_03/CMB_13, CMB_04/CMB_14 and the other pages' tabs follow
            // the new mode. SetAntenaMode may reselect a value in a CMB_03 or CMB_13 that was
            // cleared above. Because those combos are disabled in Compatibility mode, the mode
            // handlers still disable and clear CMB_04/CMB_14.
            CMB_11_SelectionChanged_Base(iUHF0, iUHF1);
            CMB_03_SelectionChanged(null, null);
            CMB_13_SelectionChanged(null, null);

            // The adjusted selections are written back for whichever screen is active, so SysPm.ap
            // matches what is shown.
            if (!SysPm.bMainMenu)
            {
                SysPm.UI2pm_WizardAntBase();
            }
            else
            {
                SysPm.UI2pm_MainAntBase();
            }
            // Both flags are restored even when the confirm path did not run; this clears a cancel
            // flag that no nested event consumed.
            bComboBoxOpeModeCancel = false;
            SysPm.bAllInitEnd = true;
        }

        /// <summary>
        /// Sets which antenna modes one port may use. strSelAnt is this port's connection, OtherAnt
        /// is the other port's connection, and CMB_03or13 is this port's mode combo. UHF-Micro is
        /// allowed only when one port is UHF and the other is Micro. A connection value other than
        /// UHF, Micro or None leaves the combo untouched.
        /// </summary>
        private void SetAntenaMode(string strSelAnt, string OtherAnt, ComboBox CMB_03or13)
        {
            // Set only from the UHF-Micro item, when that item is disabled while selected, so that
            // the selection is moved off it after the loop.
            bool otherUHF = false;

            // UHF port: the Micro mode is disabled and UHFC becomes the default. Example: port 0
            // UHF and port 1 Micro enables UHF-Micro on CMB_03; if port 1 then changes to None,
            // UHF-Micro is disabled there and, if it was selected, CMB_03 reverts to UHFC.
            if (strSelAnt == "UHF")
            {
                if (CMB_03or13.SelectedItem == null)
                {
                    CMB_03or13.SelectedValue = "UHFC"; // default="UHFC"
                }
                foreach (ComboBoxItem item in CMB_03or13.Items)
                {
                    string opeMode = (string)item.Tag;
                    if (opeMode == "Micro")
                    {
                        item.IsEnabled = false;
                    }
                    else if (opeMode == "UHF-Micro")
                    {
                        if (OtherAnt == "Micro")
                        {
                            item.IsEnabled = true;
                        }
                        else
                        {
                            item.IsEnabled = false;
                            otherUHF = item.IsSelected;
                        }
                    }
                    else
                    {
                        item.IsEnabled = true;
                    }
                }
                if (CMB_03or13.SelectedValue.ToString() == "Micro" || otherUHF == true)
                {
                    CMB_03or13.SelectedValue = "UHFC";
                }
            }
            else if (strSelAnt == "Micro")
            {
                // Micro port: UHFC and UHFD are disabled, Micro is the default, and a selection
                // left on UHFC, UHFD or a disallowed UHF-Micro is moved to Micro.
                if (CMB_03or13.SelectedItem == null)
                {
                    CMB_03or13.SelectedValue = "Micro"; // default="micro"
                }
                foreach (ComboBoxItem item in CMB_03or13.Items)
                {
                    string opeMode = (string)item.Tag;
                    if (opeMode == "UHFC")
                    {
                        item.IsEnabled = false;
                    }
                    else if (opeMode == "UHFD")
                    {
                        item.IsEnabled = false;
                    }
                    else if (opeMode == "UHF-Micro")
                    {
                        if (OtherAnt == "UHF")
                        {
                            item.IsEnabled = true;
                        }
                        else
                        {
                            item.IsEnabled = false;
                            otherUHF = item.IsSelected;
                        }
                    }
                    else
                    {
                        item.IsEnabled = true;
                    }
                }
                string a = CMB_03or13.SelectedValue.ToString();
                if (a == "UHFC" || a == "UHFD" || otherUHF == true)
                {
                    CMB_03or13.SelectedValue = "Micro";
                }
            }
            else if (strSelAnt == "None")
            {
                // Port with no antenna: only Micro stays enabled and it is always selected,
                // whatever was chosen before.
                foreach (ComboBoxItem item in CMB_03or13.Items)
                {
                    string opeMode = (string)item.Tag;
                    if (opeMode == "Micro")
                    {
                        item.IsEnabled = true;
                    }
                    else
                    {
                        item.IsEnabled = false;
                    }
                }
                CMB_03or13.SelectedValue = "Micro";
            }
        }

        private void SetOtherTab(ComboBoxItem iUHF0, ComboBoxItem iUHF1)
        {
            // Port0Ant comes from the main menu or the wizard depending on SysPm.bMainMenu, while
            // Port0MicroAnt is always taken from the main-menu page.
            UserControl_Antenna Port0Ant;
            UserControl_MicroUHFCompatible Port0MicroAnt;

            if (SysPm.bMainMenu)
            {
                Port0Ant = SysPm.mainWin.page_MainMenu.CTL_AntennaSettings.CTL_AntennaSetting2;
            }
            else
            {
                Port0Ant = SysPm.mainWin.page_ConnectMenu.CTL_InitialSetting.WizardAntUHF;
            }
            Port0MicroAnt = SysPm.mainWin.page_MainMenu.CTL_AntennaSettings.CTL_AntennaSetting3;

            // Every panel, tab and group box is re-enabled first, so each call starts from a fully
            // enabled state and only the rules below narrow it.
            Port0Ant.GBX_ALL.IsEnabled = true;
            Port0MicroAnt.GBX_ALL.IsEnabled = true;

            Port0Ant.TabPort0.IsEnabled = true;
            Port0Ant.TabPort1.IsEnabled = true;
            Port0MicroAnt.groupBox1.IsEnabled = true;
            Port0MicroAnt.groupBox2.IsEnabled = true;

            // In Compatibility mode both antenna pages are disabled completely, whatever the ports
            // are set to.
            if (comboBoxOpeMode.SelectedValue.ToString() == "Compatibility")
            {
                Port0Ant.GBX_ALL.IsEnabled = false;
                Port0MicroAnt.GBX_ALL.IsEnabled = false;
                return;
            }
            // Handlers that pass null get the UHF items looked up here; the one-argument overloads
            // throw away the None items.
            if (iUHF0 == null)
            {
                GetItem0(ref iUHF0);
            }
            if (iUHF1 == null)
            {
                GetItem1(ref iUHF1);
            }
            // UHFD on a port (read from CMB_03/CMB_13, which may be empty) decides whether the
            // micro-antenna group for that port is usable.
            bool blUHFD0 = false;
            bool blUHFD1 = false;
            if (CMB_03.SelectedItem != null)
            {
                if (CMB_03.SelectedValue.ToString() == "UHFD")
                {
                    blUHFD0 = true;
                }
            }
            if (CMB_13.SelectedItem != null)
            {
                if (CMB_13.SelectedValue.ToString() == "UHFD")
                {
                    blUHFD1 = true;
                }
            }

            // Rule: groupBox1 is disabled when port 0 has no UHF or is UHFD, groupBox2 follows the
            // same rule for port 1, and the whole micro panel is disabled when both are. When
            // neither port has UHF, both pages are disabled; when only one does, the other port's
            // UHF tab is disabled and the UHF port's tab is selected.
            if (iUHF0.IsSelected == false)      //port0=UHFなしの場合
            {
                if (iUHF1.IsSelected == false)  //port1=UHFなしの場合
                {
                    Port0Ant.GBX_ALL.IsEnabled = false;
                    Port0MicroAnt.GBX_ALL.IsEnabled = false;
                    return;                     //アンテナベースが両方とも無効となる為、即アンテナベースのタブ設定へ戻る
                }

                //  tab setting for UHF - Antenna
                Port0Ant.GBX_ALL.IsEnabled = true;
                Port0Ant.TabPort0.IsEnabled = false;
                Port0Ant.TabPort1.IsSelected = true;
                //  tab setting for Micro antenna
                if (blUHFD1 == true)
                {
                    Port0MicroAnt.GBX_ALL.IsEnabled = false;
                }
                else
                {
                    Port0MicroAnt.GBX_ALL.IsEnabled = true;
                    Port0MicroAnt.groupBox1.IsEnabled = false;
                }
            }
            else if (iUHF1.IsSelected == false)     //port1=UHFなしの場合
            {
                //  tab setting for UHF - Antenna
                Port0Ant.GBX_ALL.IsEnabled = true;
                Port0Ant.TabPort1.IsEnabled = false;
                Port0Ant.TabPort0.IsSelected = true;
                //  tab setting for Micro antenna
                if (blUHFD0 == true)
                {
                    Port0MicroAnt.GBX_ALL.IsEnabled = false;
                }
                else
                {
                    Port0MicroAnt.GBX_ALL.IsEnabled = true;
                    Port0MicroAnt.groupBox2.IsEnabled = false;
                }
            }
            else            //両方ともUHF接続の設定時
            {
                //  tab setting for UHF - Antenna
                Port0Ant.GBX_ALL.IsEnabled = true;
                //  tab setting for Micro antenna
                Port0MicroAnt.GBX_ALL.IsEnabled = true;
                if (blUHFD0 == true)                    //port0=UHF拡張機能接続の場合
                {
                    if (blUHFD1 == true)                //port0=UHF-convergence、port1=UHF-convergence
                    {
                        Port0MicroAnt.GBX_ALL.IsEnabled = false;
                    }
                    else
                    {
                        Port0MicroAnt.groupBox1.IsEnabled = false;      // port0=UHF-convergence, port1=UHF
                    }
                }
                else if (blUHFD1 == true)               // port1=UHF拡張機能接続の場合 port0=UHF, port1=UHF-convergence
                {
                    Port0MicroAnt.groupBox2.IsEnabled = false;
                }
            }
        }

        private void CMB_01_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CMB_01_SelectionChanged_Base(null, null);
        }
        /// <summary>
        /// Rules for port 0's connection. CMB_02 is forced to its Disable item, and its Enable item
        /// is disabled, when the port is None or UHF. SetAntenaMode is then applied to both mode
        /// combos, because each port's UHF-Micro choice depends on the other port, and finally the
        /// other pages' tabs are refreshed.
        /// </summary>
        private void CMB_01_SelectionChanged_Base(ComboBoxItem iUHF0, ComboBoxItem iUHF1)
        {
            //Port2 Tab
            if (CMB_02 == null)
            {
                return;
            }
            ComboBoxItem none = null;
            ComboBoxItem conection_e = null;
            foreach (ComboBoxItem item in CMB_02.Items)
            {
                string str = (string)item.Tag;
                if (str == "Disable")
                {
                    none = item;
                }
                else if (str == "Enable")
                {
                    conection_e = item;
                }
            }
            if (none == null || conection_e == null)
            {
                return;
            }
            // CMB_01 and CMB_11 start with a selection in the XAML, so SelectedValue is never null.
            string antcon = CMB_01.SelectedValue.ToString();
            // CMB_02.IsEnabled is only ever set to true here, so Disable is enforced by item
            // selection and by disabling Enable, not by disabling the combo.
            if (antcon == "None" || antcon == "UHF")
            {
                none.IsSelected = true;
                conection_e.IsEnabled = false;
            }
            else
            {
                CMB_02.IsEnabled = true;
                conection_e.IsEnabled = true;
            }

            // The other port's connection is needed so that SetAntenaMode can decide whether
            // UHF-Micro is allowed on each side.
            string otherAntCon = CMB_11.SelectedValue.ToString();
            //UHF-Microの許可をチェック
            SetAntenaMode(antcon, otherAntCon, CMB_03);
            // Port 1 is updated as well, with the two arguments swapped, because a change on port
            // 0 can allow or forbid UHF-Micro on port 1.
            SetAntenaMode(otherAntCon, antcon, CMB_13);
            SetOtherTab(iUHF0, iUHF1);
        }

        private void CMB_11_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CMB_11_SelectionChanged_Base(null, null);
        }

        private void CMB_11_SelectionChanged_Base(ComboBoxItem iUHF0, ComboBoxItem iUHF1)
        {
            //Port2 Tab
            if (CMB_12 == null)
            {
                return;
            }
            ComboBoxItem none = null;
            ComboBoxItem conection_e = null;
            foreach (ComboBoxItem item in CMB_12.Items)
            {
                string str = (string)item.Tag;
                if (str == "Disable")
                {
                    none = item;
                }
                else if (str == "Enable")
                {
                    conection_e = item;
                }
            }
            if (none == null || conection_e == null)
            {
                return;
            }
            // Mirror of CMB_01_SelectionChanged_Base for port 1: CMB_12 replaces CMB_02, and the
            // two SetAntenaMode calls update CMB_13 first and then CMB_03.
            string antcon = CMB_11.SelectedValue.ToString();
            if (antcon == "None" || antcon == "UHF")
            {
                none.IsSelected = true;
                conection_e.IsEnabled = false;
            }
            else
            {
                CMB_12.IsEnabled = true;
                conection_e.IsEnabled = true;
            }

            string otherAntCon = CMB_01.SelectedValue.ToString();

            SetAntenaMode(antcon, otherAntCon, CMB_13);
            SetAntenaMode(otherAntCon, antcon, CMB_03);
            SetOtherTab(iUHF0, iUHF1);
        }

        /// <summary>
        /// UHF-Micro is a joint mode, so CMB_13 is set to UHF-Micro whenever CMB_03 selects it.
        /// When CMB_03 leaves it, a CMB_13 still on UHF-Micro reverts to UHFC or Micro according to
        /// CMB_11. Example: CMB_03 moves to UHFD with CMB_11 "Micro", so CMB_13 becomes Micro,
        /// CMB_04 is enabled and defaults to EthPort0.
        /// </summary>
        private void CMB_03_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CMB_04 == null)
            {
                return;
            }
            string mode0 = "";
            if (CMB_03.SelectedValue != null)
            {
                mode0 = CMB_03.SelectedValue.ToString();
                if (mode0 == "UHF-Micro")
                {
                    CMB_13.SelectedValue = "UHF-Micro";
                }
                else if (CMB_13.SelectedValue != null)
                {
                    if (CMB_13.SelectedValue.ToString() == "UHF-Micro")
                    {
                        if (CMB_11.SelectedValue.ToString() == "UHF")
                        {
                            CMB_13.SelectedValue = "UHFC";
                        }
                        else if (CMB_11.SelectedValue.ToString() == "Micro")
                        {
                            CMB_13.SelectedValue = "Micro";
                        }
                    }
                }
            }
            // CMB_04 is usable only for UHFD on an enabled CMB_03; otherwise it is disabled and
            // cleared, which is what happens in Compatibility mode, where CMB_03 is disabled.
            if (mode0 == "UHFD" && CMB_03.IsEnabled == true)
            {
                CMB_04.IsEnabled = true;
                if (CMB_04.SelectedValue == null)
                {
                    CMB_04.SelectedValue = "EthPort0"; //default=CMB_04Port0
                }
            }
            else
            {
                CMB_04.IsEnabled = false;
                CMB_04.SelectedItem = null;
            }

            SetOtherTab(null, null);
        }

        /// <summary>
        /// Mirror of CMB_03_SelectionChanged for port 1: CMB_13 drives CMB_03 through the UHF-Micro
        /// pairing, CMB_01 decides the fallback, and CMB_14 defaults to EthPort1.
        /// </summary>
        private void CMB_13_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CMB_14 == null)
            {
                return;
            }
            string mode1 = "";
            if (CMB_13.SelectedValue != null)
            {
                mode1 = CMB_13.SelectedValue.ToString();
                if (mode1 == "UHF-Micro")
                {
                    CMB_03.SelectedValue = "UHF-Micro";
                }
                else if (CMB_03.SelectedValue != null)
                {
                    if (CMB_03.SelectedValue.ToString() == "UHF-Micro")
                    {
                        if (CMB_01.SelectedValue.ToString() == "UHF")
                        {
                            CMB_03.SelectedValue = "UHFC";
                        }
                        else if (CMB_01.SelectedValue.ToString() == "Micro")
                        {
                            CMB_03.SelectedValue = "Micro";
                        }
                    }
                }
            }
            if (mode1 == "UHFD" && CMB_13.IsEnabled == true)
            {
                CMB_14.IsEnabled = true;
                if (CMB_14.SelectedValue == null)
                {
                    CMB_14.SelectedValue = "EthPort1"; //default=CMB_14Port1
                }
            }
            else
            {
                CMB_14.IsEnabled = false;
                CMB_14.SelectedItem = null;
            }
            SetOtherTab(null, null);
        }

        // Detect Loading or user setting. true=loading, false=user setting
        public static void SetLoadingChangeFlag(bool flg)
        {
            bLoadingChangeFlag = flg;
        }

        /// <summary>
        /// Reads every setting from the device into SysPm. A result of one character or less is
        /// treated as an error and leaves the UI untouched.
        /// </summary>
        private async void buttonRead_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,The read button was pressed to retrieve the AntennaBase settings from the device.");

            //  read
            string rcvData = await SysPm.ReadSettingFromDevice(true, EmRDC.ALL, "");
            if (rcvData.Length <= 1)
            {
                return; //error
            }

            //  Updated UI settings with settings read from device.
            bLoadingChangeFlag = true;
            // The shared loading flag is raised while all settings are pushed to the UI, so the
            // resulting mode change neither asks for confirmation nor resets the parameters.
            SysPm.Pm2UI_Main();
            bLoadingChangeFlag = false;

            // After a successful read, SysPm.ap is deep-copied into SysPm.bkap.
            SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);
        }

        /// <summary>
        /// The UI is copied into SysPm before writing, so the device receives what is on screen
        /// rather than the last loaded values.
        /// </summary>
        private async void buttonWrite_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,The AntennaBase settings were written to the device after pressing the write button.");

            //  Update internal data with settings in UI
            SysPm.UI2pm_MainAntBase();

            //  write
            int ret = await AntBaseWrite(true);
            // SysPm.ap is copied to SysPm.bkap only when the write returns 0; any other result
            // leaves SysPm.bkap unchanged.
            if (ret == 0)
            {
                SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);
            }
        }

        /// <summary>
        /// Writes only the BASE group; bMsg is passed through to SysPm.WriteSettingToDevice, and
        /// its integer result is returned unchanged.
        /// </summary>
        public async Task<int> AntBaseWrite(bool bMsg)
        {
            return await SysPm.WriteSettingToDevice(bMsg, EmWRC.BASE, "", "");
        }

        /// <summary>
        /// Each time the control loads, the SysPm values are pushed into the UI of whichever screen
        /// is active; the loading flag is not raised here.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            if (!SysPm.bMainMenu)
            {
                SysPm.Pm2UI_WizardAntBase();
            }
            else
            {
                SysPm.Pm2UI_MainAntBase();
            }
        }

        /// <summary>
        /// Limits the host-communication pages according to CMB_21. The host controls come from the
        /// main menu or the wizard, the same way SetOtherTab chooses.
        /// </summary>
        private void SetHostTab()
        {
            UserControl_RS232C Host0RS232C;
            UserControl_RS422 Host1RS422;

            if (SysPm.bMainMenu)
            {
                Host0RS232C = SysPm.mainWin.page_MainMenu.CTL_HostCommSettings.CTL_HostSetting1;
                Host1RS422 = SysPm.mainWin.page_MainMenu.CTL_HostCommSettings.CTL_HostSetting2;
            }
            else
            {
                Host0RS232C = SysPm.mainWin.page_ConnectMenu.CTL_InitialSetting.WizardRS232C;
                Host1RS422 = SysPm.mainWin.page_ConnectMenu.CTL_InitialSetting.WizardRS422;
            }

            // OnDemand enables every baud-rate item on both host pages.
            if (CMB_21.SelectedValue.ToString() == "OnDemand")
            {
                foreach (ComboBoxItem item in Host0RS232C.comboBox5.Items)
                {
                    item.IsEnabled = true;
                }
                foreach (ComboBoxItem item in Host1RS422.comboBox5.Items)
                {
                    item.IsEnabled = true;
                }
            }
            else
            {
                // For other values, RS232C rates from 38400 to 230400 and RS422 rates from 38400
                // to 921600 are disabled, and a selected disabled rate falls back to 19200 when
                // that item exists. Only RS422's remaining items are re-enabled; RS232C's other
                // items are not touched.
                ComboBoxItem item19200 = null;
                foreach (ComboBoxItem item in Host0RS232C.comboBox5.Items)
                {
                    if ((string)item.Tag == "19200")
                    {
                        item19200 = item;
                    }
                }
                foreach (ComboBoxItem item in Host0RS232C.comboBox5.Items)
                {
                    string tag = (string)item.Tag;
                    if (tag == "38400" || tag == "57600" || tag == "115200" || tag == "230400")
                    {
                        item.IsEnabled = false;
                        if (item.IsSelected && item19200 != null)
                        {
                            item19200.IsSelected = true;
                        }
                    }
                }
                item19200 = null;
                foreach (ComboBoxItem item in Host1RS422.comboBox5.Items)
                {
                    if ((string)item.Tag == "19200")
                    {
                        item19200 = item;
                    }
                }
                foreach (ComboBoxItem item in Host1RS422.comboBox5.Items)
                {
                    string tag = (string)item.Tag;
                    if (tag == "38400" || tag == "57600" || tag == "115200" || tag == "230400" || tag == "460800" || tag == "921600")
                    {
                        item.IsEnabled = false;
                        if (item.IsSelected && item19200 != null)
                        {
                            item19200.IsSelected = true;
                        }
                    }
                    else
                    {
                        item.IsEnabled = true;
                    }
                }
            }
            // AntennaScan fixes RS422 comboBox2, comboBox3 and comboBox4 to the items tagged "8",
            // "1" and "1", disables the tags listed beside them, and allows only 19200 in
            // comboBox5.
            if (CMB_21.SelectedValue.ToString() == "AntennaScan")
            {
                foreach (ComboBoxItem item in Host1RS422.comboBox2.Items)
                {
                    string tag = (string)item.Tag;
                    switch (tag)
                    {
                        case "8":
                            Host1RS422.comboBox2.SelectedItem = item;
                            break;
                        case "7":
                            item.IsEnabled = false;
                            break;
                    }
                }
                foreach (ComboBoxItem item in Host1RS422.comboBox3.Items)
                {
                    string tag = (string)item.Tag;
                    switch (tag)
                    {
                        case "1":
                            Host1RS422.comboBox3.SelectedItem = item;
                            break;
                        case "0":
                        case "2":
                            item.IsEnabled = false;
                            break;
                    }
                }
                foreach (ComboBoxItem item in Host1RS422.comboBox4.Items)
                {
                    string tag = (string)item.Tag;
                    switch (tag)
                    {
                        case "1":
                            Host1RS422.comboBox4.SelectedItem = item;
                            break;
                        case "2":
                            item.IsEnabled = false;
                            break;
                    }
                }
                // Example: AntennaScan with RS422 at 115200. The block above disables 115200 and
                // selects 19200, and this loop then disables every item except 19200 and selects
                // 19200 again.
                foreach (ComboBoxItem item in Host1RS422.comboBox5.Items)
                {
                    if ((string)item.Tag != "19200")
                    {
                        item.IsEnabled = false;
                    }
                    else
                    {
                        Host1RS422.comboBox5.SelectedItem = item;
                    }
                }
            }
            else
            {
                // Leaving AntennaScan re-enables comboBox2 to comboBox4; comboBox5 was already
                // handled by the baud-rate block above.
                foreach (ComboBoxItem item in Host1RS422.comboBox2.Items)
                {
                    item.IsEnabled = true;
                }
                foreach (ComboBoxItem item in Host1RS422.comboBox3.Items)
                {
                    item.IsEnabled = true;
                }
                foreach (ComboBoxItem item in Host1RS422.comboBox4.Items)
                {
                    item.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Runs only while the control is visible. AntennaScan also disables the RS422 entry of
        /// comboBoxCompatibilityHost and moves an empty or RS422 selection to RS232C; any other
        /// value re-enables every entry.
        /// </summary>
        private void CMB_21_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsVisible)
            {
                SetHostTab();
                if (this.CMB_21.SelectedValue.ToString() == "AntennaScan")
                {
                    if (comboBoxCompatibilityHost.SelectedItem == null)
                    {
                        comboBoxCompatibilityHost.SelectedValue = "RS232C";
                    }
                    foreach (ComboBoxItem item in comboBoxCompatibilityHost.Items)
                    {
                        string tag = (string)item.Tag;
                        if (tag == "RS422")
                        {
                            item.IsEnabled = false;
                        }
                    }
                    if(comboBoxCompatibilityHost.SelectedValue.ToString()== "RS422")
                    {
                        comboBoxCompatibilityHost.SelectedValue = "RS232C";
                    }
                }
                else
                {
                    foreach (ComboBoxItem item in comboBoxCompatibilityHost.Items)
                    {
                        item.IsEnabled = true;
                    }
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
