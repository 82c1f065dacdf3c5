/*
 * Edits the device's Ethernet settings, which are the four IPv4 address boxes, the subnet mask,
 * the gateway and the IPv6 prefix length. Typing and pasting are filtered by regular expressions.
 * Each TextChanged handler strips stray characters, range-checks the value and stores a per-box
 * flag in textBoxInputStates; while SysPm.bConnected is set, that flag also drives a red border
 * and the Write button's IsEnabled. Read loads the settings from the device into SysPm and the
 * screen, then copies SysPm.ap into SysPm.bkap. Write validates the boxes, moves the screen values
 * into SysPm.ap, checks the IPv6 strings and sends the settings, copying ap into bkap again only
 * when the send returns 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DS60MUApp.Properties;

namespace DS60MUApp.CTL_Setting
{
    /// <summary>
    /// Interaction logic for UserControl_Ethernet.xaml
    /// </summary>
    public partial class UserControl_Ethernet : UserControl
    {
        /// <summary>
        /// Matches any run of characters other than 0-9, so IsMatch is true for text that contains
        /// a non-digit; an empty string does not match.
        /// </summary>
        private static readonly Regex regex09 = new Regex("[^0-9]+");
        /// <summary>
        /// Matches characters other than hex digits and the colon, so a dot cannot be typed here.
        /// </summary>
        private static readonly Regex regexIPv6 = new Regex("[^0-9a-fA-F:]+");

        /// <summary>
        /// Holds one validity flag per listed box; all start true, so Write stays enabled until
        /// some box fails its range check.
        /// </summary>
        private Dictionary<TextBox, bool> textBoxInputStates;
        public UserControl_Ethernet()
        {
            InitializeComponent();

            textBoxInputStates = new Dictionary<TextBox, bool>
            {
                { TXT_Station1, true },
                { TXT_Station2, true },
                { TXT_Station3, true },
                { TXT_Station4, true },
                { TXT_MASK1, true },
                { TXT_MASK2, true },
                { TXT_MASK3, true },
                { TXT_MASK4, true },
                { TXT_GW1, true },
                { TXT_GW2, true },
                { TXT_GW3, true },
                { TXT_GW4, true },
                { TXT_PFix, true },
            };

            /// 外部起動でボタン非表示
            if (!SysPm.bMainMenu)
            {
                // When the control is not opened from the main menu, Read and Write are hidden and
                // the group header is taken from a resource string.
                buttonRead.Visibility = Visibility.Hidden;
                buttonWrite.Visibility = Visibility.Hidden;
                GrpBx_COMM.Header = Properties.Resources.CommonIPv4IPv6;
            }
        }

        #region 数値のみ入力可能とする
        /// <summary>
        /// True for digits-only text and for empty text.
        /// </summary>
        private static bool IsNumTextAllowed(string text)
        {
            return !regex09.IsMatch(text);
        }

        //入力チェック TextBoxまたはPreviewTextInputイベント前に発生（文字を１文字ずつチェック）
        private void NumPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Boolean b = IsNumTextAllowed(e.Text);
            // Setting Handled to true drops the typed character before it reaches the box.
            if (b) { e.Handled = false; } else { e.Handled = true; }
        }
        // 半角英字入力チェック DataObject.PastingイベントはTextBoxのペースト（貼り付け）で発生
        private void NumTextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            // Paste data that is not a string is always cancelled, as is any string holding a
            // non-digit.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!IsNumTextAllowed(text))
                {
                    e.CancelCommand();//NGなら貼り付け処理を取り消す
                }
            }
            else
            {
                e.CancelCommand();//NGなら貼り付け処理を取り消す
            }
        }
        #endregion

        #region IPv4 と IPv6 の 入力値整合性を確認して、Writeボタンの活性化
        /// <summary>
        /// Write is enabled only when every flag is true; the loop stops at the first false flag.
        /// </summary>
        private void ButtonWriteValidation()
        {
            bool allStatesTrue = true;

            foreach (var kvp in textBoxInputStates)
            {
                TextBox textBox = kvp.Key;
                if (!textBoxInputStates[textBox])
                {
                    allStatesTrue = false;
                    break;
                }
            }

            buttonWrite.IsEnabled = allStatesTrue;
        }
        #endregion

        #region IPv4の 入力値整合性の確認
        /// <summary>
        /// Does nothing unless SysPm.bConnected is set, so offline edits change neither the border
        /// nor the Write button. Clearing the local BorderBrush returns the box to its styled
        /// border.
        /// </summary>
        private void StationInputValidation(TextBox textBox, bool flg)
        {
            // #FF0000 は 赤色
            var newColor = (Color)ColorConverter.ConvertFromString("#FF0000");
            if (SysPm.bConnected)
            {
                if (flg)
                {
                    textBox.ClearValue(Control.BorderBrushProperty);
                }
                else
                {
                    // テキストボックスを赤枠にする
                    textBox.BorderBrush = new SolidColorBrush(newColor);
                }
                ButtonWriteValidation();
            }
        }
        /// <summary>
        /// Accepts 0–255 and sets the box's flag. For example, "300" gives false, so the border
        /// turns red and Write is disabled, while "" also gives false.
        /// </summary>
        private void TXT_Station_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // The space key does not raise PreviewTextInput, so non-digits are removed here.
            if (!IsNumTextAllowed(textBox.Text))
            {
                // Assigning Text raises TextChanged again with the cleaned text, so the range
                // check runs on that second pass and this pass returns.
                textBox.Text = regex09.Replace(textBox.Text, "");
                // Moves the caret to the end, because replacing the text would otherwise leave it
                // at the start.
                textBox.CaretIndex = textBox.Text.Length;
                return;
            }
            if (SysPm.bConnected)
            {
                string stationText = textBox.Text;
                if (string.IsNullOrEmpty(stationText))
                {
                    textBoxInputStates[textBox] = false;
                }
                else
                {
                    try
                    {
                        if (stationText != null)
                        {
                            // A digit string too long for int, such as "99999999999", makes
                            // int.Parse throw; the exception is only logged and the flag keeps its
                            // previous value.
                            int station = int.Parse(stationText);
                            if (station > 255)
                            {
                                textBoxInputStates[textBox] = false;
                            }
                            else
                            {
                                textBoxInputStates[textBox] = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        SysPm.log.Write("D,textBox.Text " + ex.Message);
                    }
                }
                // 入力エラーの枠を光らせる
                StationInputValidation(textBox, textBoxInputStates[textBox]);
            }
        }
        /// <summary>
        /// Same flow as TXT_Station_TextChanged, but the accepted range is 1–254.
        /// </summary>
        private void TXT_LastStation_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // The space key does not raise PreviewTextInput, so non-digits are removed here.
            if (!IsNumTextAllowed(textBox.Text))
            {
                textBox.Text = regex09.Replace(textBox.Text, "");
                textBox.CaretIndex = textBox.Text.Length;
                return;
            }
            if (SysPm.bConnected)
            {
                string stationText = textBox.Text;
                if (string.IsNullOrEmpty(stationText))
                {
                    textBoxInputStates[textBox] = false;
                }
                else
                {
                    try
                    {
                        if (stationText != null)
                        {
                            int station = int.Parse(stationText);
                            // For example, "0" and "255" set false, while "1" through "254" set
                            // true.
                            if (station > 254 || station < 1)
                            {
                                textBoxInputStates[textBox] = false;
                            }
                            else
                            {
                                textBoxInputStates[textBox] = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        SysPm.log.Write("D,textBox.Text " + ex.Message);
                    }
                }
                // 入力エラーの枠を光らせる
                StationInputValidation(textBox, textBoxInputStates[textBox]);
            }
        }
        /// <summary>
        /// Same flow for the prefix length, accepting 0–128.
        /// </summary>
        private void TXT_Prefix_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // The space key does not raise PreviewTextInput, so non-digits are removed here.
            if (!IsNumTextAllowed(textBox.Text))
            {
                textBox.Text = regex09.Replace(textBox.Text, "");
                textBox.CaretIndex = textBox.Text.Length;
                return;
            }
            if (SysPm.bConnected)
            {
                string prefixText = textBox.Text;
                if (string.IsNullOrEmpty(prefixText))
                {
                    textBoxInputStates[textBox] = false;
                }
                else
                {
                    try
                    {
                        // Always true at this point, because empty text was handled above.
                        if (prefixText.Length > 0)
                        {
                            int prefix = int.Parse(prefixText);
                            if (prefix > 128)
                            {
                                textBoxInputStates[textBox] = false;
                            }
                            else
                            {
                                textBoxInputStates[textBox] = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        SysPm.log.Write("D,textBox.Text " + ex.Message);
                    }
                }
                // 入力エラーの枠を光らせる
                StationInputValidation(textBox, textBoxInputStates[textBox]);
            }
        }
        #endregion

        #region IPv6の 入力値のみ入力可能とする
        /// <summary>
        /// True for text made only of hex digits and colons, or empty text.
        /// </summary>
        private static bool IsIPv6TextAllowed(string text)
        {
            return !regexIPv6.IsMatch(text);
        }

        //入力チェック TextBoxまたはPreviewTextInputイベント前に発生（文字を１文字ずつチェック）
        private void IPv6PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Handled is true, and the character rejected, whenever it falls outside the IPv6
            // character set.
            e.Handled = regexIPv6.IsMatch(e.Text);
        }
        // 半角英字入力チェック DataObject.PastingイベントはTextBoxのペースト（貼り付け）で発生
        private void IPv6TextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!IsIPv6TextAllowed(text))
                {
                    e.CancelCommand();//NGなら貼り付け処理を取り消す
                }
            }
            else
            {
                e.CancelCommand();//NGなら貼り付け処理を取り消す
            }
        }
        #endregion

        #region 読み込みボタン　ethernetポート
        /// <summary>
        /// Reads every setting group from the device; only when the returned value's Length is
        /// above 1 is the screen refreshed and ap copied into bkap as the new baseline.
        /// </summary>
        private async void buttonRead_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,The read button was pressed to retrieve the Ethernet settings from the device.");

            // 機器からネットワーク設定を読み込む
            if ((await SysPm.ReadSettingFromDevice(true, EmRDC.ALL, "")).Length > 1)
            {
                /// タブ切り替え時、内部情報強制変更禁止フラグ
                UserControl_StandardSettings.SetLoadingChangeFlag(true);
                // The loading flag is set before the SysPm values are pushed to the screen and
                // cleared right after, so it is raised only for the length of this update.
                SysPm.Pm2UI_Main();
                UserControl_StandardSettings.SetLoadingChangeFlag(false);

                // Copies ap into bkap so that it matches what was just read.
                SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);
            }
        }
        #endregion

        #region IPv4、IPv6 検証
        // IPv4 IPアドレス検証関数
        public static bool IsValidIPv4(string address)
        {
            bool result = true;
            try
            {
                IPAddress.Parse(address);
            }
            catch (Exception ex)
            {
                SysPm.log.WriteLine("D,Invalid IPv4 IP Address " + ex.Message);
                result = false;
            }
            return result;
        }
        // IPv6 IPアドレス検証関数
        public static bool IsValidIPv6(string address)
        {
            bool result = true;

            try
            {
                // IPAddress.Parseメソッドを使用してIPアドレスを解析し、IPv6形式のみ有効とする
                if (IPAddress.Parse(address).AddressFamily != AddressFamily.InterNetworkV6)
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                SysPm.log.WriteLine("D,Invalid IPv6 IP Address " + ex.Message);
                result = false; // IP形式が無効な場合はfalse
            }

            return result;
        }

        #endregion

        #region ネットワーク設定マージ
        /// <summary>
        /// Validates the boxes of the CTL_HostSetting3 instance on the main window, not necessarily
        /// this instance. The checks run in order: all address boxes filled, the address parses,
        /// last octet not "0" or "255", mask boxes filled, gateway boxes filled and parsing. The
        /// first failure shows a message and returns before SysPm.ap is touched.
        /// </summary>
        private async void buttonWrite_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,The Ethernet settings were written to the device after pressing the write button.");

            UserControl_Ethernet uC_Eth = SysPm.mainWin.page_MainMenu.CTL_HostCommSettings.CTL_HostSetting3; // 画面ロード時の値を対象

            // IPv4 入力値チェック
            if ((string.IsNullOrEmpty(uC_Eth.TXT_Station1.Text)) ||
                (string.IsNullOrEmpty(uC_Eth.TXT_Station2.Text)) ||
                (string.IsNullOrEmpty(uC_Eth.TXT_Station3.Text)) ||
                (string.IsNullOrEmpty(uC_Eth.TXT_Station4.Text)))
            {
                // メッセージボックスを表示
                cMessageBox.Show("IPv4のIPアドレスが不正です。",
                                    Properties.Resources.Error,
                                    MessageBoxButton.OK);
                return;
            }

            // IPv4 IPアドレス検証
            if (!IsValidIPv4(uC_Eth.TXT_Station1.Text + "." +
                      uC_Eth.TXT_Station2.Text + "." +
                      uC_Eth.TXT_Station3.Text + "." +
                      uC_Eth.TXT_Station4.Text))
            {
                cMessageBox.Show("IPv4のIPアドレスが不正です。",
                                    Properties.Resources.Error,
                                    MessageBoxButton.OK);
                return;
            }
            // host部は全0xチェック
            if ((uC_Eth.TXT_Station4.Text == "255") || (uC_Eth.TXT_Station4.Text == "0"))
            {
                cMessageBox.Show("IPv4のIPアドレスが不正です。",
                        Properties.Resources.Error,
                        MessageBoxButton.OK);
                return;
            }

            // IPv4 サブネットマスク入力値チェック
            if ((string.IsNullOrEmpty(uC_Eth.TXT_MASK1.Text)) ||
                (string.IsNullOrEmpty(uC_Eth.TXT_MASK2.Text)) ||
                (string.IsNullOrEmpty(uC_Eth.TXT_MASK3.Text)) ||
                (string.IsNullOrEmpty(uC_Eth.TXT_MASK4.Text)))
            {
                // メッセージボックスを表示
                cMessageBox.Show("IPv4のサブネットマスクが不正です。",
                                    Properties.Resources.Error,
                                    MessageBoxButton.OK);
                return;
            }

            // IPv4 GW入力値チェック
            if ((string.IsNullOrEmpty(uC_Eth.TXT_GW1.Text)) ||
                (string.IsNullOrEmpty(uC_Eth.TXT_GW2.Text)) ||
                (string.IsNullOrEmpty(uC_Eth.TXT_GW3.Text)) ||
                (string.IsNullOrEmpty(uC_Eth.TXT_GW4.Text)))
            {
                // メッセージボックスを表示
                cMessageBox.Show("IPv4のデフォルトゲートウェイが不正です。",
                                    Properties.Resources.Error,
                                    MessageBoxButton.OK);
                return;
            }
            if (!IsValidIPv4(uC_Eth.TXT_GW1.Text + "." +
                              uC_Eth.TXT_GW2.Text + "." +
                              uC_Eth.TXT_GW3.Text + "." +
                              uC_Eth.TXT_GW4.Text))
            {
                cMessageBox.Show("IPv4のIPアドレスが不正です。",
                                    Properties.Resources.Error,
                                    MessageBoxButton.OK);
                return;
            }

            // 画面データを変数に格納
            SysPm.UI2pm_MainEthernet();

            // IPv6 ポート入力値チェック
            if (SysPm.ap.wIPv6Address == null)
            {
                // Null is turned into "", so an unset address or gateway skips the IPv6 check.
                SysPm.ap.wIPv6Address = "";
            }
            if (SysPm.ap.wIPv6DefaultGateway == null)
            {
                SysPm.ap.wIPv6DefaultGateway = "";
            }
            if ((SysPm.ap.wIPv6Address != "") && !IsValidIPv6(SysPm.ap.wIPv6Address))
            {
                cMessageBox.Show("IPv6のIPアドレスが不正です。",
                                Properties.Resources.Error,
                                MessageBoxButton.OK);
                return;
            }
            if ((SysPm.ap.wIPv6DefaultGateway != "") && !IsValidIPv6(SysPm.ap.wIPv6DefaultGateway))
            {
                cMessageBox.Show("IPv6のデフォルトゲートウェイが不正です。",
                                Properties.Resources.Error,
                                MessageBoxButton.OK);
                return;
            }

            /// 機器へ書き込み
            if (await EthernetWrite() == 0)
            {
                // Only a result of 0 from the write copies ap into bkap.
                SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);
            }
        }

        /// <summary>
        /// 32W送信
        /// </summary>
        /// <returns></returns>
        private async Task<int> EthernetWrite()
        {
            // bEther0 is set when IPv4 or IPv6 is enabled, and bEther1 when either the 2020 or the
            // 2021 port flag is set.
            bool bEther0 = false;
            bool bEther1 = false;

            /// どちらかのポートがUNLOCK = 事前設定パスワードの入力が必要
            if (SysPm.ap.wbIPv4Enable) bEther0 = true;
            if (SysPm.ap.wbIPv6Enable) bEther0 = true;

            if (SysPm.ap.wbIPPort2020) bEther1 = true;
            if (SysPm.ap.wbIPPort2021) bEther1 = true;

            string strMessage = "";

            bool b_unlock = false;
            // b_unlock is true when no password is enabled, or when one is enabled and
            // rap.riPWLength equals 1.
            if (SysPm.rap.wbPasswordEnabled == true)
            {
                if (SysPm.rap.riPWLength == 1)
                {
                    b_unlock = true;
                }
                else
                {
                    b_unlock = false;
                }
            }
            else
            {
                b_unlock = true;
            }

            // Only when both groups are active and b_unlock is false is the NeedPassword text
            // passed to the device write; otherwise the message is empty.
            if ((bEther0 == true) && (bEther1 == true) && (b_unlock == false))
            {
                /// パスワードを設定しましたか？1Sポートを使うのにPassword必要
                strMessage += Properties.Resources.NeedPassword;
            }

            // Returns the device write's result unchanged; buttonWrite_Click treats 0 as success.
            return await SysPm.WriteSettingToDevice(true, EmWRC.ETHER, "", strMessage);
        }
        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
