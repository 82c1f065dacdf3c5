/*
 * Runs the multi-page initial-setup wizard. A fixed array of page controls is walked forward and
 * back by currentIndex, and pages are skipped according to the check boxes on the start page. Each
 * Next press copies the current page's input into SysPm.ap and writes a readable summary onto the
 * end page; if the input fails a check, the wizard stays on that page. The end page copies
 * SysPm.ap into backupAp. On Completion that copy is restored, the app moves to a USB connection,
 * and each chosen settings group is written to the device in a fixed order until one returns a
 * nonzero result. Full success shows a message, reboots the device and returns to the start page.
 */
using DS60MUApp.CTL_Setting;
using DS60MUApp.Properties;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp
{
    /// <summary>
    /// 初期設定ウィザードページ
    /// </summary>
    public partial class UserControl_InitialSetting : UserControl
    {
        /// <summary>
        /// Index of the page being shown. It indexes both userControls_InitialSetting and bSkip,
        /// and it is cast to and from EmNavi. Next, Back and NavigateToUserControl all read it, and
        /// Next and Back change it.
        /// </summary>
        private int currentIndex = 0; // 初期インデックス
        /// <summary>
        /// Pages in the same order as the EmNavi values, so EmNavi.X used as an int selects the
        /// matching page. The array is built once in the constructor.
        /// </summary>
        public UserControl[] userControls_InitialSetting; // 初期設定ページ
        /// <summary>
        /// Each page object is created once and reused on every pass through the wizard. Values
        /// typed on a page therefore stay there after the wizard returns to Start.
        /// </summary>
        public UserControl_InitialSettingStart WizardStart           = new UserControl_InitialSettingStart();
        public UserControl_StandardSettings    WizardAntBase         = new UserControl_StandardSettings();
        public UserControl_Antenna             WizardAntUHF          = new UserControl_Antenna();
        public UserControl_RS232C              WizardRS232C          = new UserControl_RS232C();
        public UserControl_RS422               WizardRS422           = new UserControl_RS422();
        /// <summary>
        /// One Ethernet control serves both the IPv4 and IPv6 steps. Which half it shows is
        /// switched by the GrBxIPv4 and GrBxIPv6 visibility whenever the wizard lands on either
        /// index.
        /// </summary>
        public UserControl_Ethernet            WizardEthernet        = new UserControl_Ethernet();
        public UserControl_Dates               WizardDates           = new UserControl_Dates();
        public UserControl_Password            WizardPassword        = new UserControl_Password();
        public UserControl_WizardEnd           WizardEnd             = new UserControl_WizardEnd();

        /// <summary>
        /// Same length as the page array. Only entries 1 to 8 are ever set to true (on the Start
        /// step), so Start and End are never skipped. That keeps the skip loops in Next and Back
        /// within bounds.
        /// </summary>
        private bool[] bSkip;    // ページがスキップされたかどうかを保持するブール値の配列
        /// <summary>
        /// Holds the copy of SysPm.ap taken each time the End page is shown. Completion copies it
        /// back into SysPm.ap before writing to the device.
        /// </summary>
        private AppInfo backupAp; // バックアップ用の AppInfo インスタンス
        /// <summary>
        /// Set from WizardDates.RBTN_2 on the date step. When true, the end page shows "PC" instead
        /// of the chosen date and time.
        /// </summary>
        public bool bPCDateTime = true;
        /// <summary>
        /// Replaced on the date step with the date parsed from the six combo boxes. If parsing
        /// fails, the previous value is kept.
        /// </summary>
        public DateTime PmDateTime = DateTime.Now;

        /// <summary>
        /// Wizardページのインデックス
        /// </summary>
        public enum EmNavi
        {
            /// <summary>
            /// These values are used as array indices, so their order must match
            /// userControls_InitialSetting and bSkip. EthernetIPv4 and EthernetIPv6 are two indices
            /// that both point at WizardEthernet.
            /// </summary>
            Start = 0x00,    // Wizardトップメニュー
            AntBase,         // マイクロ波アンテナ
            AntUHF,          // UHF-RFID
            RS232C,          // RS232C
            RS422,           // RS422
            EthernetIPv4,    // IPv4
            EthernetIPv6,    // IPv6
            PassWd,          // パスワード
            Date,            // 日付更新
            End              // ウィザード終了ページ
        };
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UserControl_InitialSetting()
        {
            // Builds the XAML controls before the constructor adds the page array and shows the
            // first page in CControl_InitialSetting. NavigateToUserControl depends on those
            // controls.
            InitializeComponent();
            // WizardDates にウィザードフラグを立てる
            WizardDates.IsWizard = true;
            // 初期設定ページの配列
            userControls_InitialSetting = new UserControl[] { WizardStart, WizardAntBase, WizardAntUHF, WizardRS232C, WizardRS422,
                                                              WizardEthernet, WizardEthernet, WizardPassword, WizardDates, WizardEnd};
            // ページがスキップされたかどうかを保持するブール値の配列を初期化
            bSkip = new bool[userControls_InitialSetting.Length];
            // Starts with no pages skipped. The real skip flags are worked out when Next is
            // pressed on the Start page.
            for (int iNum = 0; iNum < bSkip.Length; iNum++) { bSkip[iNum] = false; }
            // バックアップ用の AppInfo インスタンスを初期化
            backupAp = new AppInfo();
            // ページ表示     
            NavigateToUserControl(userControls_InitialSetting[currentIndex]);
        }

        /// <summary>
        /// Nextボタン押下イベント
        /// </summary>
        private async void BTN_Next_Click(object sender, RoutedEventArgs e)
        {
            // True on every page before End, where the button reads Next. On the End page the
            // button reads Completion, and the else branch writes the settings to the device.
            if (currentIndex < userControls_InitialSetting.Length - 1)
            {
                // currentIndex lines up with EmNavi, so this picks the handler for the page being
                // left. Example: index 5 gives EthernetIPv4.
                EmNavi emNavi = (EmNavi)currentIndex;

                switch (emNavi)
                {
                    case EmNavi.Start:
                        // Clears the old skip flags first, so a second pass through the wizard
                        // does not keep choices from the previous run.
                        for (int i = 0; i < bSkip.Length; i++) { bSkip[i] = false; }
                        // Compares with false, so a box whose IsChecked is null does not mark its
                        // page for skipping. Entries 1 to 8 follow the EmNavi order from AntBase
                        // to Date.
                        if (WizardStart.CkBxAnt.IsChecked == false) { bSkip[1] = true; }
                        if (WizardStart.CkBxUHF.IsChecked == false) { bSkip[2] = true; }
                        if (WizardStart.CkBxRS232C.IsChecked == false) { bSkip[3] = true; }
                        if (WizardStart.CkBxRS422.IsChecked == false) { bSkip[4] = true; }
                        if (WizardStart.CkBxIPv4Ethernet.IsChecked == false) { bSkip[5] = true; }
                        if (WizardStart.CkBxIPv6Ethernet.IsChecked == false) { bSkip[6] = true; }
                        if (WizardStart.CkBxPW.IsChecked == false) { bSkip[7] = true; }
                        if (WizardStart.CkBxDate.IsChecked == false) { bSkip[8] = true; }
                        // The End page's check boxes repeat the Start choices. Later steps and the
                        // Completion writes read WizardEnd's boxes, not WizardStart's.
                        WizardEnd.CkBxAnt.IsChecked = WizardStart.CkBxAnt.IsChecked;
                        WizardEnd.CkBxUHF.IsChecked = WizardStart.CkBxUHF.IsChecked;
                        WizardEnd.CkBxRS232C.IsChecked = WizardStart.CkBxRS232C.IsChecked;
                        WizardEnd.CkBxRS422.IsChecked = WizardStart.CkBxRS422.IsChecked;
                        WizardEnd.CkBxIPv4Ethernet.IsChecked = WizardStart.CkBxIPv4Ethernet.IsChecked;
                        WizardEnd.CkBxIPv6Ethernet.IsChecked = WizardStart.CkBxIPv6Ethernet.IsChecked;
                        WizardEnd.CkBxPW.IsChecked = WizardStart.CkBxPW.IsChecked;
                        WizardEnd.CkBxDate.IsChecked = WizardStart.CkBxDate.IsChecked;
                        // Clears every summary, so a page skipped on this pass does not show text
                        // left over from an earlier pass.
                        WizardEnd.ResultAnt.Text = "";
                        WizardEnd.ResultUHF.Text = "";
                        WizardEnd.ResultRS232C.Content = "";
                        WizardEnd.ResultRS422.Content = "";
                        WizardEnd.ResultIPv4Ethernet.Content = "";
                        WizardEnd.ResultIPv6Ethernet.Content = "";
                        WizardEnd.Result2IPv6Ethernet.Content = "";
                        WizardEnd.ResultIPv4IPv6Common.Content = "";
                        WizardEnd.ResultPW.Content = "";
                        WizardEnd.ResultDate.Content = "";
                        break;
                    // マイクロ波アンテナ
                    case EmNavi.AntBase:
                        // The summary and SysPm.UI2pm_WizardAntBase run only when this group was
                        // chosen on Start. The same check on WizardEnd guards each of the later
                        // steps.
                        if (WizardEnd.CkBxAnt.IsChecked == true)
                        {
                            // 設定値を保持
                            bool blinkAntUHFDCommByAnt1 = false;  // アンテナポートがUHF直接通信の場合、true
                            SysPm.UI2pm_WizardAntBase();
                            string strWAnt;
                            // Only compatibility mode adds a suffix, wCMPTIF in parentheses.
                            // Fields on one line are separated by two full-width spaces.
                            strWAnt = (SysPm.ap.wOpeMode == EmOpeMode.StandardMode) ? Properties.Resources.WizardEndStandardMode : Properties.Resources.WizardEndCompatibilityMode;
                            if (SysPm.ap.wOpeMode == EmOpeMode.CompatibilityMode)
                            {
                                strWAnt = strWAnt + " (" + SysPm.ap.wCMPTIF.ToString() + ")";
                            }
                            strWAnt += "　　";
                            // A value not matched by any case adds nothing, leaving just the
                            // separator. The same holds for every switch below.
                            switch (SysPm.ap.wComMeth)
                            {
                                case EmComMeth.OnDemandExecutionMethod: strWAnt = strWAnt + Properties.Resources.WizardEndOnDemandExecutionMethod; break;
                                case EmComMeth.CommandResidence: strWAnt = strWAnt + Properties.Resources.WizardEndCommandResidence; break;
                                case EmComMeth.CommandRegistration: strWAnt = strWAnt + Properties.Resources.WizardEndCommandRegistration; break;
                                case EmComMeth.AntennaScan: strWAnt = strWAnt + Properties.Resources.WizardEndAntennaScan; break;
                            }
                            strWAnt += "　　";
                            switch (SysPm.ap.wRespMeth)
                            {
                                case EmResponseMethod.AutoResponseMethod: strWAnt = strWAnt + Properties.Resources.WizardEndAutoResponseMethod; break;
                                case EmResponseMethod.ResponseRequestMethod: strWAnt = strWAnt + Properties.Resources.WizardEndResponseRequestMethod; break;
                            }

                            // Starts the port 0 line. The summary ends up with three
                            // newline-separated lines: mode and methods, port 0, and port 1.
                            strWAnt = strWAnt + "\n" + Properties.Resources.WizardEndAntennaPort0 + "　　";
                            switch (SysPm.ap.wAnt0)
                            {
                                case EmAntenna.NotConnected: strWAnt = strWAnt + Properties.Resources.NotConnected; break;
                                case EmAntenna.RFIDAntennaMicroWave: strWAnt = strWAnt + Properties.Resources.RFIDAntennaMicroWave; break;
                                case EmAntenna.RFIDReaderUHF: strWAnt = strWAnt + Properties.Resources.RFIDReaderUHF; break;
                            }
                            // Reports the external power setting as "available" or "not available"
                            // text taken from resources.
                            strWAnt = strWAnt + "　　" + Properties.Resources.WizardEndAntennaPower + (SysPm.ap.wbExtPwAnt0 ? Properties.Resources.PowerAvailable : Properties.Resources.PowerNotAvailable);
                            strWAnt += "　　";
                            switch (SysPm.ap.wAnt0Mode)
                            {
                                case EmAntMode.MicrowaveCommunication: strWAnt += Properties.Resources.MicrowaveCommunication; break;
                                case EmAntMode.UHFConversionCommunication: strWAnt += Properties.Resources.UHFConversionCommunication; break;
                                case EmAntMode.UHFDirectCommunication: strWAnt += Properties.Resources.UHFDirectCommunication; blinkAntUHFDCommByAnt1 = true; break;
                                case EmAntMode.MicrowaveUHFCombinedCommunication: strWAnt += Properties.Resources.MicrowaveUHFCombinedCommunication; break;
                            }
                            if (blinkAntUHFDCommByAnt1)
                            {
                                strWAnt = strWAnt + "　　" + Properties.Resources.UHFDirectCommunicationInterface + " ";
                                switch (SysPm.ap.wAnt0UHFDCommDIF)
                                {
                                    case EmAntUHFDirectCommDedicatedIF.RS232C: strWAnt += Properties.Resources.RS232C; break;
                                    case EmAntUHFDirectCommDedicatedIF.RS422: strWAnt += Properties.Resources.RS422; break;
                                    case EmAntUHFDirectCommDedicatedIF.EthernetPort0: strWAnt += Properties.Resources.WizardEndEthernetPort0; break;
                                    case EmAntUHFDirectCommDedicatedIF.EthernetPort1: strWAnt += Properties.Resources.WizardEndEthernetPort1; break;
                                }
                            }
                            // Reset here so that port 0's UHF-direct setting does not add an
                            // interface entry to port 1's line.
                            blinkAntUHFDCommByAnt1 = false;
                            strWAnt = strWAnt + "\n" + Properties.Resources.WizardEndAntennaPort1 + "　　";
                            switch (SysPm.ap.wAnt1)
                            {
                                case EmAntenna.NotConnected: strWAnt = strWAnt + Properties.Resources.NotConnected; break;
                                case EmAntenna.RFIDAntennaMicroWave: strWAnt = strWAnt + Properties.Resources.RFIDAntennaMicroWave; break;
                                case EmAntenna.RFIDReaderUHF: strWAnt = strWAnt + Properties.Resources.RFIDReaderUHF; break;
                            }
                            strWAnt = strWAnt + "　　" + Properties.Resources.WizardEndAntennaPower + (SysPm.ap.wbExtPwAnt1 ? Properties.Resources.PowerAvailable : Properties.Resources.PowerNotAvailable);
                            strWAnt += "　　";
                            switch (SysPm.ap.wAnt1Mode)
                            {
                                case EmAntMode.MicrowaveCommunication: strWAnt += Properties.Resources.MicrowaveCommunication; break;
                                case EmAntMode.UHFConversionCommunication: strWAnt += Properties.Resources.UHFConversionCommunication; break;
                                case EmAntMode.UHFDirectCommunication: strWAnt += Properties.Resources.UHFDirectCommunication; blinkAntUHFDCommByAnt1 = true; break;
                                case EmAntMode.MicrowaveUHFCombinedCommunication: strWAnt += Properties.Resources.MicrowaveUHFCombinedCommunication; break;
                            }
                            if (blinkAntUHFDCommByAnt1)
                            {
                                strWAnt = strWAnt + "　　" + Properties.Resources.UHFDirectCommunicationInterface + " ";
                                switch (SysPm.ap.wAnt1UHFDCommDIF)
                                {
                                    case EmAntUHFDirectCommDedicatedIF.RS232C: strWAnt += Properties.Resources.RS232C; break;
                                    case EmAntUHFDirectCommDedicatedIF.RS422: strWAnt += Properties.Resources.RS422; break;
                                    case EmAntUHFDirectCommDedicatedIF.EthernetPort0: strWAnt += Properties.Resources.WizardEndEthernetPort0; break;
                                    case EmAntUHFDirectCommDedicatedIF.EthernetPort1: strWAnt += Properties.Resources.WizardEndEthernetPort1; break;
                                }
                            }
                            // ResultAnt is set through Text, while most of the other result fields
                            // are set through Content.
                            WizardEnd.ResultAnt.Text = strWAnt;
                        }
                        break;
                    // UHF-RFID
                    case EmNavi.AntUHF:
                        if (WizardEnd.CkBxUHF.IsChecked == true)
                        {
                            // 設定値を保持
                            SysPm.UI2pm_WizardAntUHF();
                            // Data bits, stop bits and baud rate are printed as the integer values
                            // of their stored values. Each port line reads: data length, parity,
                            // stop bits, station number, baud rate.
                            string s = Properties.Resources.Port0 + "　データ長" + ((int)(SysPm.ap.wDataBitsAnt0)).ToString() + "ビット";
                            string sP = "";
                            // Only None, Odd and Even are mapped. Any other Parity value leaves sP
                            // empty, and just the separator appears.
                            switch (SysPm.ap.wParityAnt0)
                            {
                                case System.IO.Ports.Parity.None: sP = "パリティなし"; break;
                                case System.IO.Ports.Parity.Odd: sP = "奇数パリティ"; break;
                                case System.IO.Ports.Parity.Even: sP = "偶数パリティ"; break;
                            }
                            s = s + "　" + sP;
                            s = s + "　" + ((int)(SysPm.ap.wStopBitsAnt0)).ToString() + "ストップビット";
                            s = s + "　接続先局番 " + SysPm.ap.wStationAnt0.ToString();
                            s = s + "　" + ((int)(SysPm.ap.wBaudRateAnt0)).ToString() + "bps";

                            // The port 1 line is built the same way as port 0 and placed after a
                            // newline.
                            s = s + "\n" + Properties.Resources.Port1 + "　データ長" + ((int)(SysPm.ap.wDataBitsAnt1)).ToString() + "ビット";
                            sP = "";
                            switch (SysPm.ap.wParityAnt1)
                            {
                                case System.IO.Ports.Parity.None: sP = "パリティなし"; break;
                                case System.IO.Ports.Parity.Odd: sP = "奇数パリティ"; break;
                                case System.IO.Ports.Parity.Even: sP = "偶数パリティ"; break;
                            }
                            s = s + "　" + sP;
                            s = s + "　" + ((int)(SysPm.ap.wStopBitsAnt1)).ToString() + "ストップビット";
                            s = s + "　接続先局番 " + SysPm.ap.wStationAnt1.ToString();
                            s = s + "　" + ((int)(SysPm.ap.wBaudRateAnt1)).ToString() + "bps";
                            WizardEnd.ResultUHF.Text = s;
                        }
                        break;
                    // RS232C
                    case EmNavi.RS232C:
                        if (WizardEnd.CkBxRS232C.IsChecked == true)
                        {
                            // 設定値を保持
                            SysPm.UI2pm_WizardRS232C();
                            // The RS232C summary has no station number. The run of spaces appears
                            // to stand where that field would go.
                            string s = "データ長" + ((int)(SysPm.ap.wDataBits232c)).ToString() + "ビット";
                            string sP = "";
                            switch (SysPm.ap.wParity232c)
                            {
                                case System.IO.Ports.Parity.None: sP = "パリティなし"; break;
                                case System.IO.Ports.Parity.Odd: sP = "奇数パリティ"; break;
                                case System.IO.Ports.Parity.Even: sP = "偶数パリティ"; break;
                            }
                            s = s + "　" + sP;
                            s = s + "　" + ((int)(SysPm.ap.wStopBits232c)).ToString() + "ストップビット";
                            s = s + "　　　  ";
                            s = s + "　" + ((int)(SysPm.ap.wBaudRate232c)).ToString() + "bps";
                            s = s + "　";
                            string sF = "";
                            // Only None and RequestToSend are given text. Any other Handshake
                            // value prints nothing after the separator.
                            switch (SysPm.ap.wHandshake232c)
                            {
                                case System.IO.Ports.Handshake.None: sF = "フロー制御なし"; break;
                                case System.IO.Ports.Handshake.RequestToSend: sF = "ハードウェアフロー制御"; break;
                            }
                            s = s + " " + sF;
                            WizardEnd.ResultRS232C.Content = s;
                        }
                        break;
                    // RS422
                    case EmNavi.RS422:
                        if (WizardEnd.CkBxRS422.IsChecked == true)
                        {
                            // 設定値を保持
                            SysPm.UI2pm_WizardRS422();
                            string s = "データ長" + ((int)(SysPm.ap.wDataBits422)).ToString() + "ビット";
                            string sP = "";
                            switch (SysPm.ap.wParity422)
                            {
                                case System.IO.Ports.Parity.None: sP = "パリティなし"; break;
                                case System.IO.Ports.Parity.Odd: sP = "奇数パリティ"; break;
                                case System.IO.Ports.Parity.Even: sP = "偶数パリティ"; break;
                            }
                            s = s + "　" + sP;
                            s = s + "　" + ((int)(SysPm.ap.wStopBits422)).ToString() + "ストップビット";
                            // The station number is shown in hexadecimal. Example: a value of 26
                            // shows as "1A".
                            s = s + "　局番" + SysPm.ap.wStationNo.ToString("X");
                            s = s + "　" + ((int)(SysPm.ap.wBaudRate422)).ToString() + "bps";
                            // The wire count is printed as the integer value of wWires422,
                            // followed by the "wire" suffix.
                            s = s + "　" + ((int)(SysPm.ap.wWires422)).ToString() + "線式";
                            // NotTerminated shows as none, and any other value as present.
                            s = s + "　終端抵抗" + (SysPm.ap.wTR422 == EmTerminationResistance.NotTerminated ? "なし" : "あり");
                            WizardEnd.ResultRS422.Content = s;
                        }
                        break;
                    // Ethernet IPv4
                    case EmNavi.EthernetIPv4:
                        if (WizardEnd.CkBxIPv4Ethernet.IsChecked == true)
                        {
                            // All four octet boxes must be non-empty. Otherwise an error is shown
                            // and the method returns before currentIndex++, so the wizard stays on
                            // the IPv4 page and SysPm.ap is not updated.
                            if (string.IsNullOrEmpty(WizardEthernet.TXT_Station1.Text) || string.IsNullOrEmpty(WizardEthernet.TXT_Station2.Text)
                                || string.IsNullOrEmpty(WizardEthernet.TXT_Station3.Text) || string.IsNullOrEmpty(WizardEthernet.TXT_Station4.Text))
                            {
                                cMessageBox.Show("IPv4のIPアドレスが不正です。", Properties.Resources.Error, MessageBoxButton.OK);
                                return;
                            }
                            // 設定値を保持
                            SysPm.UI2pm_WizardEthernet();
                            // Shows whether IPv4 is enabled, then the address, subnet mask and
                            // default gateway as stored in SysPm.ap.
                            string s = ((SysPm.ap.wbIPv4Enable == true) ? "有効" : "無効") + "　" + SysPm.ap.wIPv4Address;
                            s = s + "　サブネットマスク " + SysPm.ap.wIPv4Subnet + "　デフォルトゲートウェイ " + SysPm.ap.wIPv4DefaultGateWay;
                            WizardEnd.ResultIPv4Ethernet.Content = s;
                            // The line for ports 2020 and 2021 is shared by IPv4 and IPv6. If both
                            // steps run, the IPv6 step rewrites it from the same SysPm.ap fields.
                            WizardEnd.ResultIPv4IPv6Common.Content = "ポート0 (ポート番号：2020) " + ((SysPm.ap.wbIPPort2020 == true) ? "有効" : "無効");
                            WizardEnd.ResultIPv4IPv6Common.Content += "　 ポート1 (ポート番号：2021) " + ((SysPm.ap.wbIPPort2021 == true) ? "有効" : "無効");
                        }
                        break;
                    // Ethernet IPv6
                    case EmNavi.EthernetIPv6:
                        if (WizardEnd.CkBxIPv6Ethernet.IsChecked == true)
                        {
                            // Replaces a null Text with "" before it is passed to IsValidIPv6.
                            if (WizardEthernet.TXT_Station6.Text == null) { WizardEthernet.TXT_Station6.Text = ""; }
                            // SelectedValue is converted with ToString() without a null check. The
                            // address is validated only when this value is "0"; other selections
                            // skip the check.
                            string comboValue = WizardEthernet.comboBoxRAED1.SelectedValue.ToString();
                            // A failed check returns before the index moves, so the wizard stays
                            // on the IPv6 page.
                            if (!(UserControl_Ethernet.IsValidIPv6(WizardEthernet.TXT_Station6.Text)) && comboValue == "0")
                            {
                                cMessageBox.Show("IPv6のIPアドレスが不正です。", Properties.Resources.Error, MessageBoxButton.OK);
                                return;
                            }

                            // 設定値を保持
                            SysPm.UI2pm_WizardEthernet();
                            string s = ((SysPm.ap.wbIPv6Enable == true) ? "有効" : "無効") + "　" + SysPm.ap.wIPv6Address;
                            s = s + "　プレフィックス長 " + SysPm.ap.wIPv6PrefixLength.ToString() + "　RA" + ((SysPm.ap.wbIPv6RAEnable == true) ? "有効" : "無効");
                            WizardEnd.ResultIPv6Ethernet.Content = s;

                            // The default gateway goes on its own result line,
                            // Result2IPv6Ethernet.
                            s = "デフォルトゲートウェイ " + SysPm.ap.wIPv6DefaultGateway;
                            WizardEnd.Result2IPv6Ethernet.Content = s;

                            WizardEnd.ResultIPv4IPv6Common.Content = "ポート0 (ポート番号：2020) " + ((SysPm.ap.wbIPPort2020 == true) ? "有効" : "無効");
                            WizardEnd.ResultIPv4IPv6Common.Content += "　 ポート1 (ポート番号：2021) " + ((SysPm.ap.wbIPPort2021 == true) ? "有効" : "無効");
                        }
                        break;
                    // パスワード
                    case EmNavi.PassWd:
                        // Unlike the other steps, no SysPm.UI2pm_* call is made here. The enable
                        // flag is written straight into SysPm.ap from the combo box.
                        if (WizardEnd.CkBxPW.IsChecked == true)
                        {
                            // 設定値を保持
                            if (WizardPassword.comboBoxPWEnable.SelectedValue.ToString() == "Enabled")
                                SysPm.ap.wbPasswordEnabled = true;
                            else
                                SysPm.ap.wbPasswordEnabled = false;
                            // Builds the summary shown on the End page. When enabled, it is
                            // "enabled", a space, and one asterisk per character of pwBox1.
                            // Example: a 6-character password shows six asterisks.
                            string s = (SysPm.ap.wbPasswordEnabled == true) ? "有効" : "無効";
                            if (SysPm.ap.wbPasswordEnabled == true)
                            {
                                s = s + " ";
                                for (int i = 0; i < (WizardPassword.pwBox1.Password).Length; i++) s = s + "*";
                            }
                            // パスワード有効でパスワードを設定する場合
                            if (SysPm.ap.wbPasswordEnabled == true)
                            {
                                // 新パスワードと新パスワードの確認が一致しない場合
                                if (WizardPassword.pwBox1.Password != WizardPassword.pwBox2.Password)
                                {
                                    cMessageBox.Show(Properties.Resources.PasswordMismatch, Properties.Resources.Error, MessageBoxButton.OK);
                                    return;
                                }
                                // パスワード文字数（4文字以上）
                                if (WizardPassword.pwBox1.Password.Length < 4)
                                {
                                    cMessageBox.Show(Properties.Resources.PasswordLengthRequirement, Properties.Resources.Error, MessageBoxButton.OK);
                                    return;
                                }
                            }
                            WizardEnd.ResultPW.Content = s;
                        }
                        break;
                    // 日付更新
                    case EmNavi.Date:
                        if (WizardEnd.CkBxDate.IsChecked == true)
                        {
                            // The cast throws if RBTN_2.IsChecked is null.
                            bPCDateTime = (bool)WizardDates.RBTN_2.IsChecked;
                            string s2;
                            try
                            {
                                // Builds "Y/M/D H:m:S" from the six combo boxes and parses it with
                                // DateTime.Parse, which uses the current culture. A null selection
                                // or a bad date, such as February 30, goes to the catch.
                                s2 = WizardDates.comboBoxY.SelectedValue.ToString() + "/";
                                s2 = s2 + WizardDates.comboBoxM.SelectedValue.ToString() + "/";
                                s2 = s2 + WizardDates.comboBoxD.SelectedValue.ToString() + " ";
                                s2 = s2 + WizardDates.comboBoxH.SelectedValue.ToString() + ":";
                                s2 = s2 + WizardDates.comboBoxm.SelectedValue.ToString() + ":";
                                s2 = s2 + WizardDates.comboBoxS.SelectedValue.ToString();
                                PmDateTime = DateTime.Parse(s2);
                                // The shown text is the parsed value formatted by the current
                                // culture, not the raw combo text.
                                s2 = PmDateTime.ToString();
                            }
                            catch (Exception)
                            {
                                // On failure the summary is empty and PmDateTime keeps its old
                                // value.
                                s2 = "";
                            }
                            // Choosing the PC clock overrides the parsed text, including an empty
                            // result from a failed parse.
                            if (bPCDateTime)
                                s2 = "PC";
                            WizardEnd.ResultDate.Content = s2;
                        }
                        break;
                }
                // Moves one step forward, then past any pages marked for skipping. bSkip[End] is
                // always false, so the loop stops by End at the latest. Example: only RS232C and
                // Date checked means 0 goes to 3, 3 goes to 8, and 8 goes to 9.
                currentIndex++;
                // bSkip is read before the bound check. This is within range because the outer
                // condition keeps currentIndex at End or below after the increment.
                while(bSkip[currentIndex] && currentIndex < (int)EmNavi.End) { currentIndex++; }
                // EthernetIPv4ページの場合
                if (currentIndex == (int)EmNavi.EthernetIPv4)
                {
                    // 初期値として 数値ボックスIPv4を表示
                    WizardEthernet.GrBxIPv4.Visibility = Visibility.Visible;
                    // Shows the IPv4 group and hides the IPv6 group of the shared Ethernet
                    // control.
                    WizardEthernet.GrBxIPv6.Visibility = Visibility.Hidden;
                }
                // EthernetIPv6ページの場合
                else if (currentIndex == (int)EmNavi.EthernetIPv6)
                {
                    // 初期値として 数値ボックスIPv6を表示
                    WizardEthernet.GrBxIPv4.Visibility = Visibility.Hidden;
                    // Shows the IPv6 group and hides the IPv4 group of the same control.
                    WizardEthernet.GrBxIPv6.Visibility = Visibility.Visible;
                }
                // On reaching End, this call also copies SysPm.ap into backupAp.
                NavigateToUserControl(userControls_InitialSetting[currentIndex]);
            }
            else
            {
                // SysPm.ap is passed by ref as the target, so it gets back the values copied when
                // End was shown. This happens before the confirmation dialog, so it runs even if
                // the user then answers No.
                SysPm.PmDeepCopy(backupAp, ref SysPm.ap);
                if (cMessageBox.Show(Properties.Resources.ChangesReflectOnNextBoot, Properties.Resources.Confirm,
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // USB以外で通信中の場合は、USB接続に切替える
                    if (SysPm.bConnected == true && SysPm.NowIF != EmConnect.USB)
                    {
                        // Asked only when a non-USB link is active. Answering No returns without
                        // writing and leaves the wizard on End.
                        MessageBoxResult mb = cMessageBox.Show(Properties.Resources.DisconnectAndConnect, "", MessageBoxButton.YesNo);
                        if (mb == MessageBoxResult.Yes)
                        {
                            SysPm.log.WriteLine("E,Comm Stop by Finish Button.");
                            // Disconnects the active link and then calls DisconnectDevice,
                            // whatever the disconnect returned.
                            int iretDisconnect = await SysPm.Comm_Disconnect();
                            SysPm.DisconnectDevice();
                            // A nonzero disconnect result adds a wait before the USB connect. The
                            // wait is 8500 ms after an IPv4 or IPv6 link and 1500 ms otherwise.
                            if (iretDisconnect != 0)
                            {
                                if (SysPm.NowIF == EmConnect.IPv4 || SysPm.NowIF == EmConnect.IPv6)
                                    await Task.Delay(8500); 
                                else
                                    await Task.Delay(1500);
                            }
                        }
                        else
                        {
                            // キャンセルは、残りの処理を行わず、終了
                            return;
                        }
                    } 
                    // bWriteToDeviceInit is true only while ConnectUSB runs. It is cleared right
                    // after, so the completion check counts only flags set by the writes below.
                    SysPm.bWriteToDeviceInit = true;
                    bool b_ret = await SysPm.ConnectUSB();
                    SysPm.bWriteToDeviceInit = false;
                    // On success the main window title gets the USB-connected suffix.
                    if (b_ret == true)
                        SysPm.mainWin.Title = SysPm.strMainTitle + Properties.Resources.USBConnectedWithBrakets;
                    else
                    {
                        // 複数のUSB接続の場合は、接続に失敗したときは、エラーを表示して終了
                        if (SysPm.MaxUSBCom >= 2)
                            cMessageBox.Show(Properties.Resources.MultiUSBConnectError, Properties.Resources.Error, MessageBoxButton.OK);
                        else
                            cMessageBox.Show(Properties.Resources.NotFoundByUSB, Properties.Resources.Error, MessageBoxButton.OK);
                        // Leaves without writing. The wizard stays on End and the device is not
                        // rebooted.
                        return;
                    }
                    // Each write below runs only while every earlier write returned 0. The order
                    // is date, antenna, UHF, RS232C, RS422, Ethernet, password, and the first
                    // nonzero result skips all later ones.
                    int iret = 0;
                    // The date write also marks the data as written, so a date-only run can
                    // complete.
                    if (WizardEnd.CkBxDate.IsChecked == true)
                    {
                        // The false argument is passed through to WizardDates.DateTimeWrite
                        // unchanged.
                        iret = await WizardDates.DateTimeWrite(false);
                        SysPm.bWriteToDeviceInit = true;
                    }

                    if ((WizardEnd.CkBxAnt.IsChecked == true) && (iret == 0))
                    {
                        // Each settings write also calls SetReqDeviceRebootStatus(true), which the
                        // date write does not. Example: if this returns 3, every later write is
                        // skipped and iret stays 3.
                        iret = await SysPm.Com_AntBaseWrite();
                        SysPm.bWriteToDeviceInit = true;
                        SysPm.SetReqDeviceRebootStatus(true);
                    }
                    if ((WizardEnd.CkBxUHF.IsChecked == true) && (iret == 0))
                    {
                        // Both arguments to Com_AntUHFWrite are passed as true.
                        iret = await SysPm.Com_AntUHFWrite(true, true);
                        SysPm.bWriteToDeviceInit = true;
                        SysPm.SetReqDeviceRebootStatus(true);
                    }
                    if ((WizardEnd.CkBxRS232C.IsChecked == true) && (iret == 0))
                    {
                        iret = await SysPm.Com_RS232CWrite();
                        SysPm.bWriteToDeviceInit = true;
                        SysPm.SetReqDeviceRebootStatus(true);
                    }
                    if ((WizardEnd.CkBxRS422.IsChecked == true) && (iret == 0))
                    {
                        iret = await SysPm.Com_RS422Write();
                        SysPm.bWriteToDeviceInit = true;
                        SysPm.SetReqDeviceRebootStatus(true);
                    }
                    // A single Com_EthernetWrite covers both address families. It runs once if
                    // either the IPv4 or the IPv6 box is checked.
                    if (((WizardEnd.CkBxIPv4Ethernet.IsChecked == true)
                        || (WizardEnd.CkBxIPv6Ethernet.IsChecked == true)) && (iret == 0))
                    {
                        iret = await SysPm.Com_EthernetWrite();
                        SysPm.bWriteToDeviceInit = true;
                        SysPm.SetReqDeviceRebootStatus(true);
                    }
                    if ((WizardEnd.CkBxPW.IsChecked == true) && (iret == 0))
                    {
                        // The password write result is assigned to iret, so a failure blocks
                        // completion.
                        iret = await WizardPassword.PasswordWrite(false);
                        // Set even when PasswordWrite fails. The nonzero iret still sends the run
                        // to the incomplete message.
                        SysPm.bWriteToDeviceInit = true;
                        SysPm.SetReqDeviceRebootStatus(true);
                    }
                    // Completion requires at least one write and no nonzero result. The
                    // device is then rebooted and the wizard returns to Start on the
                    // connection-start tab.
                    if(SysPm.bWriteToDeviceInit && iret == 0)
                    {
                        // Shown before the reboot is started.
                        cMessageBox.Show(Properties.Resources.CompleteWriteInitialData, "");
                        // SysPm.DeviceRebootExec is awaited with a null first argument and true as
                        // its second.
                        await SysPm.DeviceRebootExec(null, true);

                        // Returns to Start without clearing bSkip or the page contents. The next
                        // Next press on Start rebuilds the skip flags and clears the summaries.
                        currentIndex = 0;
                        NavigateToUserControl(userControls_InitialSetting[currentIndex]);
                        // Switches the connect menu to its connection-start tab.
                        SysPm.mainWin.page_ConnectMenu.TabCTL_ConnectMenu.SelectedItem = SysPm.mainWin.page_ConnectMenu.Tab_ConnectionStart;
                    }
                    else
                    {
                        cMessageBox.Show(Properties.Resources.InCompleteWriteInitialData, "");
                        // Marks that a device reboot is no longer required after a failed or empty
                        // run. With no groups checked, bWriteToDeviceInit stays false and this
                        // branch runs.
                        SysPm.SetReqDeviceRebootStatus(false);
                    }
                    // Cleared on both outcomes, so the next Completion starts with no writes
                    // counted.
                    SysPm.bWriteToDeviceInit = false;
                }
                else
                {
                    // Answering No to the first confirmation writes nothing and also clears the
                    // reboot-required mark.
                    SysPm.SetReqDeviceRebootStatus(false);
                }
            }
        }
        /// <summary>
        /// Backボタン押下イベント
        /// </summary>
        private void BTN_Back_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing on Start.
            if (currentIndex > 0)
            {
                // Moves back, then past skipped pages. bSkip[0] is never true, so the loop stops
                // at Start at the latest. Example: with only RS232C and Date checked, going back
                // from 8 skips indices 7 through 4 and lands on 3.
                currentIndex--;
                while (bSkip[currentIndex] && currentIndex > 0) { currentIndex--; }
                // EthernetIPv4ページの場合
                if (currentIndex == (int)EmNavi.EthernetIPv4)
                {
                    // 初期値として 数値ボックスIPv4を表示
                    WizardEthernet.GrBxIPv4.Visibility = Visibility.Visible;
                    // Shows the IPv4 group and hides the IPv6 group, the same switching that Next
                    // does for these indices.
                    WizardEthernet.GrBxIPv6.Visibility = Visibility.Hidden;
                }
                // EthernetIPv6ページの場合
                else if (currentIndex == (int)EmNavi.EthernetIPv6)
                {
                    // 初期値として 数値ボックスIPv6を表示
                    WizardEthernet.GrBxIPv4.Visibility = Visibility.Hidden;
                    // Shows the IPv6 group and hides the IPv4 group when going back onto the IPv6
                    // index.
                    WizardEthernet.GrBxIPv6.Visibility = Visibility.Visible;
                }
                // Called before the page changes, so it tests the index the wizard is moving to.
                ChangeNextButtonEnabled();
                NavigateToUserControl(userControls_InitialSetting[currentIndex]);
            }
        }
        /// <summary>
        /// Discontinueボタン押下イベント
        /// </summary>
        private void BTN_Discontinue_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Nextボタンの有効/無効を切り替え
        /// </summary>
        private void ChangeNextButtonEnabled()
        {
            // Only sets IsEnabled to true, and only for pages before End other than the date page.
            // In every other case the button keeps its current state.
            if (currentIndex < userControls_InitialSetting.Length - 1 && currentIndex != (int)EmNavi.Date)
            {
                BTN_Next.IsEnabled = true;
            }
        }
        /// <summary>
        /// ページ遷移
        /// </summary>
        public void NavigateToUserControl(UserControl userControl)
        {
            // Shows the given page. The button changes below depend on currentIndex, so callers
            // must update currentIndex first.
            CControl_InitialSetting.Content = userControl;
            // 初期化ページ
            if (currentIndex == 0)
            {
                // Backボタン非表示
                BTN_Back.Visibility = Visibility.Hidden;

                // 【Start ⇒ Next ⇒】 
                BTN_Next.Content = Properties.Resources.Next;
            }
            else
            {
                // Backボタン表示
                BTN_Back.Visibility = Visibility.Visible;

                // Wizard End を表示している場合
                if (currentIndex == userControls_InitialSetting.Length - 1)
                {
                    // 【⇐ Back ｜ Completion】
                    BTN_Next.Content = Properties.Resources.Completion;
                    // 設定値を保持
                    SysPm.PmDeepCopy(SysPm.ap, ref backupAp);
                }
                else
                {
                    // 【⇐ Back ｜ Next ⇒】
                    BTN_Next.Content = Properties.Resources.Next;
                }
            }
        }

        /// <summary>
        /// 遷移先の画面の使用可不可を変更
        /// </summary>
        private void ChangeConnectMenuAvailability(bool flg)
        {
            // Does nothing if the connect menu page has not been created. Otherwise it sets both
            // the connection-start tab and the main-menu button to the given flag.
            if (SysPm.mainWin.page_ConnectMenu != null)
            {
                SysPm.mainWin.page_ConnectMenu.Tab_ConnectionStart.IsEnabled = flg;
                SysPm.mainWin.page_ConnectMenu.BTN_ShowMainMenu.IsEnabled = flg;
            }
        }
    }
}
