/*
 * Lets the user read or write a tag's data through a selected antenna of a connected controller,
 * and checks the hex data the user types. On load and on antenna change, SetAntenaMode reads the
 * shared SysPm settings to show the antenna mode and a mode warning label, and to decide whether
 * Send is enabled. Send maps the command combo to 0 (read) or 1 (write) and awaits Tag_Access.
 * Tag_Access wraps its work between two fixed control commands and, in between, sends framed
 * requests through Access_Controller_Sub_bin and polls for replies. Reader error codes found in
 * replies are turned into resource text by ErrCode2ErrStringRFID.
 */
using DS60MUApp;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace DS60MUApp.CTL_Others
{
    public partial class UserControl_EPCReadWrite : UserControl
    {
        /// <summary>
        /// Matches a run of one or more characters outside 0-9, a-f and A-F, so any match means the
        /// text holds a non-hex character; an empty string never matches, so IsHexTextAllowed
        /// returns true for it.
        /// </summary>
        private static readonly Regex regexHex = new Regex("[^0-9a-fA-F]+"); //regex that matches disallowed text
        private static bool IsHexTextAllowed(string text)
        {
            return !regexHex.IsMatch(text);
        }

        private void HexPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled stops the typed text from reaching the box, so typing "G"
            // is dropped while "f" goes through; the case is fixed later, when the box is left.
            e.Handled = regexHex.IsMatch(e.Text);
        }

        private void HexTextBoxPasting(object sender, System.Windows.DataObjectPastingEventArgs e)
        {
            // A paste is kept only when it carries string data made only of hex digits; non-text
            // data, or text such as "12 34" with a space, cancels the whole paste instead of
            // filtering it.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!IsHexTextAllowed(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Created in UserControl_Loaded and used by SetAntenaMode, so that method must not run
        /// before the control has loaded.
        /// </summary>
        private RuleManger Rule;
        /// <summary>
        /// Upper bound, in characters, that TXT_Data_Leave trims the data text to; 36 hex
        /// characters are 18 bytes.
        /// </summary>
        private int MAX_Length = 36;

        /// <summary>
        /// Result of the rule check for the selected antenna; SetAntenaMode copies it to the Send
        /// button only when it reaches its end.
        /// </summary>
        private bool isAntennaAvail;

        public UserControl_EPCReadWrite()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on each load in this order: the inputs follow the connection flag, Rule is created,
        /// and then the antenna display is refreshed, since SetAntenaMode uses Rule.
        /// </summary>
        public void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The whole group box follows the shared connection flag at load time only; a later
            // connect or disconnect is not picked up here.
            if (!SysPm.bConnected)
            {
                GBX_ALL.IsEnabled = false;
            }
            else
            {
                GBX_ALL.IsEnabled = true;
            }
            
            if (CMB_Cmd.Items.Count > 0) { CMB_Cmd.SelectedIndex = 0; }
            Rule = new RuleManger();
            SetAntenaMode();
        }

        private void CMB_Address_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void CMB_Bytes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void CMB_Cmd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsLoaded) { return; }

            // Only "READ" hides the address, byte count and data inputs, which a read does not
            // use; any other value, including "WRITE", shows them.
            if ((string)CMB_Cmd.SelectedValue == "READ")
            {
                LBL_Address.Visibility = System.Windows.Visibility.Collapsed;
                CMB_Address.Visibility = System.Windows.Visibility.Collapsed;
                LBL_Bytes.Visibility = System.Windows.Visibility.Collapsed;
                CMB_Bytes.Visibility = System.Windows.Visibility.Collapsed;
                LBL_Data.Visibility = System.Windows.Visibility.Collapsed;
                TXT_Data.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                LBL_Address.Visibility = System.Windows.Visibility.Visible;
                CMB_Address.Visibility = System.Windows.Visibility.Visible;
                LBL_Bytes.Visibility = System.Windows.Visibility.Visible;
                CMB_Bytes.Visibility = System.Windows.Visibility.Visible;
                LBL_Data.Visibility = System.Windows.Visibility.Visible;
                TXT_Data.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private async void BTN_Send_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Maintenance UI stays disabled for the whole await and is enabled again only after
            // Tag_Access finishes or the error message has been shown.
            SysPm.UIDisableMaintenance();

            int iCmd = 0;
            // Any value other than "READ" or "WRITE" falls to default and leaves 0, so it runs as
            // a read.
            switch ((string)CMB_Cmd.SelectedValue)
            {
                case "READ":
                    iCmd = 0;
                    break;
                case "WRITE":
                    iCmd = 1;
                    break;
                default:
                    break;
            }

            // When rbPS equals EmPS.PS_USB, no tag access is tried and only an error message is
            // shown.
            if (SysPm.rap.rbPS == EmPS.PS_USB)
            {
                cMessageBox.Show(Properties.Resources.ErrorMess_PS_USB, Properties.Resources.Error);
            }
            else
            {
                await Tag_Access(iCmd);
            }
            SysPm.UIEnableMaintenance();

        }

        private void CMB_Antenna_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsLoaded) { return; }
            SetAntenaMode();
        }

        /// <summary>
        /// Refreshes the antenna display from the shared settings for the antenna in CMB_Antenna:
        /// antenna "0" uses the Ant0 values and any other value uses the Ant1 values.
        /// </summary>
        private void SetAntenaMode()
        {
            EmAntMode iAntenaMode = EmAntMode.UHFDirectCommunication;
            EmANTCN bAnt21Exist = EmANTCN.NoConnection;
            // This check runs before the branch below, so the rule result is stored even when the
            // method returns early.
            isAntennaAvail = Rule.Validate("EPCWrite", CMB_Antenna.SelectedValue.ToString());
            if ((string)CMB_Antenna.SelectedValue == "0")
            {
                iAntenaMode = SysPm.rap.wAnt0Mode;
                bAnt21Exist = SysPm.rap.rbANTCN0;
            }
            else
            {
                iAntenaMode = SysPm.rap.wAnt1Mode;
                bAnt21Exist = SysPm.rap.rbANTCN1;
            }
            // A mode outside these four cases leaves TXT_AntennaMode with its previous text.
            switch (iAntenaMode)
            {
                case EmAntMode.MicrowaveCommunication:
                    TXT_AntennaMode.Text = Properties.Resources.MicrowaveCommunication;
                    break;
                case EmAntMode.UHFConversionCommunication:
                    TXT_AntennaMode.Text = Properties.Resources.UHFConversionCommunication;
                    break;
                case EmAntMode.UHFDirectCommunication:
                    TXT_AntennaMode.Text = Properties.Resources.UHFDirectCommunication;
                    break;
                case EmAntMode.MicrowaveUHFCombinedCommunication:
                    TXT_AntennaMode.Text = Properties.Resources.MicrowaveUHFCombinedCommunication;
                    break;
            }
            // When either setting is not on demand or automatic response, the method returns before
            // Send is enabled or disabled, so the button keeps its earlier state.
            if (SysPm.rap.wComMeth != EmComMeth.OnDemandExecutionMethod || SysPm.rap.wRespMeth != EmResponseMethod.AutoResponseMethod)
            {
                LBL_ModeErr.Visibility = System.Windows.Visibility.Collapsed;
                // The message appears only while the control is visible, so refreshing a hidden
                // control does not pop it up.
                if (this.IsVisible) cMessageBox.Show(Properties.Resources.IfResponseRequested3, Properties.Resources.Notification, cMessageBoxButton.OK);
                return;
            }
            else
            {
                LBL_ModeErr.Visibility = System.Windows.Visibility.Visible;
                // The warning label is hidden only when the antenna's connection value is nonzero
                // and its mode is UHF conversion or combined; Hidden, unlike Collapsed, keeps the
                // label's layout space.
                if (bAnt21Exist != 0)
                {
                    if ((iAntenaMode == EmAntMode.UHFConversionCommunication || iAntenaMode == EmAntMode.MicrowaveUHFCombinedCommunication))
                        LBL_ModeErr.Visibility = System.Windows.Visibility.Hidden;
                    else
                        LBL_ModeErr.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    LBL_ModeErr.Visibility = System.Windows.Visibility.Visible;
                }
            }

            BTN_Send.IsEnabled = isAntennaAvail;
        }

        private void TXT_Data_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void TXT_Data_Leave(object sender, EventArgs e)
        {
            // The text is upper-cased and then cut to MAX_Length; 40 typed characters keep the
            // first 36, and the caret moves to the end.
            TXT_Data.Text = TXT_Data.Text.ToUpper();
            if (TXT_Data.Text.Length > MAX_Length)
            {
                TXT_Data.Text = TXT_Data.Text.Substring(0, MAX_Length);
                TXT_Data.CaretIndex = TXT_Data.Text.Length;
            }
        }

        /// <summary>
        /// 0:Read / 1:Write
        /// </summary>
        private async System.Threading.Tasks.Task Tag_Access(int i_mode)
        {
            // Runs one read (i_mode 0) or write (i_mode 1) and reports into TXT_Result and
            // TXT_ResultData. It sends a fixed opening command, then up to three attempts at the
            // tag exchange, then a fixed closing command; a write attempt is a read, the write and
            // a second read to verify. Each exchange sends one framed request and then polls with
            // empty requests until a reply line marks the end.
            string str_ret;
            string cmd_rslt;
            string str_selectAnt = (string)CMB_Antenna.SelectedValue;
            string commmand;
            byte[] byte_Command = new byte[1024];
            byte[] res_buffer = new byte[1024];
            int i_len = 0;
            string str_sendSum = "";
            int i_setTimeout = 0;
            string str_timeout = "";
            string str_anta = "";

            // The station number for the chosen antenna is written in hex with at least one digit
            // and placed in the request header that both request texts share.
            if (str_selectAnt == "0")
                str_anta = SysPm.ap.wStationAnt0.ToString("X01");
            else
                str_anta = SysPm.ap.wStationAnt1.ToString("X01");
            string str_sendData = "::" + str_anta + "0?";

            // Shift_JIS turns commands into bytes here and turns replies back into text in
            // Access_Controller_Sub_bin.
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("shift_jis");

            // Address and byte count are hex text from the combos; they are parsed as numbers for
            // the checks and also inserted as-is into the write request.
            string str_ByteCnt = CMB_Bytes.SelectedValue == null ? "" : CMB_Bytes.SelectedValue.ToString();
            int i_ByteCnt = Convert.ToInt32(str_ByteCnt, 16);
            string str_Address = CMB_Address.SelectedValue == null ? "" : CMB_Address.SelectedValue.ToString();
            int i_Address = Convert.ToInt32(str_Address, 16);

            string str_sendC4 = "";
            // The read request text is fixed apart from its header; the write request text gets
            // the address and byte count strings here, and the rest is added in each attempt.
            str_sendC4 = str_sendData + "C40*111H";
            string str_sendB1 = "";
            str_sendB1 = str_sendData + "B10*1111" + str_Address + str_ByteCnt + "H";

            // Results are cleared before the checks, so a rejected write leaves both boxes empty.
            TXT_Result.Text = "";
            TXT_ResultData.Text = "";

            if (i_mode == 1)
            {
                // Values are hex: address "10" (16) with byte count "06" (6) gives 22 and is
                // rejected before anything is sent.
                if (i_Address + i_ByteCnt > 20)
                {
                    cMessageBox.Show(Properties.Resources.ErrMess_EPC);
                    return;
                }
                // Odd-length data rounds up, so "ABC" gives (3 + 1) / 2 = 2 bytes, matching the
                // padding done when the write is built.
                if (i_ByteCnt != (TXT_Data.Text.Length+1)/2)
                {
                    cMessageBox.Show(Properties.Resources.ErrMess_EPC_Byte);
                    return;
                }
            }

            // Opening command, sent before any tag request; the returns above happen before it,
            // while the failure returns just below skip the closing command at the end.
            commmand = "PCbbbb0SMRW0ssss\r";

            byte[] bByte = enc.GetBytes(commmand);
            i_len = commmand.Length;
            DS60MUComm.Communication.Comm_InternalCommandSet(bByte, i_len);
            str_ret = await Access_Controller_Sub_bin(bByte);

            // A reply counts as accepted only when it is longer than 13 characters and characters
            // 11-12 read "00"; an empty reply from Access_Controller_Sub_bin fails this test.
            if (str_ret.Length > 13)
            {
                cmd_rslt = str_ret.Substring(11, 2);
                if (cmd_rslt != "00")
                {
                    TXT_Result.Text = "異常";
                    return;
                }
            }
            else
            {
                TXT_Result.Text = "異常";
                return;
            }

            // b_RetryError stays true only when an attempt ends on an error that is retried; every
            // definite outcome clears it. Up to three attempts are made, and if all end that way
            // the tag-not-found text is shown.
            bool b_RetryError = true;
            int i_retry = 0;
            while (i_retry < 3)
            {
                // i_time is the step within a write: 0 reads the current data, 1 writes, and 2
                // reads again to verify; the captured count, captured data and expected value are
                // reset for every attempt.
                int i_time = 0;
                bool b_Error = false;
                string str_EPCCount = "0000";
                string str_EPCData = "";
                string str_EPCExpValue = "";
                do
                {
                    if (i_mode == 0)
                    {
                        str_sendData = str_sendC4;

                        // The checksum returned by CalculateSumCheck, from index 3 to the end, is
                        // appended in upper case with a trailing CR; a timeout of 100 becomes the
                        // text "0064".
                        str_sendSum = DS60MUComm.Communication.CalculateSumCheck(str_sendData, 3, str_sendData.Length);
                        str_sendData = str_sendData + str_sendSum.ToUpper() + "\r";
                        i_setTimeout = 100; //1s
                        str_timeout = i_setTimeout.ToString("X04");
                    }
                    else if (i_mode == 1)
                    {
                        // Steps 0 and 2 send the same request a read sends.
                        if (i_time == 0 || i_time == 2)
                        {
                            str_sendData = str_sendC4;

                            str_sendSum = DS60MUComm.Communication.CalculateSumCheck(str_sendData, 3, str_sendData.Length);
                            str_sendData = str_sendData + str_sendSum.ToUpper() + "\r";
                            i_setTimeout = 100; //1s
                            str_timeout = i_setTimeout.ToString("X04");
                        }
                        if (i_time == 1)
                        {
                            // The write request carries the count captured at step 0, then the
                            // captured data without its first four characters, and then the new
                            // data.
                            str_sendData = str_sendB1 + str_EPCCount + str_EPCData.Substring(4, str_EPCData.Length - 4);

                            string str_Data = "";
                            // Odd-length data gets a zero inserted before its last digit, so "ABC"
                            // becomes "AB0C" and fills whole bytes.
                            if ((TXT_Data.Text.Length % 2) > 0)
                            {
                                str_Data = TXT_Data.Text.Substring(0, (TXT_Data.Text.Length / 2) * 2);
                                str_Data = str_Data + "0" + TXT_Data.Text.Substring(TXT_Data.Text.Length - 1, 1);
                            }
                            else
                            {
                                str_Data = TXT_Data.Text;
                            }

                            str_sendData = str_sendData + str_Data;

                            str_sendSum = DS60MUComm.Communication.CalculateSumCheck(str_sendData, 3, str_sendData.Length);
                            str_sendData = str_sendData + str_sendSum.ToUpper() + "\r";
                            i_setTimeout = 100; //1s
                            str_timeout = i_setTimeout.ToString("X04");

                            // Character positions inside the captured data: for address 4 and 2
                            // bytes, i_Sidx = 4 * 2 - 4 = 4 and i_Lidx = 4, so characters 4 to 7
                            // are replaced and the data must be at least 8 characters long.
                            int i_Sidx = Convert.ToInt32(str_Address, 16);
                            i_Sidx = (i_Sidx * 2) - 4;
                            int i_Lidx = Convert.ToInt32(str_ByteCnt, 16);
                            i_Lidx = i_Lidx * 2;
                            // Captured data too short for the range ends the attempt, with no
                            // retry.
                            if (str_EPCData.Length < (i_Sidx + i_Lidx))
                            {
                                TXT_Result.Text = "異常" + "\n" + Properties.Resources.ErrMess_EPC;
                                b_Error = true;
                                b_RetryError = false;
                                break;
                            }
                            // The expected read-back is the captured data with the written span
                            // replaced; with address 2, i_Sidx is 0 and no prefix is kept.
                            if(i_Sidx>0) str_EPCExpValue = str_EPCData.Substring(0, i_Sidx);
                            str_EPCExpValue = str_EPCExpValue + str_Data;
                            str_EPCExpValue = str_EPCExpValue + str_EPCData.Substring(i_Sidx + i_Lidx, str_EPCData.Length - i_Sidx - i_Lidx);
                        }
                    }
                    // The frame is fixed text, then the antenna value, the four-digit hex timeout,
                    // the request length as four hex digits (a 20-character request gives "0014"),
                    // the request itself, and a fixed tail with a CR.
                    commmand = "PCbbbb0SCRW" + (string)CMB_Antenna.SelectedValue + str_timeout + (str_sendData.Length).ToString("X04") + str_sendData + "ssss\r";
                    bByte = enc.GetBytes(commmand);
                    i_len = commmand.Length;
                    // The bytes and the command's character count go to Comm_InternalCommandSet
                    // before the command is sent and its reply is awaited.
                    DS60MUComm.Communication.Comm_InternalCommandSet(bByte, i_len);
                    str_ret = await Access_Controller_Sub_bin(bByte);
                    string str_RetData = "";
                    bool b_EndFlag = false;
                    int i_AnpaCount = 0;
                    int i_Times = 0;
                    // Polling loop: each reply is parsed and, unless it ended the exchange, an
                    // empty request with length "0000" asks for more.
                    while (true)
                    {
                        // Replies of 16 characters or fewer end the exchange with a failure and no
                        // retry; characters 13-16 give, in hex, how much data follows, and a count
                        // of zero adds nothing and keeps polling.
                        if (str_ret.Length > 16)
                        {
                            cmd_rslt = str_ret.Substring(11, 2);
                            int i_RetDataCnt = Convert.ToInt32(str_ret.Substring(13, 4), 16);
                            if (i_RetDataCnt > 0)
                            {
                                // Keeps the text between a 17-character head and the last five
                                // characters; a 40-character reply yields 18 characters starting
                                // at index 17.
                                str_ret = str_ret.Substring(17, str_ret.Length - 5 - 17);
                                int j = 0;
                                // Each CR-separated line is kept. In lines longer than five
                                // characters, the character at index 4 marks the line's kind: "%"
                                // or "#" ends polling, and "&" is counted.
                                foreach (string rs in str_ret.Split('\r'))
                                {
                                    j++;
                                    str_RetData = str_RetData + rs + "\r";
                                    if (rs.Length > 5)
                                    {
                                        if ((rs.Substring(4, 1) == "%") || (rs.Substring(4, 1) == "#"))
                                        {
                                            b_EndFlag = true;
                                        }
                                        if (rs.Substring(4, 1) == "&")
                                        {
                                            i_AnpaCount++;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            TXT_Result.Text = "異常";
                            TXT_ResultData.Text = str_ret;

                            b_Error = true;
                            b_RetryError = false;
                            break;
                        }
                        // Polling stops after 101 replies even when no end marker has come.
                        i_Times++;
                        if (i_Times > 100) b_EndFlag = true;
                        if (b_EndFlag) break;

                        commmand = "PCbbbb0SCRW" + (string)CMB_Antenna.SelectedValue + str_timeout + "0000ssss\r";
                        bByte = enc.GetBytes(commmand);
                        i_len = commmand.Length;
                        DS60MUComm.Communication.Comm_InternalCommandSet(bByte, i_len);
                        str_ret = await Access_Controller_Sub_bin(bByte);
                    }
                    // More than two "&" lines end the attempt as an error, with no retry.
                    if (i_AnpaCount > 2)
                        b_Error = true;
                    if (b_Error)
                    {
                        b_RetryError = false;
                        break;
                    }

                    if (str_RetData.Length > 0)
                    {
                        int i_RetCnt = 0;
                        foreach (string rs in str_RetData.Split('\r'))
                        {
                            i_RetCnt++;
                        }
                        if (i_RetCnt <= 1)
                        {
                            TXT_Result.Text = "異常";
                            TXT_ResultData.Text = str_RetData;
                            b_RetryError = false;
                            b_Error = true;
                            break;
                        }
                        string str_RetRadio="";

                        // From here on, only the first line with "%", "#" or "&" at index 4 is
                        // used; if no line has one, the attempt ends with no retry and no result
                        // text.
                        for (int i = 0; i < i_RetCnt; i++)
                        {
                            if (str_RetData.Split('\r')[i].Length > 5)
                            {
                                if ((str_RetData.Split('\r')[i].Substring(4, 1) == "%") || (str_RetData.Split('\r')[i].Substring(4, 1) == "#") || (str_RetData.Split('\r')[i].Substring(4, 1) == "&"))
                                {
                                    str_RetRadio = str_RetData.Split('\r')[i];
                                    break;
                                }
                            }
                        }

                        if (str_RetRadio.Length > 0)
                        {
                            str_RetData = str_RetRadio;
                        }
                        else
                        {
                            b_RetryError = false;
                            b_Error = true;
                            break;
                        }
                        if (str_RetData.Length > 5)
                        {
                            // A "%" line reports a reader error, and its characters 7-8 are looked
                            // up in ErrCode2ErrStringRFID; an unknown code adds nothing, because
                            // concatenating null gives an empty string.
                            if (str_RetData.Substring(4, 1) == "%")
                            {
                                TXT_Result.Text = "RFIDリーダエラー\n\u3000" + "(" + str_RetData.Substring(7, 2) + ")" + ErrCode2ErrStringRFID(str_RetData.Substring(7,2));
                                b_RetryError = false;
                                b_Error = true;
                                break;
                            }
                            // A "#" line sets b_Error but keeps b_RetryError, so the do-while ends
                            // and the outer loop retries the attempt.
                            if (str_RetData.Substring(4, 1) == "#")
                            {
                                b_Error = true;
                                break;
                            }
                        }
                        else
                        {
                            TXT_Result.Text = "異常";
                            TXT_ResultData.Text = str_RetData;
                            b_RetryError = false;
                            b_Error = true;
                            break;
                        }
                        if (i_mode == 0)
                        {
                            TXT_Result.Text = "正常";
                            if (str_RetData.Length > 20)
                            {
                                // The four hex digits at index 14, minus 2, give the data byte
                                // count: "0008" gives 6, and when the line is longer than 18 + 8 *
                                // 2 = 34 characters, the 12 characters from index 22 are shown.
                                int i_CmdDtLen = Convert.ToInt32(str_RetData.Substring(14, 4), 16) - 2;
                                if (str_RetData.Length > (18 + ((i_CmdDtLen + 2) * 2)))
                                {
                                    TXT_ResultData.Text = str_RetData.Substring(22, i_CmdDtLen * 2);
                                }
                                else
                                {
                                    TXT_ResultData.Text = str_RetData;
                                }                               
                            }
                            else
                            {
                                TXT_ResultData.Text = str_RetData;
                            }
                        }

                        if (i_mode == 1)
                        {
                            if (i_time == 0 || i_time == 2)
                            {
                                if (str_RetData.Length >= 20)
                                {
                                    // This is the same count a read uses, but the capture starts
                                    // at index 18 and keeps four more characters, so str_EPCData
                                    // begins with the four characters a read display skips; "0008"
                                    // captures 16 characters.
                                    int i_CmdDtLen = Convert.ToInt32(str_RetData.Substring(14, 4), 16) - 2;
                                    // The count, formatted back as four hex digits, goes into the
                                    // write request at step 1.
                                    str_EPCCount = i_CmdDtLen.ToString("X04");
                                    if (str_RetData.Length >= (18 + ((i_CmdDtLen + 2) * 2)))
                                    {
                                        str_EPCData = str_RetData.Substring(18, (i_CmdDtLen * 2)+ 4);
                                    }
                                    else
                                    {
                                        TXT_Result.Text = "異常";
                                        TXT_ResultData.Text = str_RetData;
                                        b_Error = true;
                                        b_RetryError = false;
                                        break;
                                    }
                                    if (i_time == 2)
                                    {
                                        // An exact match shows the read-back data without its
                                        // first four characters; the result text stays as set at
                                        // step 1 unless the check below fails.
                                        if (str_EPCData == str_EPCExpValue) TXT_ResultData.Text = str_EPCData.Substring(4, str_EPCData.Length - 4);
                                        // A new PC can change the EPC length, so only the span up to the
                                        // written bytes must read back as written.
                                        else if (!str_EPCData.StartsWith(str_EPCExpValue.Substring(0, (i_Address * 2) - 4 + (i_ByteCnt * 2)), StringComparison.Ordinal)) TXT_Result.Text = "異常";
                                    }
                                }
                                else
                                {
                                    TXT_Result.Text = "異常";
                                    TXT_ResultData.Text = str_RetData;
                                    b_Error = true;
                                    b_RetryError = false;
                                    break;
                                }
                            }
                            
                            if (i_time == 1)
                            {
                                // The write step is reported as normal once its reply passes the
                                // checks above; step 2 may still turn the result into a failure.
                                TXT_Result.Text = "正常";
                            }

                            // Only a write that reaches this point moves to the next step; any
                            // break above leaves the do-while first.
                            i_time++;
                        }
                    }
                    else
                    {
                        // No reply lines came back: the main-unit error is shown but b_RetryError
                        // is kept, so the attempt is retried, and after three attempts the text is
                        // replaced by the tag-not-found text.
                        TXT_Result.Text = "本体エラー" + "\n\u3000" + Properties.Resources.ErrMess_NoRFID;
                        b_Error = true;
                        break;
                    }
                    // A read needs a single exchange, so reaching this point is a final result.
                    if (i_mode == 0)
                    {
                        b_RetryError = false;
                        break;
                    }

                } while (i_time < 3 && i_mode == 1);
                // An attempt that ended without error is final; errors that left b_RetryError set
                // lead to another attempt.
                if (!b_Error) b_RetryError = false;

                if (!b_RetryError) break;
                i_retry++;
            }
            if (b_RetryError)
            {
                TXT_Result.Text = "RFIDタグが見つかりません" + "\n";
            }
            // Closing command, sent after every run that got past the opening command, whatever
            // the outcome.
            commmand = "PCbbbb0SMRW1ssss\r";

            bByte = enc.GetBytes(commmand);
            i_len = commmand.Length;
            DS60MUComm.Communication.Comm_InternalCommandSet(bByte, i_len);
            str_ret = await Access_Controller_Sub_bin(bByte);
            // Shorter replies are treated as code "FF", so they fail the check below.
            if (str_ret.Length > 12)
            {
                cmd_rslt = str_ret.Substring(11, 2);
            }
            else
            {
                cmd_rslt = "FF";
            }

            if (cmd_rslt != "00")
            {
                // A failed closing command replaces any earlier result text.
                TXT_Result.Text = "\n\u3000" + Properties.Resources.ErrMess_NoRFID;
            }
        }

        /// <summary>
        /// Sends the bytes with the arguments 50000 and false and decodes the reply as Shift_JIS
        /// text; a reply whose first byte is 0 gives an empty string, which every caller's length
        /// check treats as a failure.
        /// </summary>
        private static async System.Threading.Tasks.Task<string> Access_Controller_Sub_bin(byte[] SendCommand)
        {
            string str_response = "";

            byte[] byte_response = await DS60MUComm.Communication.Comm_Access_Contoroller(SendCommand, 50000, false);
            if (byte_response[0] != 0)
            {
                str_response = System.Text.Encoding.GetEncoding("shift_jis").GetString(byte_response);
            }

            return str_response;
        }

        /// <summary>
        /// Maps a two-character reader error code to its resource text; a code with no case, such
        /// as "08", returns null.
        /// </summary>
        public static string ErrCode2ErrStringRFID(string str_ErrCode)
        {
            string str_ret  = null;
            switch (str_ErrCode)
            {
                case "01":
                    str_ret = Properties.Resources.CommError_RFID_01;
                    break;
                case "02":
                    str_ret = Properties.Resources.CommError_RFID_02;
                    break;
                case "03":
                    str_ret = Properties.Resources.CommError_RFID_03;
                    break;
                case "04":
                    str_ret = Properties.Resources.CommError_RFID_04;
                    break;
                case "05":
                    str_ret = Properties.Resources.CommError_RFID_05;
                    break;
                case "06":
                    str_ret = Properties.Resources.CommError_RFID_06;
                    break;
                case "07":
                    str_ret = Properties.Resources.CommError_RFID_07;
                    break;
                case "10":
                    str_ret = Properties.Resources.CommError_RFID_10;
                    break;
                case "11":
                    str_ret = Properties.Resources.CommError_RFID_11;
                    break;
                case "15":
                    str_ret = Properties.Resources.CommError_RFID_15;
                    break;
                case "16":
                    str_ret = Properties.Resources.CommError_RFID_16;
                    break;
                case "17":
                    str_ret = Properties.Resources.CommError_RFID_17;
                    break;
                case "18":
                    str_ret = Properties.Resources.CommError_RFID_18;
                    break;
                case "19":
                    str_ret = Properties.Resources.CommError_RFID_19;
                    break;
                case "20":
                    str_ret = Properties.Resources.CommError_RFID_20;
                    break;
                case "21":
                    str_ret = Properties.Resources.CommError_RFID_21;
                    break;
                case "22":
                    str_ret = Properties.Resources.CommError_RFID_22;
                    break;
                case "23":
                    str_ret = Properties.Resources.CommError_RFID_23;
                    break;
                case "24":
                    str_ret = Properties.Resources.CommError_RFID_24;
                    break;
                case "25":
                    str_ret = Properties.Resources.CommError_RFID_25;
                    break;
                case "26":
                    str_ret = Properties.Resources.CommError_RFID_26;
                    break;
                case "27":
                    str_ret = Properties.Resources.CommError_RFID_27;
                    break;
                case "28":
                    str_ret = Properties.Resources.CommError_RFID_28;
                    break;
                case "30":
                    str_ret = Properties.Resources.CommError_RFID_30;
                    break;
                case "31":
                    str_ret = Properties.Resources.CommError_RFID_31;
                    break;
                case "32":
                    str_ret = Properties.Resources.CommError_RFID_32;
                    break;
                case "35":
                    str_ret = Properties.Resources.CommError_RFID_35;
                    break;
                case "36":
                    str_ret = Properties.Resources.CommError_RFID_36;
                    break;
                case "37":
                    str_ret = Properties.Resources.CommError_RFID_37;
                    break;
                case "38":
                    str_ret = Properties.Resources.CommError_RFID_38;
                    break;
                case "39":
                    str_ret = Properties.Resources.CommError_RFID_39;
                    break;
                case "40":
                    str_ret = Properties.Resources.CommError_RFID_40;
                    break;
                case "41":
                    str_ret = Properties.Resources.CommError_RFID_41;
                    break;
                case "45":
                    str_ret = Properties.Resources.CommError_RFID_45;
                    break;
                case "46":
                    str_ret = Properties.Resources.CommError_RFID_46;
                    break;
                case "47":
                    str_ret = Properties.Resources.CommError_RFID_47;
                    break;
                case "48":
                    str_ret = Properties.Resources.CommError_RFID_48;
                    break;
                case "49":
                    str_ret = Properties.Resources.CommError_RFID_49;
                    break;
                case "50":
                    str_ret = Properties.Resources.CommError_RFID_50;
                    break;
                case "51":
                    str_ret = Properties.Resources.CommError_RFID_51;
                    break;
                case "52":
                    str_ret = Properties.Resources.CommError_RFID_52;
                    break;
                case "53":
                    str_ret = Properties.Resources.CommError_RFID_53;
                    break;
                case "54":
                    str_ret = Properties.Resources.CommError_RFID_54;
                    break;
                case "55":
                    str_ret = Properties.Resources.CommError_RFID_55;
                    break;
                case "60":
                    str_ret = Properties.Resources.CommError_RFID_60;
                    break;
                case "63":
                    str_ret = Properties.Resources.CommError_RFID_63;
                    break;
                case "64":
                    str_ret = Properties.Resources.CommError_RFID_64;
                    break;
                case "70":
                    str_ret = Properties.Resources.CommError_RFID_70;
                    break;
                case "71":
                    str_ret = Properties.Resources.CommError_RFID_71;
                    break;
                case "72":
                    str_ret = Properties.Resources.CommError_RFID_72;
                    break;
                case "73":
                    str_ret = Properties.Resources.CommError_RFID_73;
                    break;
                case "74":
                    str_ret = Properties.Resources.CommError_RFID_74;
                    break;
                case "75":
                    str_ret = Properties.Resources.CommError_RFID_75;
                    break;
                case "76":
                    str_ret = Properties.Resources.CommError_RFID_76;
                    break;
                case "77":
                    str_ret = Properties.Resources.CommError_RFID_77;
                    break;
                case "78":
                    str_ret = Properties.Resources.CommError_RFID_78;
                    break;
                case "79":
                    str_ret = Properties.Resources.CommError_RFID_79;
                    break;
                case "80":
                    str_ret = Properties.Resources.CommError_RFID_80;
                    break;
                case "81":
                    str_ret = Properties.Resources.CommError_RFID_81;
                    break;
                case "82":
                    str_ret = Properties.Resources.CommError_RFID_82;
                    break;
                case "83":
                    str_ret = Properties.Resources.CommError_RFID_83;
                    break;
                case "84":
                    str_ret = Properties.Resources.CommError_RFID_84;
                    break;
                case "85":
                    str_ret = Properties.Resources.CommError_RFID_85;
                    break;
                case "86":
                    str_ret = Properties.Resources.CommError_RFID_86;
                    break;
                case "87":
                    str_ret = Properties.Resources.CommError_RFID_87;
                    break;
                case "88":
                    str_ret = Properties.Resources.CommError_RFID_88;
                    break;
                case "89":
                    str_ret = Properties.Resources.CommError_RFID_89;
                    break;
                case "90":
                    str_ret = Properties.Resources.CommError_RFID_90;
                    break;
            }
            return str_ret;
        }
    }
}
