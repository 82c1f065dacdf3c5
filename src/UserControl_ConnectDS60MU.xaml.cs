/*
 * Provides the connect and disconnect panel, whose button pair follows SysPm.bConnected.
 * Connecting reads the interface chosen on the tab control. It copies that interface's settings
 * from its sub-control into SysPm.ap, sets the current interface, station number and window title,
 * and validates IP addresses. It then copies SysPm.ap into SysPm.rap and opens the link through
 * Communication unless validation cancelled or dummy mode is on. Success records the last
 * connection and offers to open the main menu; failure reports an error and disconnects.
 * Disconnecting asks first, stops communication, then waits a bounded time for the keep-alive to
 * end.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using DS60MUComm;

namespace DS60MUApp
{
    public partial class UserControl_ConnectDS60MU : UserControl
    {
        public UserControl_ConnectDS60MU()
        {
            InitializeComponent();
            // Called here and again on Loaded because the connection state can change between
            // construction and display.
            UpdateButtonsVisibility();   // 初期状態で切り替えを実行

            // デバッグ用
            if (SysPm.rap.bcMsgBoxTextBtn == true)
            {
                // The two message-box test buttons appear only when the flag in SysPm.rap is set;
                // otherwise they keep their XAML visibility.
                TEST_Large.Visibility = Visibility.Visible;
                TEST_Small.Visibility = Visibility.Visible;
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateButtonsVisibility();   // 条件に基づき切り替えを実行
        }

        /// <summary>
        /// Exactly one of the two buttons is visible at a time. Hidden rather than Collapsed keeps
        /// both occupying the same layout space.
        /// </summary>
        public void UpdateButtonsVisibility()
        {
            if (SysPm.bConnected == true)
            {
                BTN_DisConnect.Visibility = Visibility.Visible;
                BTN_Connect.Visibility = Visibility.Hidden;
            }
            else
            {
                BTN_DisConnect.Visibility = Visibility.Hidden;
                BTN_Connect.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Validity means IPAddress.Parse does not throw. The parser's failure is logged and turned
        /// into false, and Parse is not restricted to IPv4 forms.
        /// </summary>
        private static bool IsValidIPv4(string address)
        {
            bool bRet = true;

            try
            {
                System.Net.IPAddress.Parse(address);
            }
            catch (Exception ex)
            {
                SysPm.log.WriteLine("D,Invalid IPv4 IP Address " + ex.Message);
                bRet = false;
            }
            return bRet;
         }

        /// <summary>
        /// Uses the same parse-and-catch test as the IPv4 check. Only the log text differs.
        /// </summary>
        private static bool IsValidIPv6(string address)
        {
            bool bRet = true;

            try
            {
                System.Net.IPAddress.Parse(address);
            }
            catch (Exception ex)
            {
                SysPm.log.WriteLine("D,Invalid IPv6 IP Address " + ex.Message);
                bRet = false;
            }
            return bRet;
        }

        private async void BTN_Connect_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,Connect Click");
            // The connect menu tabs and the main-menu button are locked for the whole attempt and
            // unlocked again at the end, whatever the outcome.
            if (SysPm.mainWin != null && SysPm.mainWin.page_ConnectMenu != null)
            {
                SysPm.mainWin.page_ConnectMenu.TabCTL_ConnectMenu.IsEnabled = false;
                SysPm.mainWin.page_ConnectMenu.BTN_ShowMainMenu.IsEnabled = false;
            }
            BTN_Connect.IsEnabled = false;

            // The password buffer is cleared before each attempt.
            Communication.passwordBuff = "";
            bool bCancel = false;
            bool bRet;

            // The selected tab's value is numeric text cast to EmConnect. Text that is not a
            // number would make int.Parse throw.
            EmConnect nKind = (EmConnect)int.Parse(TabInterface.SelectedValue.ToString());

            switch (nKind)
            {
                case EmConnect.USB:
                    string strComNo = SysPm.GetUsbComNo("04DD", "A020");
	                // An empty result means no port was found for the given identifiers.
	                if (strComNo != "")
                    {
                        SysPm.ap.sComNoUSB = strComNo;                        // USBのCOMポート番号
                        SysPm.NowIF = EmConnect.USB;
                        SysPm.NowStationNo = 0;
                        SysPm.mainWin.Title = SysPm.strMainTitle + Properties.Resources.USBConnectedWithBrakets;
                    }
                    else
                    {
                        // With no port found, dummy mode still records USB as the interface.
                        // Otherwise the message depends on MaxUSBCom, with 2 or more giving the
                        // multiple-device error. In all three branches bCancel is set, so no real
                        // open is attempted.
                        if (SysPm.bDmyEnable)
                        {
                            SysPm.NowIF = EmConnect.USB;
                            SysPm.NowStationNo = 0;
                            SysPm.mainWin.Title = SysPm.strMainTitle + Properties.Resources.USBConnectedWithBrakets;
                        }
                        else if (SysPm.MaxUSBCom >= 2)
                        {
                            cMessageBox.Show(Properties.Resources.MultiUSBConnectError, Properties.Resources.Error, MessageBoxButton.OK);
                        }
                        else
                        {
                            cMessageBox.Show(Properties.Resources.NotFoundByUSB, Properties.Resources.Error, MessageBoxButton.OK);
                        }
                        bCancel = true;
                    }
                    break;
                case EmConnect.RS232C:
                    string strSel = "";

                    // Only the port combo is null-checked, so an empty selection stores an empty
                    // port name. The other combos are read directly and their numeric text is cast
                    // to the matching enum.
                    if (CTL_ConnectRS232C.comboBox1.SelectedValue != null)
                    {
                        strSel = CTL_ConnectRS232C.comboBox1.SelectedValue.ToString();
                    }
                    SysPm.ap.sComNo232c = strSel;

                    strSel = CTL_ConnectRS232C.comboBox2.SelectedValue.ToString();
                    SysPm.ap.DataBits232c = (EmDataBits)int.Parse(strSel);

                    strSel = CTL_ConnectRS232C.comboBox3.SelectedValue.ToString();
                    SysPm.ap.Parity232c = (System.IO.Ports.Parity)int.Parse(strSel);

                    strSel = CTL_ConnectRS232C.comboBox4.SelectedValue.ToString();
                    SysPm.ap.StopBits232c = (System.IO.Ports.StopBits)int.Parse(strSel);

                    strSel = CTL_ConnectRS232C.comboBox5.SelectedValue.ToString();
                    SysPm.ap.BaudRate232c = (EmBaudRate)int.Parse(strSel);

                    strSel = CTL_ConnectRS232C.comboBox7.SelectedValue.ToString();
                    SysPm.ap.handshake232c = (System.IO.Ports.Handshake)int.Parse(strSel);

                    SysPm.NowIF = EmConnect.RS232C;
                    SysPm.NowStationNo = 0;
                    SysPm.mainWin.Title = SysPm.strMainTitle + Properties.Resources.RS232CConnectedWithBrakets;

                    break;
                case EmConnect.RS422:
                    strSel = "";

                    if (CTL_ConnectRS422.comboBox1.SelectedValue != null)
                    {
                        strSel = CTL_ConnectRS422.comboBox1.SelectedValue.ToString();
                    }
                    SysPm.ap.sComNo422 = strSel;

                    strSel = CTL_ConnectRS422.comboBox2.SelectedValue.ToString();
                    SysPm.ap.DataBits422 = (EmDataBits)int.Parse(strSel);

                    strSel = CTL_ConnectRS422.comboBox3.SelectedValue.ToString();
                    SysPm.ap.Parity422 = (System.IO.Ports.Parity)int.Parse(strSel);

                    strSel = CTL_ConnectRS422.comboBox4.SelectedValue.ToString();
                    SysPm.ap.StopBits422 = (System.IO.Ports.StopBits)int.Parse(strSel);

                    strSel = CTL_ConnectRS422.comboBox5.SelectedValue.ToString();
                    SysPm.ap.BaudRate422 = (EmBaudRate)int.Parse(strSel);

                    strSel = CTL_ConnectRS422.comboBox6.SelectedValue.ToString();
                    SysPm.ap.Station422 = int.Parse(strSel);

                    strSel = CTL_ConnectRS422.comboBox7.SelectedValue.ToString();
                    SysPm.ap.Wires422 = (Em422Wires)int.Parse(strSel);

                    strSel = CTL_ConnectRS422.comboBox8.SelectedValue.ToString();
                    SysPm.ap.TR422 = (EmTerminationResistance)int.Parse(strSel);

                    strSel = CTL_ConnectRS422.comboBox9.SelectedValue.ToString();
                    SysPm.ap.handshake422 = (System.IO.Ports.Handshake)int.Parse(strSel);

                    SysPm.NowIF = EmConnect.RS422;
                    // RS422 is the only interface whose station number comes from the user, from
                    // comboBox6; all others use 0.
                    SysPm.NowStationNo = SysPm.ap.Station422;
                    SysPm.mainWin.Title = SysPm.strMainTitle + Properties.Resources.RS422ConnectedWithBrakets;

                    break;
                case EmConnect.IPv4:
                    if (CTL_ConnectIPV4.TXT_Station1.Text == null)
                    {
                        CTL_ConnectIPV4.TXT_Station1.Text = "";
                    }
                    if (CTL_ConnectIPV4.TXT_Station2.Text == null)
                    {
                        CTL_ConnectIPV4.TXT_Station2.Text = "";
                    }
                    if (CTL_ConnectIPV4.TXT_Station3.Text == null)
                    {
                        CTL_ConnectIPV4.TXT_Station3.Text = "";
                    }
                    if (CTL_ConnectIPV4.TXT_Station4.Text == null)
                    {
                        CTL_ConnectIPV4.TXT_Station4.Text = "";
                    }

                    // Any empty octet rejects the address before it is joined and parsed.
                    if (string.IsNullOrEmpty(CTL_ConnectIPV4.TXT_Station1.Text) || string.IsNullOrEmpty(CTL_ConnectIPV4.TXT_Station2.Text) 
                        || string.IsNullOrEmpty(CTL_ConnectIPV4.TXT_Station3.Text) || string.IsNullOrEmpty(CTL_ConnectIPV4.TXT_Station4.Text))
                    {
                        cMessageBox.Show("IPv4のIPアドレスが不正です。", Properties.Resources.Error, MessageBoxButton.OK);
                        bCancel = true;
                    }
                    else
                    {
                        string strWork = CTL_ConnectIPV4.TXT_Station1.Text + "." + CTL_ConnectIPV4.TXT_Station2.Text + "." +
                            CTL_ConnectIPV4.TXT_Station3.Text + "." + CTL_ConnectIPV4.TXT_Station4.Text;

                        if (!IsValidIPv4(strWork))
                        {
                            cMessageBox.Show("IPv4のIPアドレスが不正です。", Properties.Resources.Error, MessageBoxButton.OK);
                            bCancel = true;
                        }
                        // ブロードキャストアドレスの確認
                        else if (CTL_ConnectIPV4.TXT_Station4.Text == "255" || CTL_ConnectIPV4.TXT_Station4.Text == "0")
                        {
                            cMessageBox.Show("IPv4のIPアドレスが不正です。", Properties.Resources.Error, MessageBoxButton.OK);
                            bCancel = true;
                        }
                        else
                        {
                            SysPm.ap.IPv4Address = strWork;

                            strWork = CTL_ConnectIPV4.comboBoxPort.SelectedValue.ToString();
                            // The port combo also holds numeric text, cast to EmEthernetPort.
                            SysPm.ap.IPv4Port = (EmEthernetPort)int.Parse(strWork);

                            // IPv4 の処理
                            SysPm.NowIF = EmConnect.IPv4;
                            SysPm.NowStationNo = 0;
                            SysPm.mainWin.Title = SysPm.strMainTitle + Properties.Resources.EthernetConnectedWithBrackets + SysPm.ap.IPv4Address + Properties.Resources.EthernetClosingBracets;
                        }
                    }
                    break;
                case EmConnect.IPv6:
                    if (CTL_ConnectIPV6.TXT_Station1.Text == null)
                    {
                        CTL_ConnectIPV6.TXT_Station1.Text = "";
                    }

                    string strWkIPv6 = CTL_ConnectIPV6.TXT_Station1.Text;

                    // An empty string is rejected before parsing, and anything IPAddress.Parse
                    // refuses is rejected after.
                    if (strWkIPv6 == "" || !IsValidIPv6(strWkIPv6))
                    {
                        cMessageBox.Show("IPv6のIPアドレスが不正です。", Properties.Resources.Error, MessageBoxButton.OK);
                        bCancel = true;
                    }
                    else
                    {
                        SysPm.ap.IPv6Address = strWkIPv6;
                        strWkIPv6 = CTL_ConnectIPV6.comboBoxPort.SelectedValue.ToString();
                        SysPm.ap.IPv6Port = (EmEthernetPort)int.Parse(strWkIPv6);
                        SysPm.NowIF = EmConnect.IPv6;
                        SysPm.NowStationNo = 0;
                        SysPm.mainWin.Title = SysPm.strMainTitle + Properties.Resources.EthernetConnectedWithBrackets + SysPm.ap.IPv6Address + Properties.Resources.EthernetClosingBracets;
                    }
                    break;
                default:
                    break;
            }

            // The auto-connect choice is stored from whatever NowIF holds at this point, before
            // the open is attempted.
            if (CHK_AutoConnect.IsChecked == true)
            {
                SysPm.ap.AutoConnect = SysPm.NowIF;
                SysPm.ap.bAutoConnectFlg = true;     // 自動接続が有効
            }

            // 念の為、ディープコピーしておく
            SysPm.PmDeepCopy(SysPm.ap, ref SysPm.rap);

            // bRet stays false when the attempt was cancelled or dummy mode is on, so only the
            // real open below can make it true.
            bRet = false;

            // ボタンのキャンセルだった場合は接続処理をキャンセルする（ダミー接続は無効の場合のみ実行）
            if (!bCancel && !SysPm.bDmyEnable)
            {
                // Runs only when validation did not cancel and dummy mode is off.
                bRet = await Communication.Comm_Open_Contoroller();
            }

            if (SysPm.bDmyEnable == true)
            {
                // Dummy mode counts as connected even if validation cancelled, and it takes the
                // success branch below.
                SysPm.bConnected = true;           // ダミー接続の場合は強制的に接続モードにする
            }

            if (bRet || SysPm.bDmyEnable == true)
            {
                // 現在接続できているコネクションの設定を保存(自動接続用)
                if (SysPm.NowIF != EmConnect.None && SysPm.NowIF != EmConnect.Unknown)
                {
                    SysPm.ap.LastConnect = SysPm.NowIF;

                    // COMポート番号を保存
                    if (SysPm.NowIF == EmConnect.RS232C)
                    {
                        SysPm.sLastComNo232c = SysPm.ap.sComNo232c;
                    }
                    else if (SysPm.NowIF == EmConnect.RS422)
                    {
                        SysPm.sLastComNo422 = SysPm.ap.sComNo422;
                    }
                }

                // 機器情報を開く。
                if (cMessageBox.Show(Properties.Resources.ConnectionStarted, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    SysPm.OpenMainMenu();
                }
            }
            else
            {
                // The error message is skipped when the user cancelled the password prompt, or
                // when validation already showed its own message. DisconnectDevice runs on every
                // failure.
                if (Communication.bPasswordCanceled == false && bCancel == false)
                {
                    cMessageBox.Show(SysPm.GetMsgNotConnected(), Properties.Resources.Error);
                }
                SysPm.DisconnectDevice();
            }

            if (SysPm.mainWin != null && SysPm.mainWin.page_ConnectMenu != null)
            {
                // Undoes the lock taken at the start of the attempt, on both success and failure.
                SysPm.mainWin.page_ConnectMenu.TabCTL_ConnectMenu.IsEnabled = true;
                SysPm.mainWin.page_ConnectMenu.BTN_ShowMainMenu.IsEnabled = true;
            }
            BTN_Connect.IsEnabled = true;

            // ボタンの表示を調整
            UpdateButtonsVisibility();
        }

        private void CHK_AutoConnect_Checked(object sender, RoutedEventArgs e)
        {
            // 通電時自動接続をすぐに有効に変更
            SysPm.ap.AutoConnect = SysPm.NowIF;
            SysPm.ap.bAutoConnectFlg = true;     // 自動接続が有効
        }

        private void CHK_AutoConnect_Unchecked(object sender, RoutedEventArgs e)
        {
            // 通電時自動接続をすぐに無効に変更
            SysPm.ap.AutoConnect = EmConnect.None;
            SysPm.ap.bAutoConnectFlg = false;     // 自動接続が無効
        }

        private async void BTN_DisConnect_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,Disconnect Click");
            // When not connected the click does nothing, including no button refresh.
            if (SysPm.bConnected == true)
            {
                // Disabled during the dialog and shutdown so the handler cannot run twice.
                BTN_DisConnect.IsEnabled = false;

                if (cMessageBox.Show(Properties.Resources.DisconnectCurrentConnection, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    SysPm.log.WriteLine("E,Comm Stop by DisConnect Button.");
                    // 通信を止める
                    await SysPm.Comm_Disconnect();

                    // 切断することを伝える・
                    SysPm.DisconnectDevice();

                    // Connect stays disabled while waiting, so a new connection cannot start
                    // before the keep-alive has stopped.
                    BTN_Connect.IsEnabled = false;
                    Communication.passwordBuff = "";

                    // Keep Aliveのスレッド終了を待つ
                    for (int i = 0; i < 7; i++)
                    {
                        // Up to 7 polls 300 ms apart, at most 2100 ms in total. Stopping at i = 2
                        // logs 900 ms.
                        await Task.Delay(300);
                        if (Communication.QuestEndKeepAlive() == true)
                        {
                            SysPm.log.WriteLine("D,Wait end " + ((i * 300) + 300).ToString() + "ms  for Keep Alive Stop");
                            break;
                        }
                    }

                    // Re-enabled after the wait, whether or not the keep-alive reported that it
                    // ended.
                    BTN_Connect.IsEnabled = true;
                }
                BTN_DisConnect.IsEnabled = true;

                // ボタンの表示を調整
                UpdateButtonsVisibility();
            }
        }

        /// <summary>
        /// Debug only: shows a short test dialog through cMessageBox and echoes the button pressed.
        /// </summary>
        private void TEST_Small_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = cMessageBox.Show("こっちは小６７８９０１２３４５６７８９０", "Small", MessageBoxButton.OK);
            test(result);
        }

        private void TEST_Large_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = cMessageBox.Show("デバッグウインドウを表示しますか。\ra\r全角で２０文字を超えると大きいほうのＭｅｓｓａｇｅＢｏｘです。このように広くなります０１２３４５６７。\ra\ra", "Large", MessageBoxButton.YesNoCancel);
            test(result);
            // In the large test, Yes also opens the debug window.
            if (result == MessageBoxResult.Yes)
            {
                WindowsDebug wd = new WindowsDebug();
                wd.Show();
            }
        }
        /// <summary>
        /// Reports a cMessageBox result through the standard message box. Values other than OK,
        /// Yes, No and Cancel fall to the default case.
        /// </summary>
        private void test(MessageBoxResult ret)
        {
            switch(ret)
            {                
                case MessageBoxResult.OK:
                    System.Windows.MessageBox.Show("ＯＫ");
                    break;
                case MessageBoxResult.Yes:
                    System.Windows.MessageBox.Show("はい");
                    break;
                case MessageBoxResult.No:
                    System.Windows.MessageBox.Show("いいえ");
                    break;
                case MessageBoxResult.Cancel:
                    System.Windows.MessageBox.Show("キャンセル");
                    break;
                default:
                    System.Windows.MessageBox.Show("どれでもない");
                    break;
            }
        }
    }
}
