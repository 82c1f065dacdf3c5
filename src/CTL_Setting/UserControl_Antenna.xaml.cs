/*
 * Runs the UHF antenna-port RS-422 settings panel, which has two ports (0 and 1). Each port can
 * search for a reader's communication settings and adopt the result, change the reader/writer
 * settings, and run an initialise sequence: write the controller, reboot, set up the antenna side,
 * write the controller again and reboot once more. The shared SysPm state links these steps. A
 * search leaves its findings in SysPm.rap, the adopted values go into SysPm.ap, and SysPm.bkap is
 * refreshed from ap after reads and successful writes. The per-port search counters and the tm*
 * snapshot fields decide what rebase sends back to the controller after a failure.
 */
using DS60MUApp.Properties;
using DS60MUComm;
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp.CTL_Setting
{
    /// <summary>
    /// UserControl_Antenna.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_Antenna : UserControl
    {

        /// <summary>
        /// Counts, per port, the searches that found a setting since the control last loaded.
        /// UserControl_Loaded sets both back to 0. rebase only builds its restore fields for a port
        /// whose count is above 0.
        /// </summary>
        int SearchedTimes0 = 0;
        int SearchedTimes1 = 0;

        /// <summary>
        /// Snapshot of the selected port's ap settings, taken at the start of an initialise click.
        /// rebase sends these values back when a step fails. Both ports share these fields, so the
        /// port clicked most recently overwrites them.
        /// </summary>
        EmDataBits tmDataBits;
        Parity tmParity;
        StopBits tmStopBits;
        int tmSta;
        EmBaudRate tmBaudRate;
        Em422Wires tmWires;
        EmTerminationResistance tmTR;
        EmResponseMethod tmRM;

        /// ------------------------------------------------------------
        /// <summary>
        ///  コンストラクタ
        /// </summary>
        /// -------------------------------------------------------------
        public UserControl_Antenna()
        {
            InitializeComponent();
            GBX_ALL.IsEnabled = false;
            // SetSearchTimes0 and SetSearchTimes1 cast DataContext to ViewModel, so it must stay a
            // ViewModel for those calls to work.
            DataContext = new ViewModel(); // DataContext設定

            // When SysPm.bMainMenu is false, read, write, search, initialise and
            // reader/writer-change buttons for both ports are hidden, leaving only display.
            if (SysPm.bMainMenu == false)
            {
                // メインメニュー以外で起動された場合に不要な機能を非表示にする

                textBlockNotRequired.Visibility = Visibility.Hidden;
                buttonRead.Visibility = Visibility.Hidden;
                buttonWrite.Visibility = Visibility.Hidden;

                buttonWrite0.Visibility = Visibility.Hidden;
                buttonWrite1.Visibility = Visibility.Hidden;
                buttonSearch_0.Visibility = Visibility.Hidden;
                buttonSearch_1.Visibility = Visibility.Hidden;
                buttonInitializeBoth_0.Visibility = Visibility.Hidden;
                buttonInitializeBoth_1.Visibility = Visibility.Hidden;
                buttonRFIDChg_0.Visibility = Visibility.Hidden;
                buttonRFIDChg_1.Visibility = Visibility.Hidden;
            }
        }

        /// -----------------------------------------------------------
        /// <summary>
        ///  設定検索0回目かどうか更新する
        /// </summary>
        /// <param name="newValue">設定検索回数</param>
        /// -----------------------------------------------------------
        void SetSearchTimes0(int newValue)
        {
            ((ViewModel)DataContext).SearchTimes0 = newValue;
        }

        /// -----------------------------------------------------------
        /// <summary>
        ///  設定検索1回目かどうか更新する
        /// </summary>
        /// <param name="newValue">設定検索回数</param>
        /// -----------------------------------------------------------
        void SetSearchTimes1(int newValue)
        {
            ((ViewModel)DataContext).SearchTimes1 = newValue;
        }

        /// -----------------------------------------------------------
        /// <summary>
        ///  設定検索（1ポート目）ボタンをクリックしたとき
        /// </summary>
        /// <param name="sender">クリック元オブジェクト</param>
        /// <param name="e">クリック時イベント</param>
        /// -----------------------------------------------------------
        private void buttonSearch0Click(object sender, RoutedEventArgs e)
        {
            // Any answer other than No continues, including a dialog closed without choosing.
            if (cMessageBox.Show(Properties.Resources.SearchConfirmation, "", MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            // The search window writes its findings into SysPm.rap. The current rap is saved here
            // and put back only when nothing is found. Found values stay in rap, where the
            // initialise button's ControllerWrite reads them; the values the user adopts are also
            // copied into ap.
            AppInfo tmp_ap = new AppInfo();
            // A deep copy, so that what the search dialog later writes into rap does not change
            // this snapshot.
            SysPm.PmDeepCopy(SysPm.rap, ref tmp_ap);
            // ShowDialog blocks until the search window closes. Its outcome is then read from the
            // shared flag SysPm.bSchResult rather than from a return value.
            WindowsCommunicationSettingSearch winCmSchUHF = new WindowsCommunicationSettingSearch {
                AntennaPort = 0,
                Owner = SysPm.mainWin
            };
            winCmSchUHF.ShowDialog();

            // A true flag means the port-0 fields sResMethAnt0 … sStationAnt0 in rap now hold the
            // found settings.
            if (SysPm.bSchResult == true)
            {
                // Indexed by the integer value of the Parity enum, so it covers None (0), Odd (1)
                // and Even (2) in that order. For example, Parity.Even gives index 2, the third
                // entry.
                string[] sSchRslt = { "なし", "奇数", "偶数" };
                //設定が見つかったので、どうするか伺う
                if (cMessageBox.Show("設定が見つかりました" +
                                        "\r" +
                                        "\r" +
                                        "サーチ結果" +
                                        "\r" +
                                        "　　" + (SysPm.rap.sResMethAnt0 == EmResponseMethod.AutoResponseMethod ? "オートレスポンス方式" : "レスポンス要求方式") +
                                        "\r" +
                                        "　　通信速度：" + ((int)SysPm.rap.sBaudRateAnt0).ToString() + "bps" +
                                        "\r" +
                                        "　　データ長；" + ((int)SysPm.rap.sDataBitsAnt0).ToString() + "ビット" +
                                        "\r" +
                                        "　　パリティ：" + sSchRslt[(int)SysPm.rap.sParityAnt0] +
                                        "\r" +
                                        "　　ストップビット：" + ((int)SysPm.rap.sStopBitsAnt0).ToString() +
                                        "\r" +
                                        "　　線数：" + ((int)SysPm.rap.sWires422Ant0).ToString() + "線式" +
                                        "\r" +
                                        "　　局番：" + SysPm.rap.sStationAnt0.ToString("X") +
                                        "\r" +
                                        "サーチした内容で各設定項目を更新しますか？ ", "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // Only after the user answers Yes are the seven searched values copied into
                    // ap's write fields. The termination-resistor setting is not among them, so
                    // wTRAnt0 keeps its value.
                    SysPm.ap.wResMethAnt0 = SysPm.rap.sResMethAnt0;
                    SysPm.ap.wBaudRateAnt0 = SysPm.rap.sBaudRateAnt0;
                    SysPm.ap.wDataBitsAnt0 = SysPm.rap.sDataBitsAnt0;
                    SysPm.ap.wParityAnt0 = SysPm.rap.sParityAnt0;
                    SysPm.ap.wStopBitsAnt0 = SysPm.rap.sStopBitsAnt0;
                    SysPm.ap.wWires422Ant0 = SysPm.rap.sWires422Ant0;
                    SysPm.ap.wStationAnt0 = SysPm.rap.sStationAnt0;
                    // Pushes the updated ap values back into the screen controls so the user sees
                    // the adopted settings.
                    SysPm.Pm2UI_MainAntUHF();
                }

                // Incremented whenever a setting was found, whether or not the user adopted it.
                // This is what allows rebase to build a restore command for this port.
                SearchedTimes0++;
                SetSearchTimes0(SearchedTimes0);
            }
            else
            {
                cMessageBox.Show("通信設定が見つかりませんでした。");
                // Restores rap from the snapshot so that whatever the failed search wrote is
                // discarded.
                SysPm.PmDeepCopy(tmp_ap, ref SysPm.rap);
            }
        }

        /// -----------------------------------------------------------
        /// <summary>
        ///  設定検索（2ポート目）ボタンをクリックしたとき
        /// </summary>
        /// <param name="sender">クリック元オブジェクト</param>
        /// <param name="e">クリック時イベント</param>
        /// -----------------------------------------------------------
        private void buttonSearch1Click(object sender, RoutedEventArgs e)
        {
            // Same flow as port 0, using the Ant1 fields and AntennaPort 1.
            if (cMessageBox.Show(Properties.Resources.SearchConfirmation, "", MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            AppInfo tmp_ap = new AppInfo();
            // Deep copy of rap, kept for the not-found case below.
            SysPm.PmDeepCopy(SysPm.rap, ref tmp_ap);
            WindowsCommunicationSettingSearch winCmSchU1RS422 = new WindowsCommunicationSettingSearch {
                AntennaPort = 1,
                Owner = SysPm.mainWin
            };
            winCmSchU1RS422.ShowDialog();

            // When true, rap's sResMethAnt1 … sStationAnt1 hold the settings the search found on
            // port 1.
            if (SysPm.bSchResult == true)
            {
                // Parity names by enum value: None (0), Odd (1), Even (2).
                string[] sSchRslt = { "なし", "奇数", "偶数" };
                //設定が見つかったので、どうするか伺う
                if (cMessageBox.Show("設定が見つかりました" +
                                        "\r" +
                                        "\r" +
                                        "サーチ結果" +
                                        "\r" +
                                        "　　" + (SysPm.rap.sResMethAnt1 == EmResponseMethod.AutoResponseMethod ? "オートレスポンス方式" : "レスポンス要求方式") +
                                        "\r" +
                                        "　　通信速度：" + ((int)SysPm.rap.sBaudRateAnt1).ToString() + "bps" +
                                        "\r" +
                                        "　　データ長；" + ((int)SysPm.rap.sDataBitsAnt1).ToString() + "ビット" +
                                        "\r" +
                                        "　　パリティ：" + sSchRslt[(int)SysPm.rap.sParityAnt1] +
                                        "\r" +
                                        "　　ストップビット：" + ((int)SysPm.rap.sStopBitsAnt1).ToString() +
                                        "\r" +
                                        "　　線数：" + ((int)SysPm.rap.sWires422Ant1).ToString() + "線式" +
                                        "\r" +
                                        "　　局番：" + SysPm.rap.sStationAnt1.ToString("X") +
                                        "\r" +
                                        "サーチした内容で各設定項目を更新しますか？ ", "", MessageBoxButton.YesNo ) == MessageBoxResult.Yes)
                {
                    // Copies the found port-1 values into ap only on Yes. wTRAnt1 is not touched.
                    SysPm.ap.wResMethAnt1 = SysPm.rap.sResMethAnt1;
                    SysPm.ap.wBaudRateAnt1 = SysPm.rap.sBaudRateAnt1;
                    SysPm.ap.wDataBitsAnt1 = SysPm.rap.sDataBitsAnt1;
                    SysPm.ap.wParityAnt1 = SysPm.rap.sParityAnt1;
                    SysPm.ap.wStopBitsAnt1 = SysPm.rap.sStopBitsAnt1;
                    SysPm.ap.wWires422Ant1 = SysPm.rap.sWires422Ant1;
                    SysPm.ap.wStationAnt1 = SysPm.rap.sStationAnt1;
                    // Refreshes the UI from ap; the same call is used for both ports.
                    SysPm.Pm2UI_MainAntUHF();
                }

                // Counts every successful search for port 1, adopted or not; rebase(1) checks this
                // count.
                SearchedTimes1++;
                SetSearchTimes1(SearchedTimes1);
            }
            else
            {
                // The saved rap is put back only here, the same as for port 0.
                cMessageBox.Show("通信設定が見つかりませんでした。");
                SysPm.PmDeepCopy(tmp_ap, ref SysPm.rap);
            }
        }

        /// -----------------------------------------------------------
        /// <summary>
        ///  R/W設定（1ポート目）ボタンをクリックしたとき
        /// </summary>
        /// <param name="sender">クリック元オブジェクト</param>
        /// <param name="e">クリック時イベント</param>
        /// -----------------------------------------------------------
        private void buttonRFIDChg0Click(object sender, RoutedEventArgs e)
        {
            // rwName is set from this port's stored name before the settings dialog opens.
            SysPm.rap.rwName = SysPm.rap.rwName0;

            // Two specific name codes each select a model name for the dialog. Any other value
            // leaves GlobalVariables.Global_SelectedModelName as it was before.
            if (SysPm.rap.rwName == "44533130")
            {
                GlobalVariables.Global_SelectedModelName = "DS-10URW";
            }
            else if (SysPm.rap.rwName == "44533230")
            {
                GlobalVariables.Global_SelectedModelName = "DS-20URW";
            }
            // Opens the reader/writer settings dialog modally for port 0; nothing is read back
            // from it here.
            WindowsChangeRFIDReaderSettingsPrompt winRFIDRWS = new WindowsChangeRFIDReaderSettingsPrompt {
                AntennaPort = 0,
                Owner = SysPm.mainWin
            };
            winRFIDRWS.ShowDialog();
        }

        /// -----------------------------------------------------------
        /// <summary>
        ///  R/W設定（2ポート目）ボタンをクリックしたとき
        /// </summary>
        /// <param name="sender">クリック元オブジェクト</param>
        /// <param name="e">クリック時イベント</param>
        /// -----------------------------------------------------------
        private void buttonRFIDChg1Click(object sender, RoutedEventArgs e)
        {
            // Port 1 uses rwName1 in the same way that port 0 uses rwName0.
            SysPm.rap.rwName = SysPm.rap.rwName1;

            // Matching works as for port 0; an unmatched name keeps the previous global model
            // name.
            if (SysPm.rap.rwName == "44533130")
            {
                GlobalVariables.Global_SelectedModelName = "DS-10URW";
            }
            else if (SysPm.rap.rwName == "44533230")
            {
                GlobalVariables.Global_SelectedModelName = "DS-20URW";
            }
            // Modal reader/writer settings dialog for port 1.
            WindowsChangeRFIDReaderSettingsPrompt winRFIDRWS = new WindowsChangeRFIDReaderSettingsPrompt {
                AntennaPort = 1,
                Owner = SysPm.mainWin
            };
            winRFIDRWS.ShowDialog();
        }

        /// <summary>
        /// The handler is async void, so the returned status of AntUHFRead is not used. Any message
        /// display is left to the read call through bMsg = true.
        /// </summary>
        private async void buttonRead_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,The read button was pressed to retrieve the UHF_ANT_RS422 settings from the controller.");
            await AntUHFRead(true);
        }

        /// -----------------------------------------------------------
        /// <summary>
        ///  UHF_ANT_RS422Ch0なRS422項目を読み込む。
        ///  読み込んだPM情報をUIに反映させる。
        /// </summary>
        /// <returns>0:正常、1:異常</returns>
        /// -----------------------------------------------------------
        public async System.Threading.Tasks.Task<int> AntUHFRead(bool bMsg)
        {
            // Reads every setting group (EmRDC.ALL). A result whose Length is 1 or less counts as
            // failure, and the UI and bkap are left untouched.
            if ((await SysPm.ReadSettingFromDevice(bMsg, EmRDC.ALL, "")).Length <= 1)
            {
                return 1;
            }
            // 読み込んだPM情報をUIに反映させる。
            UserControl_StandardSettings.SetLoadingChangeFlag(true);
            // The loading flag is raised only while Pm2UI_Main copies the freshly read values into
            // the UI, and is lowered right after.
            SysPm.Pm2UI_Main();
            UserControl_StandardSettings.SetLoadingChangeFlag(false);
            // bkap becomes a copy of what was just read, so it matches the device after a
            // successful read.
            SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);

            return 0;
        }

        private async void buttonWrite_Click(object sender, RoutedEventArgs e)
        {
            // Only the log text depends on the tab; AntUHFWrite makes its own choice of port from
            // the same tab state.
            if (TabPort0.IsSelected)
            {
                SysPm.log.WriteLine("E,The UHF_ANT0_RS422 settings were written to the controller after pressing the write button.");
            }
            else
            {
                SysPm.log.WriteLine("E,The UHF_ANT1_RS422 settings were written to the controller after pressing the write button.");
            }
            // Screen values must be copied into ap before writing, because the write call takes no
            // settings argument.
            SysPm.UI2pm_MainAntUHF();

            // bkap is refreshed only on a 0 result, so after a failed write it still holds the
            // last values known to be on the device.
            if (await AntUHFWrite(true) == 0)
            {
                // RS422設定値を保存(書き込み成功時のみ)
                SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);
            }
        }

        /// -----------------------------------------------------------
        /// <summary>
        ///  UHF_ANT_RS422Ch0なRS422項目を書き込む。
        /// </summary>
        /// <returns>0:正常、1:異常</returns>
        /// -----------------------------------------------------------
        public async System.Threading.Tasks.Task<int> AntUHFWrite(bool bMsg)
        {
            // The write code follows the selected tab: UHF0 for port 0, UHF1 for port 1.
            EmWRC emWRC;
            if (TabPort0.IsSelected)
            {
                emWRC = EmWRC.UHF0;
            }
            else if (TabPort1.IsSelected)
            {
                emWRC = EmWRC.UHF1;
            }
            else
            {
                // With neither tab selected the method returns 1 before the bMsg check, so the
                // initialise path also fails in that state.
                return 1;
            }

            if (!bMsg)
            {
                // With bMsg false (the call made from an initialise handler) the port choice above
                // is replaced by UHF01, which covers both ports.
                emWRC = EmWRC.UHF01;    // アンテナの初期化から呼ばれた場合はRS422設定を全て書き込む
            }

            // The status of WriteSettingToDevice is returned unchanged; the callers treat 0 as
            // success.
            return await SysPm.WriteSettingToDevice(bMsg, emWRC, "", "");
        }

        /// <summary>
        /// Builds one controller command from rap's searched values for the selected port and sends
        /// it. Returns 1 when not connected. In dummy mode it instead saves ap to the dummy XML
        /// file, returning 1 if that throws and 0 otherwise.
        /// </summary>
        public async System.Threading.Tasks.Task<int> ControllerWrite()
        {
            int iRet = 0;
            // The connection check comes first, so nothing is built or saved while disconnected.
            if (SysPm.bConnected == false)
            {
                //未接続状態の場合は設定を反映しない。
                cMessageBox.Show(Properties.Resources.DeviceNotFound);
                return 1;
            }

            if (SysPm.bDmyEnable == false)
            {
                // Every command starts with this fixed prefix, and fields are appended after it as
                // name=value pairs.
                string stSTring = "PCcccc0SWRC";
                if (TabPort0.IsSelected)
                {
                    // Each field's value comes from a switch whose default is the fallback. For
                    // example, any data-bits value other than DataBits8 is sent as DATA_BIT_7.
                    stSTring += "uhf_com_config0.data_len=";
                    switch (SysPm.rap.sDataBitsAnt0)
                    {
                        case EmDataBits.DataBits8:
                            stSTring += "DATA_BIT_8,"; break;
                        default:
                            stSTring += "DATA_BIT_7,"; break;
                    }
                    stSTring += "uhf_com_config0.parity=";
                    switch (SysPm.rap.sParityAnt0)
                    {
                        case Parity.Odd:
                            stSTring += "PARITY_ODD,"; break;
                        case Parity.Even:
                            stSTring += "PARITY_EVEN,"; break;
                        default:
                            stSTring += "PARITY_NONE,"; break;
                    }
                    stSTring += "uhf_com_config0.stop_bit=";
                    switch (SysPm.rap.sStopBitsAnt0)
                    {
                        case StopBits.Two:
                            stSTring += "STOP_BIT_2,"; break;
                        default:
                            stSTring += "STOP_BIT_1,"; break;
                    }
                    stSTring += "uhf_com_config0.sta_num=";
                    // X02 gives uppercase hex of at least two digits, for example 10 becomes "0A"
                    // and 255 becomes "FF". This field has no trailing comma, so the next literal
                    // begins with one.
                    stSTring += SysPm.rap.sStationAnt0.ToString("X02");
                    stSTring += ",uhf_com_config0.baudrate=";
                    // Any baud rate not listed, including 115200 itself, falls to BPS_115200.
                    switch (SysPm.rap.sBaudRateAnt0)
                    {
                        case EmBaudRate.BaudRate9600:
                            stSTring += "BPS_9600,"; break;
                        case EmBaudRate.BaudRate19200:
                            stSTring += "BPS_19200,"; break;
                        case EmBaudRate.BaudRate38400:
                            stSTring += "BPS_38400,"; break;
                        case EmBaudRate.BaudRate57600:
                            stSTring += "BPS_57600,"; break;
                        case EmBaudRate.BaudRate230400:
                            stSTring += "BPS_230400,"; break;
                        case EmBaudRate.BaudRate460800:
                            stSTring += "BPS_460800,"; break;
                        case EmBaudRate.BaudRate921600:
                            stSTring += "BPS_921600,"; break;
                        default:
                            stSTring += "BPS_115200,"; break;
                    }
                    stSTring += "uhf_com_config0.line_mode=";
                    switch (SysPm.rap.sWires422Ant0)
                    {
                        case Em422Wires.FourWire:
                            stSTring += "LINE_MODE_4,"; break;
                        default:
                            stSTring += "LINE_MODE_2,"; break;
                    }
                    stSTring += "uhf_com_config0.terminator=";
                    // Only Terminated enables the terminator; every other value is sent as
                    // disabled.
                    EmTerminationResistance emTR = SysPm.rap.sTRAnt0;
                    if (emTR == EmTerminationResistance.Terminated)
                    {
                        stSTring += "TERMINATOR_ENABLE,";
                    }
                    else
                    {
                        stSTring += "TERMINATOR_DISABLE,";
                    }
                    // resp_send is the last field and ends with no comma, so "CKSU\r" is appended
                    // directly after its value.
                    stSTring += "uhf_com_config0.resp_send=";
                    switch (SysPm.rap.sResMethAnt0)
                    {
                        case EmResponseMethod.ResponseRequestMethod:
                            stSTring += "RESP_SEND_ON_REQUEST"; break;
                        default:
                            stSTring += "RESP_SEND_AUTO"; break;
                    }
                }
                // Checked separately from the port-0 block. If neither tab is selected, only the
                // prefix and "CKSU\r" are sent.
                if (TabPort1.IsSelected)
                {
                    stSTring += "uhf_com_config1.data_len=";
                    switch (SysPm.rap.sDataBitsAnt1)
                    {
                        case EmDataBits.DataBits8:
                            stSTring += "DATA_BIT_8,"; break;
                        default:
                            stSTring += "DATA_BIT_7,"; break;
                    }
                    stSTring += "uhf_com_config1.parity=";
                    switch (SysPm.rap.sParityAnt1)
                    {
                        case Parity.Odd:
                            stSTring += "PARITY_ODD,"; break;
                        case Parity.Even:
                            stSTring += "PARITY_EVEN,"; break;
                        default:
                            stSTring += "PARITY_NONE,"; break;
                    }
                    stSTring += "uhf_com_config1.stop_bit=";
                    switch (SysPm.rap.sStopBitsAnt1)
                    {
                        case StopBits.Two:
                            stSTring += "STOP_BIT_2,"; break;
                        default:
                            stSTring += "STOP_BIT_1,"; break;
                    }
                    stSTring += "uhf_com_config1.sta_num=";
                    stSTring += SysPm.rap.sStationAnt1.ToString("X02");
                    stSTring += ",uhf_com_config1.baudrate=";
                    switch (SysPm.rap.sBaudRateAnt1)
                    {
                        case EmBaudRate.BaudRate9600:
                            stSTring += "BPS_9600,"; break;
                        case EmBaudRate.BaudRate19200:
                            stSTring += "BPS_19200,"; break;
                        case EmBaudRate.BaudRate38400:
                            stSTring += "BPS_38400,"; break;
                        case EmBaudRate.BaudRate57600:
                            stSTring += "BPS_57600,"; break;
                        case EmBaudRate.BaudRate230400:
                            stSTring += "BPS_230400,"; break;
                        case EmBaudRate.BaudRate460800:
                            stSTring += "BPS_460800,"; break;
                        case EmBaudRate.BaudRate921600:
                            stSTring += "BPS_921600,"; break;
                        default:
                            stSTring += "BPS_115200,"; break;
                    }
                    stSTring += "uhf_com_config1.line_mode=";
                    switch (SysPm.rap.sWires422Ant1)
                    {
                        case Em422Wires.FourWire:
                            stSTring += "LINE_MODE_4,"; break;
                        default:
                            stSTring += "LINE_MODE_2,"; break;
                    }
                    stSTring += "uhf_com_config1.terminator=";
                    EmTerminationResistance emTR = SysPm.rap.sTRAnt1;
                    if (emTR == EmTerminationResistance.Terminated)
                    {
                        stSTring += "TERMINATOR_ENABLE,";
                    }
                    else
                    {
                        stSTring += "TERMINATOR_DISABLE,";
                    }
                    stSTring += "uhf_com_config1.resp_send=";
                    switch (SysPm.rap.sResMethAnt1)
                    {
                        case EmResponseMethod.ResponseRequestMethod:
                            stSTring += "RESP_SEND_ON_REQUEST"; break;
                        default:
                            stSTring += "RESP_SEND_AUTO"; break;
                    }
                }

                // The command ends with this suffix and a carriage return, for example
                // "...resp_send=RESP_SEND_AUTOCKSU\r".
                stSTring += "CKSU\r";
                // Every character appended here is ASCII, so the character count passed below
                // equals the byte count of sd.
                System.Text.Encoding Encode = System.Text.Encoding.GetEncoding("shift_jis");
                // Bytes配列に変換
                byte[] sd = Encode.GetBytes(stSTring);

                //チェックサム対応
                Communication.Comm_InternalCommandSet(sd, stSTring.Length);

                // Comm_InternalCommandSet receives the array itself, so any bytes it changes are
                // carried into s1 when the array is decoded back.
                string s1 = Encode.GetString(sd);
                // The finished text goes out as a raw command with EmWRC.DEFAULT and bMsg false;
                // the status becomes this method's result.
                iRet = await SysPm.WriteSettingToDevice(false, EmWRC.DEFAULT, s1, "");
            }
            else
            {
                // Dummy mode has no device, so ap is copied into bkap and written to
                // SysPm.DummyXML instead. iRet stays 0 unless the file write throws.
                SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);
                //設定値をファイルに出力
                try
                {
                    // Any exception is shown in full to the user, and the method returns 1.
                    SysPm.WriteAppInfoXMLData(SysPm.ap, SysPm.DummyXML);
                }
                catch (Exception ex)
                {
                    cMessageBox.Show(ex.ToString());
                    return 1;
                }
            }

            return iRet;
        }


        /// -----------------------------------------------------------
        /// <summary>
        ///  シングルモード・RS422通信、使えるポートのみ設定検索を有効にする。
        /// </summary>
        /// -----------------------------------------------------------
        private void CheckAntenna()
        {
            // A USB connection turns off both search buttons and skips the per-port checks.
            if (SysPm.rap.rbPS == EmPS.PS_USB)
            {
                buttonSearch_0.IsEnabled = false;
                buttonSearch_1.IsEnabled = false;
                return;
            }

            // Port 0 search is enabled only when its connector is UHF and its mode is one of the
            // two UHF communication modes. Any other combination disables the button.
            if (SysPm.rap.rbANTCN0 == EmANTCN.UHF && (SysPm.rap.wAnt0Mode == EmAntMode.UHFConversionCommunication || SysPm.rap.wAnt0Mode == EmAntMode.MicrowaveUHFCombinedCommunication))
            {
                buttonSearch_0.IsEnabled = true;

            }
            else
            {
                buttonSearch_0.IsEnabled = false;
            }

            // The same rule applies to port 1, using rbANTCN1 and wAnt1Mode.
            if (SysPm.rap.rbANTCN1 == EmANTCN.UHF && (SysPm.rap.wAnt1Mode == EmAntMode.UHFConversionCommunication || SysPm.rap.wAnt1Mode == EmAntMode.MicrowaveUHFCombinedCommunication))
            {
                buttonSearch_1.IsEnabled = true;

            }
            else
            {
                buttonSearch_1.IsEnabled = false;
            }
        }

        /// -----------------------------------------------------------
        /// <summary>
        ///  ユーザコントロールがロードされたとき
        /// </summary>
        /// <param name="sender">クリック元オブジェクト</param>
        /// <param name="e">クリック時イベント</param>
        /// -----------------------------------------------------------
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Both search counters and their ViewModel copies are reset on every load. Searches
            // from an earlier visit therefore no longer permit rebase to send restore fields.
            SearchedTimes0 = 0;
            SearchedTimes1 = 0;
            SetSearchTimes0(SearchedTimes0);
            SetSearchTimes1(SearchedTimes1);

            // Search-button availability is refreshed only when the control is visible at load
            // time.
            if (IsVisible)
            {
                CheckAntenna();
            }

        }
        /// -----------------------------------------------------------
        /// <summary>
        ///   再設定を行う
        /// </summary>
        /// <param name="antenna">アンテナポート O or 1</param>
        /// -----------------------------------------------------------
        private async void rebase(int antenna)
        {

            // rebase is async void, so callers return without waiting for its write and reboot to
            // finish. It sends the snapshot held in the tm* fields.
            string stSTring = "PCcccc0SWRC";
            if (SysPm.bDmyEnable == false)
            {
                // antenna picks the field prefix: 0 gives uhf_com_config0, 1 gives
                // uhf_com_config1. Any other value adds no fields.
                if (antenna == 0)
                {
                    // Fields are added only when this port's tab is still selected and at least
                    // one search succeeded since load. Otherwise the command is just the prefix
                    // and "CKSU\r".
                    if (TabPort0.IsSelected && SearchedTimes0 > 0)
                    {
                        stSTring += "uhf_com_config0.data_len=";
                        switch (tmDataBits)
                        {
                            case EmDataBits.DataBits8:
                                stSTring += "DATA_BIT_8,"; break;
                            default:
                                stSTring += "DATA_BIT_7,"; break;
                        }
                        stSTring += "uhf_com_config0.parity=";
                        switch (tmParity)
                        {
                            case Parity.Odd:
                                stSTring += "PARITY_ODD,"; break;
                            case Parity.Even:
                                stSTring += "PARITY_EVEN,"; break;
                            default:
                                stSTring += "PARITY_NONE,"; break;
                        }
                        stSTring += "uhf_com_config0.stop_bit=";
                        switch (tmStopBits)
                        {
                            case StopBits.Two:
                                stSTring += "STOP_BIT_2,"; break;
                            default:
                                stSTring += "STOP_BIT_1,"; break;
                        }
                        stSTring += "uhf_com_config0.sta_num=";
                        // The station is sent as at-least-two-digit uppercase hex, for example 5
                        // becomes "05". The following literal supplies the comma.
                        stSTring += tmSta.ToString("X02");
                        stSTring += ",uhf_com_config0.baudrate=";
                        switch (tmBaudRate)
                        {
                            case EmBaudRate.BaudRate9600:
                                stSTring += "BPS_9600,"; break;
                            case EmBaudRate.BaudRate19200:
                                stSTring += "BPS_19200,"; break;
                            case EmBaudRate.BaudRate38400:
                                stSTring += "BPS_38400,"; break;
                            case EmBaudRate.BaudRate57600:
                                stSTring += "BPS_57600,"; break;
                            case EmBaudRate.BaudRate230400:
                                stSTring += "BPS_230400,"; break;
                            case EmBaudRate.BaudRate460800:
                                stSTring += "BPS_460800,"; break;
                            case EmBaudRate.BaudRate921600:
                                stSTring += "BPS_921600,"; break;
                            default:
                                stSTring += "BPS_115200,"; break;
                        }
                        stSTring += "uhf_com_config0.line_mode=";
                        switch (tmWires)
                        {
                            case Em422Wires.FourWire:
                                stSTring += "LINE_MODE_4,"; break;
                            default:
                                stSTring += "LINE_MODE_2,"; break;
                        }
                        stSTring += "uhf_com_config0.terminator=";
                        EmTerminationResistance emTR = tmTR;
                        if (emTR == EmTerminationResistance.Terminated)
                        {
                            stSTring += "TERMINATOR_ENABLE,";
                        }
                        else
                        {
                            stSTring += "TERMINATOR_DISABLE,";
                        }
                        stSTring += "uhf_com_config0.resp_send=";
                        switch (tmRM)
                        {
                            case EmResponseMethod.ResponseRequestMethod:
                                stSTring += "RESP_SEND_ON_REQUEST"; break;
                            default:
                                stSTring += "RESP_SEND_AUTO"; break;
                        }
                    }
                }
                else if (antenna == 1)
                {
                    // Port 1 requires its own tab and at least one successful port-1 search.
                    if (TabPort1.IsSelected && SearchedTimes1 > 0)
                    {
                        stSTring += "uhf_com_config1.data_len=";
                        switch (tmDataBits)
                        {
                            case EmDataBits.DataBits8:
                                stSTring += "DATA_BIT_8,"; break;
                            default:
                                stSTring += "DATA_BIT_7,"; break;
                        }
                        stSTring += "uhf_com_config1.parity=";
                        switch (tmParity)
                        {
                            case Parity.Odd:
                                stSTring += "PARITY_ODD,"; break;
                            case Parity.Even:
                                stSTring += "PARITY_EVEN,"; break;
                            default:
                                stSTring += "PARITY_NONE,"; break;
                        }
                        stSTring += "uhf_com_config1.stop_bit=";
                        switch (tmStopBits)
                        {
                            case StopBits.Two:
                                stSTring += "STOP_BIT_2,"; break;
                            default:
                                stSTring += "STOP_BIT_1,"; break;
                        }
                        stSTring += "uhf_com_config1.sta_num=";
                        stSTring += tmSta.ToString("X02");
                        stSTring += ",uhf_com_config1.baudrate=";
                        switch (tmBaudRate)
                        {
                            case EmBaudRate.BaudRate9600:
                                stSTring += "BPS_9600,"; break;
                            case EmBaudRate.BaudRate19200:
                                stSTring += "BPS_19200,"; break;
                            case EmBaudRate.BaudRate38400:
                                stSTring += "BPS_38400,"; break;
                            case EmBaudRate.BaudRate57600:
                                stSTring += "BPS_57600,"; break;
                            case EmBaudRate.BaudRate230400:
                                stSTring += "BPS_230400,"; break;
                            case EmBaudRate.BaudRate460800:
                                stSTring += "BPS_460800,"; break;
                            case EmBaudRate.BaudRate921600:
                                stSTring += "BPS_921600,"; break;
                            default:
                                stSTring += "BPS_115200,"; break;
                        }
                        stSTring += "uhf_com_config1.line_mode=";
                        switch (tmWires)
                        {
                            case Em422Wires.FourWire:
                                stSTring += "LINE_MODE_4,"; break;
                            default:
                                stSTring += "LINE_MODE_2,"; break;
                        }
                        stSTring += "uhf_com_config1.terminator=";
                        EmTerminationResistance emTR = tmTR;
                        if (emTR == EmTerminationResistance.Terminated)
                        {
                            stSTring += "TERMINATOR_ENABLE,";
                        }
                        else
                        {
                            stSTring += "TERMINATOR_DISABLE,";
                        }
                        stSTring += "uhf_com_config1.resp_send=";
                        switch (tmRM)
                        {
                            case EmResponseMethod.ResponseRequestMethod:
                                stSTring += "RESP_SEND_ON_REQUEST"; break;
                            default:
                                stSTring += "RESP_SEND_AUTO"; break;
                        }
                    }
                }
            }

            // Framing and checksum handling match ControllerWrite.
            stSTring += "CKSU\r";
            System.Text.Encoding Encode = System.Text.Encoding.GetEncoding("shift_jis");
            // Bytes配列に変換
            byte[] sd = Encode.GetBytes(stSTring);

            //チェックサム対応
            Communication.Comm_InternalCommandSet(sd, stSTring.Length);

            string s1 = Encode.GetString(sd);
            // The write result is not checked; the reboot below runs in either case.
            await SysPm.WriteSettingToDevice(false, EmWRC.DEFAULT, s1, "");

            // 再起動
            await SysPm.DeviceRebootExec("設定変更できませんでした。変更前の設定に戻ります。", true, "", true, "");
            // This line is logged once the reboot call returns, whatever the reboot reported.
            SysPm.log.WriteLine("E, Due to the unsuccessful change. Controller settings have been reverted to the previous state");
        }

        /// -----------------------------------------------------------
        /// <summary>
        ///  初期化（1ポート目）ボタンを押したとき
        /// </summary>
        /// <param name="sender">クリック元オブジェクト</param>
        /// <param name="e">クリック時イベント</param>
        /// -----------------------------------------------------------
        private async void buttonInitial0Click(object sender, RoutedEventArgs e)
        {
            //通信確立している場合に変更する旨のメッセージを出力
            MessageBoxResult button1 = MessageBoxResult.Yes;
            // The tm* snapshot is taken from ap before the dialog, so it holds port 0's values
            // even if the user then cancels.
            try
            {
                //現在の設定値を保存
                tmDataBits = SysPm.ap.wDataBitsAnt0;
                tmParity = SysPm.ap.wParityAnt0;
                tmStopBits = SysPm.ap.wStopBitsAnt0;
                tmSta = SysPm.ap.wStationAnt0;
                tmBaudRate = SysPm.ap.wBaudRateAnt0;
                tmWires = SysPm.ap.wWires422Ant0;
                tmTR = SysPm.ap.wTRAnt0;
                tmRM = SysPm.ap.wResMethAnt0;

                // The dialog offers OK/Cancel; either Yes or OK continues.
                button1 = cMessageBox.Show(Properties.Resources.ReaderWriterControllerInitialization, Properties.Resources.Confirm, cMessageBoxButton.OKCancel);
                if (button1 == MessageBoxResult.Yes || button1 == MessageBoxResult.OK)
                {
                    // The main UI stays disabled for the whole sequence; the finally block enables
                    // it again.
                    SysPm.UIDisableMain();

                    SysPm.log.WriteLine("E, The UHF_ANT0 settings were written to both controller and antenna after pressing the write button.");
                    // ControllerWrite sends rap, not ap. These are the search results that the
                    // search handler kept in rap.
                    if (await ControllerWrite() == 1)
                    {
                        //コントローラーの通信切断だった場合はコネクションを完全切断する
                        if (Communication.IS_Comm_Opened() == false)
                        {
                            // A closed link means a full disconnect. The finally block still runs
                            // after this return and calls the disconnect and enable routines
                            // again.
                            Communication.Comm_Close_Contoroller();
                            SysPm.UI4Disconnect();
                            SysPm.UIEnableMain();
                            return;
                        }
                        // A link that is still open means the controller refused the searched
                        // values, so rebase(0) sends back the snapshot and reboots.
                        SysPm.log.WriteLine("ER, Failed to set controller to search results");
                        rebase(0);
                        return;
                    }

                    // 再起動
                    if ((await SysPm.DeviceRebootExec(null, true, null, true, "")) != 0)
                    {
                        // When the reboot reports nonzero but the link is still open, the sequence
                        // continues to the antenna step.
                        if (Communication.IS_Comm_Opened() == false)
                        {
                            Communication.Comm_Close_Contoroller();
                            SysPm.UI4Disconnect();
                            SysPm.UIEnableMain();
                            return;
                        }
                    }

                    //RDW側の初期化処理
                    if (await SysPm.RDWT_ConnectionSettings_Initialization(0) != 0)
                    {
                        // A closed link after the antenna-side initialisation also shows a
                        // reconnect notice and opens the connect menu.
                        if (Communication.IS_Comm_Opened() == false)
                        {
                            // 未接続状態にする
                            Communication.Comm_Close_Contoroller();
                            SysPm.UI4Disconnect();
                            SysPm.UIEnableMain();

                            //再接続案内ダイアログを表示。
                            cMessageBox.Show(Properties.Resources.ConnectionDisconnectedRetry, Properties.Resources.Error, cMessageBoxButton.OK);
                            // The return sends control through finally, which resets the UI based
                            // on SysPm.bConnected.
                            SysPm.mainWin.page_MainMenu.ShowConnectMenu();
                            return;
                        }
                        // Antenna initialisation failed while the link stayed up, so the
                        // controller is restored from the snapshot.
                        SysPm.log.WriteLine("ER, Failed to set Antenna");
                        rebase(0);
                        return;
                    }

                    // With bMsg false, AntUHFWrite sends the UHF01 code for both ports, still
                    // requiring a tab to be selected.
                    if (await AntUHFWrite(false) == 1)
                    {
                        //コントローラーの通信切断だった場合はコネクションを完全切断する
                        if (Communication.IS_Comm_Opened() == false)
                        {
                            Communication.Comm_Close_Contoroller();
                            SysPm.UI4Disconnect();
                            SysPm.UIEnableMain();
                            return;
                        }
                        SysPm.log.WriteLine("ER, Failed to set controller");
                        rebase(0);
                        return;
                    }

                    //画面の項目の値を反映
                    SysPm.rap.sDataBitsAnt0 = SysPm.ap.wDataBitsAnt0;
                    // After all writes succeed, rap's port-0 search fields are set from ap, so the
                    // next ControllerWrite sends these values.
                    SysPm.rap.sParityAnt0 = SysPm.ap.wParityAnt0;
                    SysPm.rap.sStopBitsAnt0 = SysPm.ap.wStopBitsAnt0;
                    SysPm.rap.sStationAnt0 = SysPm.ap.wStationAnt0;
                    SysPm.rap.sBaudRateAnt0 = SysPm.ap.wBaudRateAnt0;
                    SysPm.rap.sWires422Ant0 = SysPm.ap.wWires422Ant0;
                    SysPm.rap.sTRAnt0 = SysPm.ap.wTRAnt0;
                    SysPm.rap.sResMethAnt0 = SysPm.ap.wResMethAnt0;

                    // 再起動
                    if ((await SysPm.DeviceRebootExec("", true, "", true, "")) != 0)
                    {
                        // A failed final reboot with the link still open just leaves the method
                        // through finally.
                        if (Communication.IS_Comm_Opened() == false)
                        {
                            Communication.Comm_Close_Contoroller();
                            SysPm.UI4Disconnect();
                            SysPm.UIEnableMain();
                            return;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every exit, including the early returns and any exception from the steps
                // above. The UI is set to connected or disconnected from SysPm.bConnected, then
                // the main UI is re-enabled.
                if (SysPm.bConnected)
                {
                    SysPm.UI4Connect(false);
                }
                else
                {
                    SysPm.UI4Disconnect();
                }
                SysPm.UIEnableMain();
            }
        }

        /// <summary>
        /// Port-1 version of the initialise sequence. It takes the snapshot from the Ant1 fields
        /// and calls rebase(1) on failure.
        /// </summary>
        private async void buttonInitial1Click(object sender, RoutedEventArgs e)
        {
            //通信確立している場合に変更する旨のメッセージを出力
            MessageBoxResult button1 = MessageBoxResult.Yes;
            // The snapshot is taken from ap's port-1 fields before confirmation, overwriting any
            // earlier port-0 snapshot.
            try
            {
                //現在の設定値を保存
                tmDataBits = SysPm.ap.wDataBitsAnt1;
                tmParity = SysPm.ap.wParityAnt1;
                tmStopBits = SysPm.ap.wStopBitsAnt1;
                tmSta = SysPm.ap.wStationAnt1;
                tmBaudRate = SysPm.ap.wBaudRateAnt1;
                tmWires = SysPm.ap.wWires422Ant1;
                tmTR = SysPm.ap.wTRAnt1;
                tmRM = SysPm.ap.wResMethAnt1;

                button1 = cMessageBox.Show(Properties.Resources.ReaderWriterControllerInitialization, Properties.Resources.Confirm, cMessageBoxButton.OKCancel);
                if (button1 == MessageBoxResult.Yes || button1 == MessageBoxResult.OK)
                {
                    SysPm.UIDisableMain();

                    SysPm.log.WriteLine("E,The UHF_ANT1 settings were written to both controller and antenna after pressing the write button.");
                    // Any nonzero result from ControllerWrite counts as failure here.
                    if (await ControllerWrite() != 0)
                    {
                        //コントローラーの通信切断だった場合はコネクションを完全切断する
                        if (Communication.IS_Comm_Opened() == false)
                        {
                            Communication.Comm_Close_Contoroller();
                            SysPm.UI4Disconnect();
                            SysPm.UIEnableMain();
                            return;
                        }
                        SysPm.log.WriteLine("ER, Failed to set controller to search results");
                        // With the link still open, rebase(1) restores port 1 from the snapshot,
                        // provided a port-1 search succeeded since load.
                        rebase(1);
                        return;
                    }

                    // 再起動
                    if ((await SysPm.DeviceRebootExec(null, true, null, true, "")) != 0)
                    {
                        if (Communication.IS_Comm_Opened() == false)
                        {
                            Communication.Comm_Close_Contoroller();
                            SysPm.UI4Disconnect();
                            SysPm.UIEnableMain();
                            return;
                        }
                    }

                    //RDW側の初期化処理
                    if (await SysPm.RDWT_ConnectionSettings_Initialization(1) != 0)
                    {
                        // A closed link after antenna initialisation disconnects and returns; no
                        // reconnect notice is shown on this path.
                        if (Communication.IS_Comm_Opened() == false)
                        {
                            // 未接続状態にする
                            Communication.Comm_Close_Contoroller();
                            SysPm.UI4Disconnect();
                            SysPm.UIEnableMain();

                            return;
                        }
                        SysPm.log.WriteLine("ER, Failed to set Antenna");
                        rebase(1);
                        return;
                    }

                    // Writes both ports' settings with the UHF01 code; any nonzero result starts
                    // the same recovery as above.
                    if (await AntUHFWrite(false) != 0)
                    {
                        //コントローラーの通信切断だった場合はコネクションを完全切断する
                        if (Communication.IS_Comm_Opened() == false)
                        {
                            Communication.Comm_Close_Contoroller();
                            SysPm.UI4Disconnect();
                            SysPm.UIEnableMain();
                            return;
                        }
                        SysPm.log.WriteLine("ER, Failed to set controller");
                        rebase(1);
                        return;
                    }

                    //画面の項目の値を反映
                    SysPm.rap.sDataBitsAnt1 = SysPm.ap.wDataBitsAnt1;
                    // On success rap's port-1 search fields are set from ap, so rap matches what
                    // was written.
                    SysPm.rap.sParityAnt1 = SysPm.ap.wParityAnt1;
                    SysPm.rap.sStopBitsAnt1 = SysPm.ap.wStopBitsAnt1;
                    SysPm.rap.sStationAnt1 = SysPm.ap.wStationAnt1;
                    SysPm.rap.sBaudRateAnt1 = SysPm.ap.wBaudRateAnt1;
                    SysPm.rap.sWires422Ant1 = SysPm.ap.wWires422Ant1;
                    SysPm.rap.sTRAnt1 = SysPm.ap.wTRAnt1;
                    SysPm.rap.sResMethAnt1 = SysPm.ap.wResMethAnt1;


                    // 再起動
                    if ((await SysPm.DeviceRebootExec("", true, "", true, "")) != 0)
                    {
                        // Only a closed link is handled here; a nonzero reboot result with an open
                        // link ends normally through finally.
                        if (Communication.IS_Comm_Opened() == false)
                        {
                            Communication.Comm_Close_Contoroller();
                            SysPm.UI4Disconnect();
                            SysPm.UIEnableMain();
                            return;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Restores the UI from the final connection state on every exit path, then
                // re-enables the main UI.
                if (SysPm.bConnected)
                {
                    SysPm.UI4Connect(false);
                }
                else
                {
                    SysPm.UI4Disconnect();
                }
                SysPm.UIEnableMain();
            }
        }
    }
}
