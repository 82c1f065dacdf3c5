/*
 * Holds shared static state for the partial class SysPm and the routines that move settings
 * between the WPF screens and the AppInfo object ap, keep the window title and main-menu tabs in
 * step with the connection state, and check pasted text. UI2pm_Main and UI2pm_Init run per-area
 * routines in a fixed order and end with UI2pm_MainOther or UI2pm_WizardOther, which copy the date
 * and password controls between the main-menu page and the initial-setting wizard in opposite
 * directions. UI4Connect and UI4Disconnect set the title from NowIF, then call UIMainMenuUpdate,
 * which reloads only the selected tab and only while bMainMenu is true. mainWin must be assigned
 * before any UI routine here runs, since every one reads controls through it.
 */
using DS60MUApp.CTL_Setting;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Xml.Serialization;

namespace DS60MUApp
{
    partial class SysPm
    {
        /*---------------------*/
        /*                     */
        /* システムメイン 		   */
        /*                     */
        /*---------------------*/
        public static string strVerTags = "";
        public static bool bDmyEnable = false;
        public static bool bDBGLog = false;
        public static bool bNoLogKeepAlive = false;
        public static bool bAllInitEnd = false;
        /// <summary>
        /// Main window whose pages and controls every UI routine in this file reaches through; it
        /// starts null.
        /// </summary>
        public static MainWindow mainWin;
        public static bool bExtentionMode = false;
        /// <summary>
        /// Gate for UIMainMenuUpdate: while false, connect and disconnect only change the title and
        /// buttons, and no tab is reloaded.
        /// </summary>
        public static bool bMainMenu = false;
        /// <summary>
        /// Interface type that UI4Connect reads to pick the title suffix; with None it leaves the
        /// title and TitleConnect unchanged.
        /// </summary>
        public static EmConnect NowIF = EmConnect.None;
        public static int NowStationNo = 0;
        public static bool bOpened = false;
        /// <summary>
        /// Connection flag that chooses the branch in UIMainMenuUpdate; UI4Connect sets it to true
        /// if it finds it false.
        /// </summary>
        public static bool bConnected = false;
        public static byte[] USBComList = new byte[50];
        public static byte[] ComList = new byte[50];
        public static int MaxUSBCom = 0;
        public static int MaxCom = 0;
        public static string sLastComNo232c = "";
        public static string sLastComNo422 = "";
        public static bool bWriteToDeviceInit = false;
        public static bool bWriteToDeviceMain = false;
        public static string strMainTitle = "";
        public static bool bSchResult = false;
        private static bool bReqDeviceReboot = false;
        private static bool bReqDeviceInit = false;
        private static bool bRebooting = false;
        /// <summary>
        /// Settings object that the UI2pm routines write into; UI4Connect also reads its IP address
        /// fields for the title.
        /// </summary>
        public static AppInfo ap = null;
        public static AppInfo orig = null;
        public static AppInfo rap = null;
        public static AppInfo bkap = null;
        public static string APP_INFO_XML = "";
        public static string DummyXML = "";
        public static bool TabFlg = false;
        public static EmANTCN rbANTCN0_Sts = EmANTCN.NoConnection;
        public static EmANTCN rbANTCN1_Sts = EmANTCN.NoConnection;
        public static Log.LogCS log = new Log.LogCS();
        /// <summary>
        /// The three directory fields all start at the user's Personal (Documents) folder.
        /// </summary>
        public static string LastSaveDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        public static string LastSelectDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        public static string DefaultDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// Reads the main menu's other settings into ap, then pushes the main menu's date and
        /// password controls into the wizard so both screens match. int.Parse throws
        /// FormatException if a combo value is not numeric, and a null SelectedValue throws on
        /// ToString.
        /// </summary>
        public static void UI2pm_MainOther()
        {
            string str;

            str = mainWin.page_MainMenu.CTL_OtherSettings.CTL_OtherSetting1.comboBoxTime.SelectedValue.ToString();
            ap.wCommandByteTimeout = int.Parse(str);

            UserControl_TRGRUNActivate rbOtherSetting3 = mainWin.page_MainMenu.CTL_OtherSettings.CTL_OtherSetting2;
            str = rbOtherSetting3.comboBoxTRG0use.SelectedValue.ToString();
            // Any nonzero value counts as active: "1" gives true, "0" gives false.
            ap.wbTrg0Active = int.Parse(str) != 0;
            str = rbOtherSetting3.comboBoxTRG1use.SelectedValue.ToString();
            ap.wbTrg1Active = int.Parse(str) != 0;
            str = rbOtherSetting3.comboBoxRUN.SelectedValue.ToString();
            ap.wbRunActive = int.Parse(str) != 0;

            // Direction here is main menu to wizard: mCTL3 is the source and wCTL3 the
            // destination.
            UserControl_Dates wCTL3 = mainWin.page_ConnectMenu.CTL_InitialSetting.WizardDates;
            UserControl_Dates mCTL3 = mainWin.page_MainMenu.CTL_OtherSettings.CTL_OtherSetting4;
            wCTL3.comboBoxY.SelectedValue = mCTL3.comboBoxY.SelectedValue;
            wCTL3.comboBoxM.SelectedValue = mCTL3.comboBoxM.SelectedValue;
            wCTL3.comboBoxD.SelectedValue = mCTL3.comboBoxD.SelectedValue;
            wCTL3.comboBoxH.SelectedValue = mCTL3.comboBoxH.SelectedValue;
            wCTL3.comboBoxm.SelectedValue = mCTL3.comboBoxm.SelectedValue;
            wCTL3.comboBoxS.SelectedValue = mCTL3.comboBoxS.SelectedValue;
            wCTL3.RBTN_1.IsChecked = mCTL3.RBTN_1.IsChecked;
            wCTL3.RBTN_2.IsChecked = mCTL3.RBTN_2.IsChecked;

            UserControl_Password wCTL4 = mainWin.page_ConnectMenu.CTL_InitialSetting.WizardPassword;
            UserControl_Password mCTL4 = mainWin.page_MainMenu.CTL_HostCommSettings.CTL_OtherSetting5;
            wCTL4.comboBoxPWEnable.SelectedValue = mCTL4.comboBoxPWEnable.SelectedValue;
            wCTL4.checkBox.IsChecked = mCTL4.checkBox.IsChecked;
            wCTL4.pwBox1.Password = mCTL4.pwBox1.Password;
            wCTL4.pwBox2.Password = mCTL4.pwBox2.Password;
            wCTL4.textBox1.Text = mCTL4.textBox1.Text;
            wCTL4.textBox2.Text = mCTL4.textBox2.Text;
            wCTL4.comboBoxPWEnable.SelectedValue = mCTL4.comboBoxPWEnable.SelectedValue;
            str = mCTL4.comboBoxPWEnable.SelectedValue.ToString();
            // The comparison is exact and case-sensitive; "Disabled" or any other value makes the
            // password flag false.
            if (str == "Enabled")
            {
                // 動作パスワード許可Enabled
                ap.wbPasswordEnabled = true;
            }
            else
            {
                // 動作パスワード許可Disabled
                ap.wbPasswordEnabled = false;
            }
        }

        /// <summary>
        /// Copies the same date and password controls in the opposite direction, from the wizard
        /// into the main menu. Here mCTL3/mCTL4 are the wizard controls and wCTL3/wCTL4 the
        /// main-menu ones. Unlike UI2pm_MainOther, it does not touch the timeout or trigger fields
        /// of ap.
        /// </summary>
        public static void UI2pm_WizardOther()
        {
            UserControl_Dates mCTL3 = mainWin.page_ConnectMenu.CTL_InitialSetting.WizardDates;
            UserControl_Dates wCTL3 = mainWin.page_MainMenu.CTL_OtherSettings.CTL_OtherSetting4;
            wCTL3.comboBoxY.SelectedValue = mCTL3.comboBoxY.SelectedValue;
            wCTL3.comboBoxM.SelectedValue = mCTL3.comboBoxM.SelectedValue;
            wCTL3.comboBoxD.SelectedValue = mCTL3.comboBoxD.SelectedValue;
            wCTL3.comboBoxH.SelectedValue = mCTL3.comboBoxH.SelectedValue;
            wCTL3.comboBoxm.SelectedValue = mCTL3.comboBoxm.SelectedValue;
            wCTL3.comboBoxS.SelectedValue = mCTL3.comboBoxS.SelectedValue;
            wCTL3.RBTN_1.IsChecked = mCTL3.RBTN_1.IsChecked;
            wCTL3.RBTN_2.IsChecked = mCTL3.RBTN_2.IsChecked;

            UserControl_Password mCTL4 = mainWin.page_ConnectMenu.CTL_InitialSetting.WizardPassword;
            UserControl_Password wCTL4 = mainWin.page_MainMenu.CTL_HostCommSettings.CTL_OtherSetting5;
            wCTL4.comboBoxPWEnable.SelectedValue = mCTL4.comboBoxPWEnable.SelectedValue;
            wCTL4.checkBox.IsChecked = mCTL4.checkBox.IsChecked;
            wCTL4.pwBox1.Password = mCTL4.pwBox1.Password;
            wCTL4.pwBox2.Password = mCTL4.pwBox2.Password;
            wCTL4.textBox1.Text = mCTL4.textBox1.Text;
            wCTL4.textBox2.Text = mCTL4.textBox2.Text;
            wCTL4.comboBoxPWEnable.SelectedValue = mCTL4.comboBoxPWEnable.SelectedValue;
            // Reads the destination combo after the copy, so the flag follows the value just taken
            // from the wizard.
            if (wCTL4.comboBoxPWEnable.SelectedValue.ToString() == "Enabled")
            {
                // 動作パスワード許可Enabled
                ap.wbPasswordEnabled = true;
            }
            else
            {
                // 動作パスワード許可Disabled
                ap.wbPasswordEnabled = false;
            }
        }

        // 主な設定画面表示状態(BaseBand A)
        public static void UI2pm_Main()
        {
            // ベースバンドA
            UI2pm_MainAntBase();
            // UHF-RFID
            UI2pm_MainAntUHF();
            // 設定アンテナ条件
            UI2pm_AntCompati();
            // RS232C
            UI2pm_MainRS232C();
            // RS422
            UI2pm_MainRS422();
            // Ethernet
            UI2pm_MainEthernet();
            // その他設定
            UI2pm_MainOther();
        }
        // 初期設定画面表示状態(BaseBand A)
        public static void UI2pm_Init()
        {
            // ベースバンドA
            UI2pm_WizardAntBase();
            // UHF-RFID
            UI2pm_WizardAntUHF();
            // RS232C
            UI2pm_WizardRS232C();
            // RS422
            UI2pm_WizardRS422();
            // Ethernet
            UI2pm_WizardEthernet();
            // その他設定
            UI2pm_WizardOther();
        }

        /// <summary>
        /// Disables the connect-menu button, the main tab control, and the Others sub-tab control;
        /// UIEnableMaintenance re-enables the same three.
        /// </summary>
        public static void UIDisableMaintenance()
        {
            mainWin.page_MainMenu.BTN_ShowConnectMenu.IsEnabled = false;
            mainWin.page_MainMenu.TabCTL_MainMenu.IsEnabled = false;
            mainWin.page_MainMenu.CTL_Others.TabCTL_Others.IsEnabled = false;
        }
        public static void UIEnableMaintenance()
        {
            mainWin.page_MainMenu.BTN_ShowConnectMenu.IsEnabled = true;
            mainWin.page_MainMenu.TabCTL_MainMenu.IsEnabled = true;
            mainWin.page_MainMenu.CTL_Others.TabCTL_Others.IsEnabled = true;
        }
        /// <summary>
        /// Unlike UIDisableMaintenance, this leaves the Others sub-tab control enabled;
        /// UIEnableMain restores only these two controls.
        /// </summary>
        public static void UIDisableMain()
        {
            mainWin.page_MainMenu.BTN_ShowConnectMenu.IsEnabled = false;
            mainWin.page_MainMenu.TabCTL_MainMenu.IsEnabled = false;
        }
        public static void UIEnableMain()
        {
            mainWin.page_MainMenu.BTN_ShowConnectMenu.IsEnabled = true;
            mainWin.page_MainMenu.TabCTL_MainMenu.IsEnabled = true;
        }
        /// <summary>
        /// Strips the icon and the minimize and maximize buttons from a WPF window.
        /// WindowInteropHelper.Handle is zero until the window's native window exists, so this must
        /// run after that point to have any effect.
        /// </summary>
        public static void InitializeDialogWindow(Window win)
        {
            IntPtr handle = new WindowInteropHelper(win).Handle;

            // アイコンをなしにする
            SendMessage(handle, WM_SETICON, new IntPtr(0), IntPtr.Zero);
            // WM_SETICON with wParam 0 sets the small icon and 1 the big icon; a zero lParam
            // clears each.
            SendMessage(handle, WM_SETICON, new IntPtr(1), IntPtr.Zero);

            // The style is read, masked, and written back, so every other style bit is kept.
            int ws = GetWindowLong(handle, GWL_STYLE);
            ws &= ~0x00020000;  // WS_MINIMIZEBOX
            ws &= ~0x00010000;  // WS_MAXIMIZEBOX
            SetWindowLong(handle, GWL_STYLE, ws);
        }

        /**
        * @brief UIで表示している通信の種類を一時保存
        */
        private static EmConnect TitleConnect = EmConnect.None;
        /// <summary>
        /// Returns the connection type last shown in the title; it stays None until UI4Connect
        /// handles a known NowIF value, and UI4Disconnect resets it.
        /// </summary>
        public static EmConnect QuestTitleConnect()
        {
            return TitleConnect;
        }

        /**
        * @brief メインメニュー表示状態更新（接続）
        */
        public static void UI4Connect(bool bStatusRedraw = false)
        {
            // 接続状態チェック
            if (bConnected is false)
            {
                // 通信未接続時は、ここに来るはずはない
                SysPm.log.WriteLine("D,UI4Connect() Error");
                // After logging, the flag is forced true so the UIMainMenuUpdate call below takes
                // the connected branch.
                bConnected = true;
            }

            // いったんタイトルバーにも表示するように変更
            switch (NowIF)
            {
                // Each case sets the title and TitleConnect together so QuestTitleConnect matches
                // the visible title.
                case EmConnect.USB:
                    mainWin.Title = strMainTitle + Properties.Resources.USBConnectedWithBrakets;
                    TitleConnect = EmConnect.USB;
                    break;

                case EmConnect.RS232C:
                    mainWin.Title = strMainTitle + Properties.Resources.RS232CConnectedWithBrakets;
                    TitleConnect = EmConnect.RS232C;
                    break;

                case EmConnect.RS422:
                    mainWin.Title = strMainTitle + Properties.Resources.RS422ConnectedWithBrakets;
                    TitleConnect = EmConnect.RS422;
                    break;

                // Ethernet titles wrap the address between two resource strings, e.g. title +
                // opening text + the IPv4 address + closing text.
                case EmConnect.IPv4:
                    mainWin.Title = strMainTitle + Properties.Resources.EthernetConnectedWithBrackets + 
                                                ap.IPv4Address + Properties.Resources.EthernetClosingBracets;
                    TitleConnect = EmConnect.IPv4;
                    break;

                case EmConnect.IPv6:
                    mainWin.Title = strMainTitle + Properties.Resources.EthernetConnectedWithBrackets + 
                                                ap.IPv6Address + Properties.Resources.EthernetClosingBracets;
                    TitleConnect = EmConnect.IPv6;
                    break;
            }

            // 通信切断ボタンを表示する
            mainWin.page_ConnectMenu.CTL_ConnectDS60MU.UpdateButtonsVisibility();

            // Passing bStatusRedraw through lets a caller request a status-tab refresh right after
            // connecting.
            UIMainMenuUpdate(bStatusRedraw);
        }

        /**
        * @brief メインメニュー表示状態更新（切断）
        */
        public static void UI4Disconnect()
        {
            // 接続状態チェック
            if (bConnected)
            {
                // 切断状態チェック
                // 通信接続時は、ここに来るはずはない
                SysPm.log.WriteLine("D,UI4Disconnect() Error");
            }

            // いったんタイトルバーにも表示するように変更
            mainWin.Title = strMainTitle + Properties.Resources.NotConnectedWithBrakets;
            // Reset together with the title so QuestTitleConnect reports None after a disconnect.
            TitleConnect = EmConnect.None;

            // 通信切断ボタンを表示する
            mainWin.page_ConnectMenu.CTL_ConnectDS60MU.UpdateButtonsVisibility();

            // 「状態表示」
            var ShowStatus = mainWin.page_MainMenu.CTL_ShowStatus;
            // Forces the status view back to the device-info sub-tab before reloading it, so that
            // sub-tab's labels are refreshed after disconnecting.
            ShowStatus.StatusTabs.SelectedValue = "COND";
            // The load handler is called directly with null sender and event args to re-run its
            // initialization.
            ShowStatus.UserControl_Loaded(null, null);

            ShowStatus.CTL_DeviceInfo.Update_Labels();
            // False skips the status-redraw branch; the selected main-menu tab is still reloaded
            // if the main menu is showing.
            UIMainMenuUpdate(false);
        }

        /**
        * @brief メインメニュー表示状態更新
        */
        private static void UIMainMenuUpdate(bool bStatusRedraw = false)
        {
            // メインメニュー画面非表示中は更新しなくていい
            if (!bMainMenu) return;

            // Each block below compares the selected TabItem with one tab and reloads that control
            // only on a match, so unselected tabs are left alone until they are loaded.
            System.Windows.Controls.TabControl int_menu = mainWin.page_MainMenu.TabCTL_MainMenu;
            System.Windows.Controls.TabItem selecttab;

            // The status redraw needs all of: connected, bStatusRedraw true, and the status tab
            // selected.
            if (bConnected)
            {
                //[BaseBand A]
                // 再接続時の状態表示フラグ
                if (bStatusRedraw)
                {
                    // 接続直後
                    var StatusTabs = mainWin.page_MainMenu.Tab_ShowStatus; ;
                    var ShowStatus = mainWin.page_MainMenu.CTL_ShowStatus;

                    if (int_menu.SelectedItem == StatusTabs)
                    {
                        ShowStatus.UserControl_Loaded(null, null);
                        // The sub-tab is chosen by its SelectedValue string: "COND", "IOLD",
                        // "ANTN" or "HOST" refresh their own labels, and any other value refreshes
                        // none; a null SelectedValue throws on ToString.
                        if (ShowStatus.StatusTabs.SelectedValue.ToString() == "COND") ShowStatus.CTL_DeviceInfo.Update_Labels();
                        if (ShowStatus.StatusTabs.SelectedValue.ToString() == "IOLD") ShowStatus.CTL_StatusIOLED.Update_Labels();
                        if (ShowStatus.StatusTabs.SelectedValue.ToString() == "ANTN") ShowStatus.CTL_Antenna.Update_Labels();
                        if (ShowStatus.StatusTabs.SelectedValue.ToString() == "HOST") ShowStatus.CTL_Host_OtherSettings.Update_Labels();
                    }
                }
            }

            // どれかのMainMenuタブが表示されていたら、それを更新
            // [BaseBand A]アンテナ設定
            selecttab = mainWin.page_MainMenu.Tab_AntennaSettings;

            UserControl_AntennaSettings ctladt = mainWin.page_MainMenu.CTL_AntennaSettings;
            if (int_menu.SelectedItem == selecttab)
            {
                // Calls the antenna control's load handler with null args to reload its values.
                ctladt.UserControl_Loaded(null, null);
            }

            // 「ホスト通信設定」の更新を行わないと、マルチTagがEnabledかDisabledなのかの判定ができず、
            // 全てのタグの色が緑のままになりブルブル震える
            // [BaseBand A]ホスト通信設定 99
            selecttab = mainWin.page_MainMenu.Tab_HostCommSettings;

            UserControl_HostSettings ctlht = mainWin.page_MainMenu.CTL_HostCommSettings;
            if (int_menu.SelectedItem == selecttab)
            {
                // Reloading this tab keeps the tag colors correct, as the comment above explains.
                ctlht.UserControl_Loaded(null, null);
            }

            // その他設定
            selecttab = mainWin.page_MainMenu.Tab_OtherSettings;

            UserControl_OtherSettings ctlot = mainWin.page_MainMenu.CTL_OtherSettings;
            if (int_menu.SelectedItem == selecttab)
            {
                ctlot.UserControl_Loaded(null, null);
            }

            // Pattern IO
            selecttab = mainWin.page_MainMenu.Tab_PG;

            UserControl_PG ctlpg = mainWin.page_MainMenu.CTL_PG;
            if (int_menu.SelectedItem == selecttab)
            {
                ctlpg.UserControl_Loaded(null, null);
            }

            // ログ管理
            selecttab = mainWin.page_MainMenu.Tab_Log;

            UserControl_Log ctllog = mainWin.page_MainMenu.CTL_Log;
            if (int_menu.SelectedItem == selecttab)
            {
                ctllog.UserControl_Loaded(null, null);
            }

            // その他
            selecttab = mainWin.page_MainMenu.Tab_Others;

            // The Others tab holds its own sub-tabs, and each selected sub-tab's control is
            // reloaded through its load handler.
            var ctlothers = mainWin.page_MainMenu.CTL_Others;
            if (int_menu.SelectedItem == selecttab)
            {
                // バックアップ・リストア
                if (ctlothers.Tab_BackupRestoreDS60MU.IsSelected) ctlothers.CTL_BackupRestoreDS60MU.UserControl_Loaded(null, null);
                // バックアップ・リストア(DS-8PK)
                if (ctlothers.Tab_BackupRestoreDS8PK.IsSelected) ctlothers.CTL_BackupRestoreDS8PK.UserControl_Loaded(null, null);
                // The EPC write sub-tab is reloaded the same way as its siblings when selected.
                if (ctlothers.Tab_EPCWrite.IsSelected) ctlothers.CTL_EPCWrite.UserControl_Loaded(null, null);
                // アクセステスト(DS-8PK互換)
                if (ctlothers.Tab_AccessTestDS8PK.IsSelected) ctlothers.CTL_AccessTestDS8PK.UserControl_Loaded(null, null);
                // ソフトI/O
                if (ctlothers.Tab_SoftIO.IsSelected) ctlothers.CTL_SoftIO.UserControl_Loaded(null, null);
                // 初期化要求 0x11
                if (ctlothers.Tab_Initialize.IsSelected) ctlothers.CTL_Initialize.UserControl_Loaded(null, null);
                // デバイスの再起動
                if (ctlothers.Tab_Reboot.IsSelected) ctlothers.CTL_Reboot.UserControl_Loaded(null, null);
                // アップデート
                if (ctlothers.Tab_Update.IsSelected) ctlothers.CTL_Update.UserControl_Loaded(null, null);
            }

            // サービス
            selecttab = mainWin.page_MainMenu.tabservice;

            // The service tab is handled last, with the same selected-tab check as the other tabs.
            var ctlservice = mainWin.page_MainMenu.CTL_Service;
            if (int_menu.SelectedItem == selecttab)
            {
                ctlservice.UserControl_Loaded(null, null);
            }
        }

        /*-------------------------------------*/
        /*                                     */
        /* ペースト入力時の制限                */
        /*                                     */
        /*-------------------------------------*/
        // 貼り付けテキスト入力制限を指示
        public enum EmPasteFilter { HEX, DEC, OCT, BIN, ANK };
        /// <summary>
        /// Empty constructor; every member shown in this file is static and used without an
        /// instance.
        /// </summary>
        public SysPm()
        {
        }
        /**
        * @brief ペーストできるかできないかチェック
        */
        public static bool IsPasteValid(string pasteText, EmPasteFilter filter)
        {
            // Enumerable.All is true on an empty sequence, so an empty paste passes every defined
            // filter; only the default case rejects it.
            switch (filter)
            {
                case EmPasteFilter.HEX:
                    // Both letter cases are accepted: "1aF" passes, while "1G" fails on G.
                    return pasteText.All(ch => "0123456789ABCDEFabcdef".Contains(ch));

                case EmPasteFilter.DEC:
                    // Only the ASCII digits pass, so signs, spaces and decimal points all fail.
                    return pasteText.All(ch => "0123456789".Contains(ch));

                case EmPasteFilter.OCT:
                    return pasteText.All(ch => "01234567".Contains(ch));

                case EmPasteFilter.BIN:
                    return pasteText.All(ch => "01".Contains(ch));

                case EmPasteFilter.ANK:
                    // Text is encoded to Shift_JIS and every byte is checked: 0x20–0x7E is
                    // printable ASCII and 0xA1–0xDF is half-width katakana. A full-width character
                    // encodes as two bytes whose lead byte falls outside both ranges, so it fails.
                    var bytes = Encoding.GetEncoding("shift_jis").GetBytes(pasteText);
                    return bytes.All(b => (0x20 <= b && b <= 0x7e) || (0xa1 <= b && b <= 0xdf));

                // Covers any enum value outside the five defined members.
                default:
                    return false;
            }
        }
    }
}
