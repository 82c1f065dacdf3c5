/*
 * Shows a tabbed view of device status and settings, and saves a snapshot of all of them to a CSV
 * file. The get button and the auto-refresh checkbox both act on the selected tab, which is
 * identified by its Tag text: COND, IOLD, ANTN or HOST. The button awaits a STAT request and then
 * a DYNA request through SysPm, and then refreshes that tab's control. The checkbox instead starts
 * that tab control's tick. Saving pauses auto refresh, repeats the requests, turns the shared
 * SysPm.rap values into text through four Update_* methods, writes the rows as Shift_JIS and then
 * resumes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO.Ports;
using System.Text;
using System.IO; //StreamWrite(SatusCSV)用
using DS60MUApp.CTL_ShowStatus;
using System.Threading.Tasks;

namespace DS60MUApp
{
    public partial class UserControl_ShowStatus : UserControl
    {
        /// <summary>
        /// Offered as the file name each time the save dialog opens. It also acts as the suggested
        /// name when the user accepts the dialog without typing one.
        /// </summary>
        private readonly string default_status_filename_csv = "DS-60MU_status.csv";

        // デバイス情報
        private string Dlabel31Text = "";
        /// <summary>
        /// Every text field in this class starts empty and keeps its last value between saves. When
        /// a switch in the Update_* methods matches no case, the previous text, or the empty start
        /// value, goes into the CSV unchanged.
        /// </summary>
        private string Dlabel32Text = "";
        private string Dlabel33Text = "";
        private string Dlabel34Text = "";
        private string Dlabel35Text = "";
        private string Dlabel36Text = "";
        private string Dlabel37Text = "";
        private string Dlabel38Text = "";
        private string Dlabel39Text = "";
        private string Dlabel310Text = "";
        private string Dlabel311Text = "";
        private string Dlabel312Text = "";
        /// <summary>
        /// Dlabel47 to Dlabel412 hold the receive half of the six last-communication rows.
        /// writeData pairs each with the send half in Dlabel37 to Dlabel312, in the same order:
        /// RS-232C, RS-422, Ethernet 0, Ethernet 1, antenna 0 and antenna 1.
        /// </summary>
        private string Dlabel47Text = "";
        private string Dlabel48Text = "";
        private string Dlabel49Text = "";
        private string Dlabel410Text = "";
        private string Dlabel411Text = "";
        private string Dlabel412Text = "";
        /// <summary>
        /// Dlabel313 to Dlabel317 are copied from SysPm.rap without any mapping. They are refreshed
        /// whether or not the device is connected.
        /// </summary>
        private string Dlabel313Text = "";
        private string Dlabel314Text = "";
        private string Dlabel315Text = "";
        private string Dlabel316Text = "";
        private string Dlabel317Text = "";
        //I/O LED
        private string Ilabel111 = "";
        private string Ilabel121 = "";
        private string Ilabel131 = "";
        private string Ilabel141 = "";
        private string Ilabel151 = "";
        private string Ilabel161 = "";
        private string Ilabel171 = "";
        private string Ilabel181 = "";
        /// <summary>
        /// Ilabel211 to Ilabel281 hold LED texts, and Ilabel111 to Ilabel181 hold input texts.
        /// writeData emits the LED rows before the input rows, although the fields are declared the
        /// other way round.
        /// </summary>
        private string Ilabel211 = "";
        private string Ilabel221 = "";
        private string Ilabel231 = "";
        private string Ilabel241 = "";
        private string Ilabel251 = "";
        private string Ilabel261 = "";
        private string Ilabel271 = "";
        private string Ilabel281 = "";
        /// <summary>
        /// Ilabel311 to Ilabel341 are output bank A (four outputs). Ilabel411 to Ilabel481 are
        /// output bank B (eight outputs). All twelve hold only the On or Off text.
        /// </summary>
        private string Ilabel311 = "";
        private string Ilabel321 = "";
        private string Ilabel331 = "";
        private string Ilabel341 = "";
        private string Ilabel411 = "";
        private string Ilabel421 = "";
        private string Ilabel431 = "";
        private string Ilabel441 = "";
        private string Ilabel451 = "";
        private string Ilabel461 = "";
        private string Ilabel471 = "";
        private string Ilabel481 = "";
        //動作設定
        private string Alabel51Text = "";
        private string Alabel52Text = "";
        private string Alabel53Text = "";
        private string Alabel54Text = "";
        private string Alabel55Text = "";
        private string Alabel56Text = "";
        private string Alabel57Text = "";
        private string Alabel58Text = "";
        private string Alabel59Text = "";
        private string Alabel510Text = "";
        private string Alabel511Text = "";
        private string Alabel512Text = "";
        /// <summary>
        /// Alabel513 onwards hold the per-port serial settings and the hex address texts. The
        /// earlier Alabel fields hold the standard antenna settings for both ports.
        /// </summary>
        private string Alabel513Text = "";
        private string Alabel514Text = "";
        private string Alabel515Text = "";
        private string Alabel516Text = "";
        private string Alabel517Text = "";
        private string Alabel518Text = "";
        private string Alabel519Text = "";
        private string Alabel520Text = "";
        private string Alabel521Text = "";
        private string Alabel522Text = "";
        private string Alabel523Text = "";
        private string Alabel524Text = "";
        private string Alabel525Text = "";
        private string Alabel526Text = "";
        //ホスト通信設定
        private string Hlabel51Text = "";
        private string Hlabel52Text = "";
        private string Hlabel53Text = "";
        private string Hlabel54Text = "";
        private string Hlabel55Text = "";
        private string Hlabel56Text = "";
        private string Hlabel57Text = "";
        private string Hlabel58Text = "";
        private string Hlabel59Text = "";
        private string Hlabel510Text = "";
        private string Hlabel511Text = "";
        private string Hlabel512Text = "";
        /// <summary>
        /// Hlabel513 to Hlabel523 hold the Ethernet texts. Hlabel524 to Hlabel528 hold the
        /// password, timeout, trigger and RUN output texts.
        /// </summary>
        private string Hlabel513Text = "";
        private string Hlabel514Text = "";
        private string Hlabel515Text = "";
        private string Hlabel516Text = "";
        private string Hlabel517Text = "";
        private string Hlabel518Text = "";
        private string Hlabel519Text = "";
        private string Hlabel520Text = "";
        private string Hlabel521Text = "";
        private string Hlabel522Text = "";
        private string Hlabel523Text = "";
        private string Hlabel524Text = "";
        private string Hlabel525Text = "";
        private string Hlabel526Text = "";
        private string Hlabel527Text = "";
        private string Hlabel528Text = "";
        /// <summary>
        /// Pause and Resume switch this flag. Only the Checked handler reads it, so the Unchecked
        /// handler and the manual button are not affected by it.
        /// </summary>
        private bool isAutoGetStatusEnabled = true;    // trueで自動ステータス取得稼働可
        public UserControl_ShowStatus() {
            // Builds the children declared in the control's XAML, such as StatusTabs,
            // BTN_GetStatus and CHK_AutoGetStatus, which the handlers below use.
            InitializeComponent();
        }

        public void PauseAutoGetStatus() {
            // Sets only the flag. A tick already started on a tab control is not stopped here.
            // Later Checked events are ignored until ResumeAutoGetStatus runs.
            isAutoGetStatusEnabled = false;
        }

        public void ResumeAutoGetStatus() {
            // The flag must be set before the handler call below, because that handler returns at
            // once while the flag is false.
            isAutoGetStatusEnabled = true;
            // The handler ignores sender and args, so passing null is accepted. When the box is
            // ticked, this restarts the tick for the currently selected tab.
            if (this.CHK_AutoGetStatus.IsChecked == true) {
                CHK_AutoGetStatus_Checked(null, null);
            }
        }

        //  「常時情報取得」チェックON
        private void CHK_AutoGetStatus_Checked(object sender, RoutedEventArgs e) {
            // While paused, for example during a CSV save, ticking the box does nothing at all,
            // not even disabling the get button. Resume replays this handler afterwards if the box
            // is still ticked.
            if (isAutoGetStatusEnabled == true) {
                // The manual button stays disabled for as long as auto refresh is on. Only the
                // Unchecked handler or the save path re-enables it.
                ShowStatusFuncAvailability(false);
                // Reads the selected value of StatusTabs, reached through SysPm.mainWin's main
                // menu page, as text. That text must equal one of the four tags. Any other value
                // starts no tick, but the button has already been disabled.
                string selectedTabTag = SysPm.mainWin.page_MainMenu.CTL_ShowStatus.StatusTabs.SelectedValue.ToString();
                if (selectedTabTag == "COND") {
                    // Each branch starts the tick of exactly one tab control. This handler never
                    // starts ticks for more than one tab, and it does not stop another tab's tick.
                    CTL_DeviceInfo.StatusCOND_TickStart();
                } else if (selectedTabTag == "IOLD") {
                    CTL_StatusIOLED.StatusIOLD_TickStart();
                } else if (selectedTabTag == "ANTN") {
                    CTL_Antenna.StatusANTN_TickStart();
                } else if (selectedTabTag == "HOST") {
                    CTL_Host_OtherSettings.StatusHOST_TickStart();
                }
            }
        }
        // 「常時情報取得」チェックOFF
        private void CHK_AutoGetStatus_Unchecked(object sender, RoutedEventArgs e) {
            // Only re-enables the get button. No tick-stop call appears in this handler.
            ShowStatusFuncAvailability(true);
        }
        //情報取得ボタン機能有効、無効
        private void ShowStatusFuncAvailability(bool flg) {
            // Called with false while a fetch or auto refresh runs. Called with true when the
            // control is idle again or the box is unticked.
            BTN_GetStatus.IsEnabled = flg;
        }

        private async void BTN_GetStatus_Click(object sender, RoutedEventArgs e) {
            // Logs the click before anything else, so the log records clicks even when no device
            // is connected.
            SysPm.log.WriteLine("E,STATUS GetStatus Click");
            if (SysPm.bConnected) {
                // The button and the checkbox are both disabled across the awaits. This way,
                // neither a second click nor a tick of the box can start another fetch while the
                // requests are pending.
                ShowStatusFuncAvailability(false);
                CHK_AutoGetStatus.IsEnabled = false;
                // bret is true when both requests succeed. It is also true when no request was
                // sent, because the tab was null or its Tag matched no case. It is false when STAT
                // or DYNA fails.
                bool bret = await GetStatusExec();                // ステータス取得
                CHK_AutoGetStatus.IsEnabled = true;
                ShowStatusFuncAvailability(true);
                // Only a true result reaches UI4Connect(false). After a failed request the
                // controls keep their current state.
                if (bret) {
                    SysPm.UI4Connect(false); // 動作中コントロールを未接続状態にする
                }
            } else {
                cMessageBox.Show(Properties.Resources.DeviceNotFound, Properties.Resources.Error);
                // Without a connection the button is left disabled after the error message.
                ShowStatusFuncAvailability(false);
            }
        }

        //指定タブからステータスを取得 
        private async Task<bool> GetStatusExec() {
            // Starts as true, so a missing tab or an unknown Tag still returns true. Only a failed
            // STAT or DYNA request turns it false.
            bool bret = true;
            // The cast throws if SelectedItem is some other type. A null SelectedItem passes and
            // is handled in the final else.
            var selectedTab = (TabItem)StatusTabs.SelectedItem;

            if (selectedTab != null) {
                if (SysPm.bConnected) {
                    // The Tag text selects both the tab content type and the requests. Every case
                    // sends STAT first and sends DYNA only when STAT succeeded, so a failed STAT
                    // never leads to a DYNA request.
                    switch (selectedTab.Tag as string) {
                        case "COND":
                            bret = await SysPm.Comm_S_Status_STAT();
                            if (bret) {
                                bret = await SysPm.Comm_S_Status_DYNA();
                            }
                            // The labels are refreshed even when a request failed, so they show
                            // whatever SysPm holds at that moment. The as-cast yields null and
                            // skips the refresh when the tab content is another type.
                            var deviceInfoControl = selectedTab.Content as UserControl_StatusConnection;
                            if (deviceInfoControl != null) {
                                deviceInfoControl.Update_Labels();
                            }
                            break;
                        case "IOLD":
                            bret = await SysPm.Comm_S_Status_STAT();
                            if (bret) {
                                bret = await SysPm.Comm_S_Status_DYNA();
                            }
                            // For IOLD, the tab content must be a UserControl_StatusIOLED. Any
                            // other content leaves the tab unrefreshed without an error.
                            var statusIoLedControl = selectedTab.Content as UserControl_StatusIOLED;
                            if (statusIoLedControl != null) {
                                statusIoLedControl.Update_Labels();
                            }
                            break;
                        case "ANTN":
                            bret = await SysPm.Comm_S_Status_STAT();
                            if (bret) {
                                bret = await SysPm.Comm_S_Status_DYNA();
                            }
                            // ANTN pairs with UserControl_StatusOperation and HOST with
                            // UserControl_StatusDeviceState. Renaming a tab content type needs the
                            // matching change here, or that tab silently stops refreshing.
                            var statusOperationControl = selectedTab.Content as UserControl_StatusOperation;
                            if (statusOperationControl != null) {
                                statusOperationControl.Update_Labels();
                            }
                            break;
                        case "HOST":
                            bret = await SysPm.Comm_S_Status_STAT();
                            if (bret) {
                                bret = await SysPm.Comm_S_Status_DYNA();
                            }
                            var deviceStateControl = selectedTab.Content as UserControl_StatusDeviceState;
                            if (deviceStateControl != null) {
                                deviceStateControl.Update_Labels();
                            }
                            break;
                    }
                } else {
                    // When not connected, no request is sent and bret stays true, so the caller
                    // treats this path like a success.
                    cMessageBox.Show(Properties.Resources.DeviceNotFound, Properties.Resources.Error);
                }
            } else {
                // With no selected tab, the message box shows the literal text and the method
                // still returns true.
                cMessageBox.Show("null");
            }

            return bret;
        }

        private async Task GetStatusExec_inverse() {
            // Sends the same STAT-then-DYNA pair as GetStatusExec but refreshes no tab and drops
            // both results. writeData then reads SysPm.rap as it is afterwards, even when a
            // request failed.
            var selectedTab = (TabItem)StatusTabs.SelectedItem;

            if (selectedTab != null) {
                if (SysPm.bConnected) {
                    // All four tags send the identical pair. An unknown Tag sends nothing, and the
                    // CSV then reflects the values from the last fetch.
                    switch (selectedTab.Tag as string) {
                        case "COND":
                            if (await SysPm.Comm_S_Status_STAT()) {
                                await SysPm.Comm_S_Status_DYNA();
                            }
                            break;
                        case "IOLD":
                            if (await SysPm.Comm_S_Status_STAT()) {
                                await SysPm.Comm_S_Status_DYNA();
                            }
                            break;
                        case "ANTN":
                            if (await SysPm.Comm_S_Status_STAT()) {
                                await SysPm.Comm_S_Status_DYNA();
                            }
                            break;
                        case "HOST":
                            if (await SysPm.Comm_S_Status_STAT()) {
                                await SysPm.Comm_S_Status_DYNA();
                            }
                            break;
                    }
                } else {
                    // The same connection message as GetStatusExec. On this path nothing is sent,
                    // and the caller goes on to build the CSV from the current values.
                    cMessageBox.Show(Properties.Resources.DeviceNotFound, Properties.Resources.Error);
                }
            } else {
                cMessageBox.Show("null");
            }
        }

        /// <summary>
        /// ステータス情報ファイル(CSV形式)の保存
        /// 保存確認のダイアログを表示し、保存許可された場合に保存する。
        /// </summary>
        private void BTN_SaveStatusToFile_Click(object sender, RoutedEventArgs e) {
            // sfn stays empty when the dialog is cancelled. The empty value is what makes the save
            // step below do nothing.
            string sfn = "";

            // ダイアログ
            SaveFileDialog dialog = new SaveFileDialog();
            // The CSV filter is listed first, so the dialog opens with it selected. The all-files
            // entry lets the user pick any extension.
            dialog.Filter = "CSVファイル (*.CSV)|*.CSV|全てのファイル (*.*)|*.*";     // ファイルフィルタ
            dialog.FileName = default_status_filename_csv;                      // デフォルトファイル名

            // The last save folder is reused only if it still exists. Otherwise the dialog starts
            // in SysPm.DefaultDirectory.
            string 保存先ディレクトリ = SysPm.LastSaveDirectory;
            if (Directory.Exists(保存先ディレクトリ)) {
                dialog.InitialDirectory = 保存先ディレクトリ;
            } else {
                dialog.InitialDirectory = SysPm.DefaultDirectory;
            }

            // ダイアログ
            if (dialog.ShowDialog() == true) {
                // FileName is now the full path the user chose, including the folder.
                sfn = dialog.FileName;
                // 「保存先ディレクトリ名＋ファイル名＋拡張子」の合計が255文字を超えていないか確認
                if (dialog.InitialDirectory.Length + sfn.Length > 249) {
                    cMessageBox.Show(Properties.Resources.ErrMess_FileWriteFale, Properties.Resources.Error);
                    dialog.FileName = default_status_filename_csv;
                    dialog.InitialDirectory = SysPm.DefaultDirectory;
                    sfn = "";
                    return;
                }
                // "SysPm.LastSaveDirectory" の更新
                SysPm.LastSaveDirectory = Path.GetDirectoryName(sfn);  // フルパスでCSVに出力
            }

            // Save as CSV
            if (!string.IsNullOrEmpty(sfn)) {
                // Status_CSV_Save is async void and is not awaited, so this handler returns while
                // the device requests are still pending.
                Status_CSV_Save(sfn);
            }
        }

        //  ステータスCSV保存
        private async void Status_CSV_Save(string CSV_file_name) {
            //  StringBuilderクラスインスタンスを作成
            StringBuilder data = new StringBuilder();
            // The whole save needs a connection. Without one, no file is written, a message is
            // shown and the auto-refresh state is restored.
            if (SysPm.bConnected) {
                // Pausing first means that ticking the box during the awaits below starts no tab
                // tick. ResumeAutoGetStatus afterwards applies whatever the box state is then.
                PauseAutoGetStatus();    // ステータス取得を一時停止
                // This call is awaited, so writeData on the next line reads SysPm.rap after the
                // requests complete. Its results are never shown in the labels.
                await GetStatusExec_inverse();   //フォーカスされているステータスページの要求時とは逆の取得を行う
                // writeData runs all four Update_* methods, so every row reflects SysPm.rap after
                // the requests above.
                data = writeData();

                //  FileSaveへ
                try {
                    // The false argument overwrites an existing file instead of appending. The
                    // text is encoded as Shift_JIS, so anyone reading the file must decode it with
                    // that code page.
                    using (StreamWriter writer = new StreamWriter(CSV_file_name, false, System.Text.Encoding.GetEncoding("shift_jis"))) {
                        writer.Write(data.ToString());
                    }
                } catch {
                    cMessageBox.Show(Properties.Resources.ErrMess_FileWriteFale, Properties.Resources.Error);
                }
                // ResumeAutoGetStatus calls the Checked handler only when the box is ticked.
                // That handler disables the button and starts the tick for the selected tab, and
                // the following check re-enables the button when the box is off.
                ResumeAutoGetStatus();
                if (this.CHK_AutoGetStatus.IsChecked == false) {
                    ShowStatusFuncAvailability(true);
                }
            } else {
                cMessageBox.Show(Properties.Resources.DeviceNotFound, Properties.Resources.Error);
                // Resume runs even though nothing was paused on this path. It restarts the tick if
                // the box is ticked and re-enables the button if it is not.
                ResumeAutoGetStatus();
                if (this.CHK_AutoGetStatus.IsChecked == false) {
                    ShowStatusFuncAvailability(true);
                }
            }
        }

        //  CSVファイルへの書き込みデータの作成
        private StringBuilder writeData() {
            // Builds a fresh two-column table. Each row is a resource label and its value joined
            // by a comma, and multi-level labels are joined with backslashes, e.g. host settings,
            // RS-232C and data length form one label.
            var data = new StringBuilder();

            // The header row is fixed Japanese text for item name and setting value. It is not
            // taken from resources, unlike every row label after it.
            data.AppendLine("項目名,設定値");
            // Each Update_* call refreshes the fields that the following rows read, so it must
            // stay ahead of those rows. Moving a row above its Update_* call would write stale
            // text.
            Update_DeviceInfo_Labels();
            data.AppendLine(Properties.Resources.OperationStatus + "," + Dlabel31Text);
            data.AppendLine(Properties.Resources.BatteryStatus + "," + Dlabel32Text);
            data.AppendLine(Properties.Resources.PowerSupplyStatus + "," + Dlabel33Text);
            data.AppendLine(Properties.Resources.ConnectedAntennaStatusPort0 + "," + Dlabel34Text);
            data.AppendLine(Properties.Resources.ConnectedAntennaStatusPort1 + "," + Dlabel35Text);
            data.AppendLine(Properties.Resources.EthernetLinkStatus + "," + Dlabel36Text);
            // For the six last-communication rows, the value cell holds the send text, a
            // backslash, and then the receive text.
            data.AppendLine(Properties.Resources.LastCommunicationDateTime + "\\" + Properties.Resources.RS232C + "," + Dlabel37Text + "\\" + Dlabel47Text);
            data.AppendLine(Properties.Resources.LastCommunicationDateTime + "\\" + Properties.Resources.RS422 + "," + Dlabel38Text + "\\" + Dlabel48Text);
            data.AppendLine(Properties.Resources.LastCommunicationDateTime + "\\" + Properties.Resources.EthernetPort0 + "," + Dlabel39Text + "\\" + Dlabel49Text);
            data.AppendLine(Properties.Resources.LastCommunicationDateTime + "\\" + Properties.Resources.EthernetPort1 + "," + Dlabel310Text + "\\" + Dlabel410Text);
            data.AppendLine(Properties.Resources.LastCommunicationDateTime + "\\" + Properties.Resources.AntennaPort0 + "," + Dlabel311Text + "\\" + Dlabel411Text);
            data.AppendLine(Properties.Resources.LastCommunicationDateTime + "\\" + Properties.Resources.AntennaPort1 + "," + Dlabel312Text + "\\" + Dlabel412Text);
            data.AppendLine(Properties.Resources.DateTimeSettings + "," + Dlabel313Text);
            data.AppendLine(Properties.Resources.LastSettingUpdateDateTime + "," + Dlabel314Text);
            data.AppendLine(Properties.Resources.Version + "," + Dlabel315Text);
            data.AppendLine(Properties.Resources.MACAddress + "," + Dlabel316Text);
            data.AppendLine(Properties.Resources.SerialNumber + "," + Dlabel317Text);
            // The I/O rows list the LEDs first, then inputs 0 to 7, bank A outputs 0 to 3 and bank
            // B outputs 0 to 7.
            Update_IOLED_Labels();
            data.AppendLine(Properties.Resources.PWR + "," + Ilabel211);
            data.AppendLine(Properties.Resources.RUN + "," + Ilabel221);
            data.AppendLine(Properties.Resources.USB + "," + Ilabel231);
            data.AppendLine(Properties.Resources.AT0 + "," + Ilabel241);
            data.AppendLine(Properties.Resources.AT1 + "," + Ilabel251);
            data.AppendLine(Properties.Resources.SD + "," + Ilabel261);
            data.AppendLine(Properties.Resources.RD + "," + Ilabel271);
            data.AppendLine(Properties.Resources.ER + "," + Ilabel281);
            data.AppendLine(Properties.Resources.Input0 + "," + Ilabel111);
            data.AppendLine(Properties.Resources.Input1 + "," + Ilabel121);
            data.AppendLine(Properties.Resources.Input2 + "," + Ilabel131);
            data.AppendLine(Properties.Resources.Input3 + "," + Ilabel141);
            data.AppendLine(Properties.Resources.Input4 + "," + Ilabel151);
            data.AppendLine(Properties.Resources.Input5 + "," + Ilabel161);
            data.AppendLine(Properties.Resources.Input6 + "," + Ilabel171);
            data.AppendLine(Properties.Resources.Input7 + "," + Ilabel181);
            data.AppendLine(Properties.Resources.OutputA0 + "," + Ilabel311);
            data.AppendLine(Properties.Resources.OutputA1 + "," + Ilabel321);
            data.AppendLine(Properties.Resources.OutputA2 + "," + Ilabel331);
            data.AppendLine(Properties.Resources.OutputA3 + "," + Ilabel341);
            data.AppendLine(Properties.Resources.OutputB0 + "," + Ilabel411);
            data.AppendLine(Properties.Resources.OutputB1 + "," + Ilabel421);
            data.AppendLine(Properties.Resources.OutputB2 + "," + Ilabel431);
            data.AppendLine(Properties.Resources.OutputB3 + "," + Ilabel441);
            data.AppendLine(Properties.Resources.OutputB4 + "," + Ilabel451);
            data.AppendLine(Properties.Resources.OutputB5 + "," + Ilabel461);
            data.AppendLine(Properties.Resources.OutputB6 + "," + Ilabel471);
            data.AppendLine(Properties.Resources.OutputB7 + "," + Ilabel481);
            Update_Antenna_Labels();
            // Standard antenna settings come first: the operation and compatibility modes, then
            // four rows for port 0 and four for port 1, then the communication startup and
            // response methods.
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.StandardSettings + "\\" + Properties.Resources.OperationMode + "," + Alabel51Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.StandardSettings + "\\" + Properties.Resources.CompatibilityModeHost + "," + Alabel52Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.StandardSettings + "\\" + Properties.Resources.Port0 + "\\" + Properties.Resources.ConnectedAntenna + "," + Alabel53Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.StandardSettings + "\\" + Properties.Resources.Port0 + "\\" + Properties.Resources.AntennaExternalPower + "," + Alabel54Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.StandardSettings + "\\" + Properties.Resources.Port0 + "\\" + Properties.Resources.AntennaMode + "," + Alabel55Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.StandardSettings + "\\" + Properties.Resources.Port0 + "\\" + Properties.Resources.UHFDirectCommunicationInterface + "," + Alabel56Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.StandardSettings + "\\" + Properties.Resources.Port1 + "\\" + Properties.Resources.ConnectedAntenna + "," + Alabel57Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.StandardSettings + "\\" + Properties.Resources.Port1 + "\\" + Properties.Resources.AntennaExternalPower + "," + Alabel58Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.StandardSettings + "\\" + Properties.Resources.Port1 + "\\" + Properties.Resources.AntennaMode + "," + Alabel59Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.StandardSettings + "\\" + Properties.Resources.Port1 + "\\" + Properties.Resources.UHFDirectCommunicationInterface + "," + Alabel510Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.StandardSettings + "\\" + Properties.Resources.CommunicationMethod + "\\" + Properties.Resources.CommunicationStartupMethod + "," + Alabel511Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.StandardSettings + "\\" + Properties.Resources.CommunicationMethod + "\\" + Properties.Resources.ResponseReturnMethod + "," + Alabel512Text);
            // In the serial rows, two resource strings are joined without a separator to form one
            // level of the label. Port 0 rows come before port 1 rows, five of each.
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.AntennaSetting4 + Properties.Resources.AntennaSetting5 + "\\" + Properties.Resources.Port0 + "\\" + Properties.Resources.DataLength + "," + Alabel513Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.AntennaSetting4 + Properties.Resources.AntennaSetting5 + "\\" + Properties.Resources.Port0 + "\\" + Properties.Resources.Parity + "," + Alabel514Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.AntennaSetting4 + Properties.Resources.AntennaSetting5 + "\\" + Properties.Resources.Port0 + "\\" + Properties.Resources.StopBits + "," + Alabel515Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.AntennaSetting4 + Properties.Resources.AntennaSetting5 + "\\" + Properties.Resources.Port0 + "\\" + Properties.Resources.DestLocalNumber + "," + Alabel516Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.AntennaSetting4 + Properties.Resources.AntennaSetting5 + "\\" + Properties.Resources.Port0 + "\\" + Properties.Resources.BaudRate + "," + Alabel517Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.AntennaSetting4 + Properties.Resources.AntennaSetting5 + "\\" + Properties.Resources.Port1 + "\\" + Properties.Resources.DataLength + "," + Alabel518Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.AntennaSetting4 + Properties.Resources.AntennaSetting5 + "\\" + Properties.Resources.Port1 + "\\" + Properties.Resources.Parity + "," + Alabel519Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.AntennaSetting4 + Properties.Resources.AntennaSetting5 + "\\" + Properties.Resources.Port1 + "\\" + Properties.Resources.StopBits + "," + Alabel520Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.AntennaSetting4 + Properties.Resources.AntennaSetting5 + "\\" + Properties.Resources.Port1 + "\\" + Properties.Resources.DestLocalNumber + "," + Alabel521Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.AntennaSetting4 + Properties.Resources.AntennaSetting5 + "\\" + Properties.Resources.Port1 + "\\" + Properties.Resources.BaudRate + "," + Alabel522Text);
            // The address and offset values arrive as hex text already formatted by
            // Update_Antenna_Labels.
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.MicroWaveUHFCompatibility1 + Properties.Resources.MicroWaveUHFCompatibility2 + "\\" + Properties.Resources.Port0 + "\\" + Properties.Resources.IDCodeAssignmentStartAddressHex + "," + Alabel523Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.MicroWaveUHFCompatibility1 + Properties.Resources.MicroWaveUHFCompatibility2 + "\\" + Properties.Resources.Port0 + "\\" + Properties.Resources.StartAddressOffsetHex + "," + Alabel524Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.MicroWaveUHFCompatibility1 + Properties.Resources.MicroWaveUHFCompatibility2 + "\\" + Properties.Resources.Port1 + "\\" + Properties.Resources.IDCodeAssignmentStartAddressHex + "," + Alabel525Text);
            data.AppendLine(Properties.Resources.AntennaCommSettings + "\\" + Properties.Resources.MicroWaveUHFCompatibility1 + Properties.Resources.MicroWaveUHFCompatibility2 + "\\" + Properties.Resources.Port1 + "\\" + Properties.Resources.StartAddressOffsetHex + "," + Alabel526Text);
            Update_Host_Labels();
            // Host rows cover five RS-232C settings, seven RS-422 settings, four IPv4, five IPv6
            // and two common Ethernet settings.
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.RS232C + "\\" + Properties.Resources.DataLength + "," + Hlabel51Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.RS232C + "\\" + Properties.Resources.Parity + "," + Hlabel52Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.RS232C + "\\" + Properties.Resources.StopBits + "," + Hlabel53Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.RS232C + "\\" + Properties.Resources.BaudRate + "," + Hlabel54Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.RS232C + "\\" + Properties.Resources.FlowControl + "," + Hlabel55Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.RS422 + "\\" + Properties.Resources.DataLength + "," + Hlabel56Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.RS422 + "\\" + Properties.Resources.Parity + "," + Hlabel57Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.RS422 + "\\" + Properties.Resources.StopBits + "," + Hlabel58Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.RS422 + "\\" + Properties.Resources.LocalNumber + "," + Hlabel59Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.RS422 + "\\" + Properties.Resources.BaudRate + "," + Hlabel510Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.RS422 + "\\" + Properties.Resources.NumberOfWires + "," + Hlabel511Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.RS422 + "\\" + Properties.Resources.TerminationResistance + "," + Hlabel512Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.Ethernet + "\\" + Properties.Resources.IPv4 + "\\" + Properties.Resources.EnabledDisabled + "," + Hlabel513Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.Ethernet + "\\" + Properties.Resources.IPv4 + "\\" + Properties.Resources.IPAddress + "," + Hlabel514Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.Ethernet + "\\" + Properties.Resources.IPv4 + "\\" + Properties.Resources.SubnetMask + "," + Hlabel515Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.Ethernet + "\\" + Properties.Resources.IPv4 + "\\" + Properties.Resources.DefaultGateway + "," + Hlabel516Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.Ethernet + "\\" + Properties.Resources.IPv6 + "\\" + Properties.Resources.EnabledDisabled + "," + Hlabel517Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.Ethernet + "\\" + Properties.Resources.IPv6 + "\\" + Properties.Resources.RAEnabledDisabled + "," + Hlabel518Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.Ethernet + "\\" + Properties.Resources.IPv6 + "\\" + Properties.Resources.IPAddress + "," + Hlabel519Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.Ethernet + "\\" + Properties.Resources.IPv6 + "\\" + Properties.Resources.PrefixLength + "," + Hlabel520Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.Ethernet + "\\" + Properties.Resources.IPv6 + "\\" + Properties.Resources.DefaultGateway + "," + Hlabel521Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.Ethernet + "\\" + Properties.Resources.Common + "\\" + Properties.Resources.Port0EnabledDisabled + "," + Hlabel522Text);
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.Ethernet + "\\" + Properties.Resources.Common + "\\" + Properties.Resources.Port1EnabledDisabled + "," + Hlabel523Text);
            // The password row holds only the completed or incomplete status chosen in
            // Update_Host_Labels.
            data.AppendLine(Properties.Resources.HostCommSettings + "\\" + Properties.Resources.PasswordSettings + "\\" + Properties.Resources.SettingPassword + "," + Hlabel524Text);
            data.AppendLine(Properties.Resources.OtherSettings + "\\" + Properties.Resources.InternalCodeTimeoutSettings + "," + Hlabel525Text);
            data.AppendLine(Properties.Resources.OtherSettings + "\\" + Properties.Resources.TRGInputSettings + "\\" + Properties.Resources.TRG0use + "," + Hlabel526Text);
            data.AppendLine(Properties.Resources.OtherSettings + "\\" + Properties.Resources.TRGInputSettings + "\\" + Properties.Resources.TRG1Use + "," + Hlabel527Text);
            data.AppendLine(Properties.Resources.OtherSettings + "\\" + Properties.Resources.RUNOutputSettings + "\\" + Properties.Resources.RunUse + "," + Hlabel528Text);
            // Returns a new builder on each call. The caller turns it into one string for the
            // file.
            return data;
        }

        // UserCtl表示時発生イベント
        public void UserControl_Loaded(object sender, RoutedEventArgs e) {
            //         接続状態によってGroupBoxを有効無効にする
            if (SysPm.bConnected == false) {
                // Set only when the control loads, so the group box reflects the connection at
                // that moment and is not changed later by this class.
                GBX_ALL.IsEnabled = false;
            } else {
                GBX_ALL.IsEnabled = true;
            }
        }

		#region 機能呼び出し

        //  デバイス情報指定参照
        private void Update_DeviceInfo_Labels() {
            // Only the first six texts depend on the connection; when disconnected they are
            // cleared. The remaining texts below are still copied from SysPm.rap and keep whatever
            // it last held.
            if (!SysPm.bConnected) {
                Dlabel31Text = "";
                Dlabel32Text = "";
                Dlabel33Text = "";
                Dlabel34Text = "";
                Dlabel35Text = "";
                Dlabel36Text = "";
            } else {
                // rbOS true gives the normal text. Otherwise the device's error information string
                // is shown exactly as received.
                if (SysPm.rap.rbOS) {
                    Dlabel31Text = Properties.Resources.Normal;
                } else {
                    //エラー番号
                    Dlabel31Text = SysPm.rap.rbErrorInfo;
                }

                EmBAT EmBAT_t = SysPm.rap.rbBAT;
                // These switches have no default branch. A value outside the listed cases leaves
                // the previous text in place, or the empty text on the first run.
                switch (EmBAT_t) {
                    case EmBAT.Normal:
                        Dlabel32Text = Properties.Resources.Normal;
                        break;

                    case EmBAT.Low:
                        Dlabel32Text = Properties.Resources.PSLow;
                        break;
                }

                EmPS EmPS_t = SysPm.rap.rbPS;
                switch (EmPS_t) {
                    case EmPS.PS_24V:
                        Dlabel33Text = Properties.Resources.PowerSupply24V;
                        break;

                    case EmPS.PS_USB:
                        Dlabel33Text = Properties.Resources.PowerSupplyUSB;
                        break;
                }

                // ANT1
                switch (SysPm.rbANTCN0_Sts) {
                    case EmANTCN.MicroWave:
                        Dlabel34Text = Properties.Resources.RFIDAntennaMicroWave;
                        break;

                    case EmANTCN.UHF:
                        Dlabel34Text = Properties.Resources.RFIDReaderUHF;
                        break;

                    // NoConnection is shown with the PowerNotAvailable text, the same text used
                    // for an antenna port without external power.
                    case EmANTCN.NoConnection:
                        Dlabel34Text = Properties.Resources.PowerNotAvailable;
                        break;
                }

                // ANT2
                switch (SysPm.rbANTCN1_Sts) {
                    case EmANTCN.MicroWave:
                        Dlabel35Text = Properties.Resources.RFIDAntennaMicroWave;
                        break;

                    case EmANTCN.UHF:
                        Dlabel35Text = Properties.Resources.RFIDReaderUHF;
                        break;

                    case EmANTCN.NoConnection:
                        Dlabel35Text = Properties.Resources.PowerNotAvailable;
                        break;
                }

                EmETHL EmETHL_t = SysPm.rap.rbETHL;
                switch (EmETHL_t) {
                    case EmETHL.LinkUp:
                        Dlabel36Text = Properties.Resources.LinkUp;
                        break;

                    case EmETHL.LinkDown:
                        Dlabel36Text = Properties.Resources.LinkDown;
                        break;
                }
            }

            //以下は接続状態に関わらず更新させる
            Dlabel37Text = "送信：" + SysPm.rap.rb232S;
            // Each value gets a Japanese send or receive prefix here. writeData then joins each
            // send and receive pair into one cell.
            Dlabel38Text = "送信：" + SysPm.rap.rb422S;
            Dlabel39Text = "送信：" + SysPm.rap.rbET0S;
            Dlabel310Text = "送信：" + SysPm.rap.rbET1S;
            Dlabel311Text = "送信：" + SysPm.rap.rbAT0S;
            Dlabel312Text = "送信：" + SysPm.rap.rbAT1S;
            Dlabel47Text = "受信：" + SysPm.rap.rb232R;
            Dlabel48Text = "受信：" + SysPm.rap.rb422R;
            Dlabel49Text = "受信：" + SysPm.rap.rbET0R;
            Dlabel410Text = "受信：" + SysPm.rap.rbET1R;
            Dlabel411Text = "受信：" + SysPm.rap.rbAT0R;
            Dlabel412Text = "受信：" + SysPm.rap.rbAT1R;
            // These five are copied without mapping. If rap held null for one of them, the
            // concatenation in writeData would write an empty value cell.
            Dlabel313Text = SysPm.rap.rbNT;
            Dlabel314Text = SysPm.rap.rbUT;
            Dlabel315Text = SysPm.rap.rbVER;
            Dlabel316Text = SysPm.rap.rbMAC;
            Dlabel317Text = SysPm.rap.rbSER;
        }

        // I/O LEDタブ
        private void Update_IOLED_Labels() {
            // 入出力状態
            UpdateLabel(ref Ilabel111, SysPm.rap.rbI0);
            // Inputs 0 to 7 go to Ilabel111 through Ilabel181, with the tens digit rising by one
            // per input. Each bool becomes the On or Off text through UpdateLabel.
            UpdateLabel(ref Ilabel121, SysPm.rap.rbI1);
            UpdateLabel(ref Ilabel131, SysPm.rap.rbI2);
            UpdateLabel(ref Ilabel141, SysPm.rap.rbI3);
            UpdateLabel(ref Ilabel151, SysPm.rap.rbI4);
            UpdateLabel(ref Ilabel161, SysPm.rap.rbI5);
            UpdateLabel(ref Ilabel171, SysPm.rap.rbI6);
            UpdateLabel(ref Ilabel181, SysPm.rap.rbI7);

            // LED状態
            Ilabel211 = (SysPm.rap.rbPWR == true) ? Properties.Resources.Lighting : Properties.Resources.DisplayOff;
            // PWR and USB show the lighting text for true. SD and RD further down show the
            // blinking text for true. RUN and ER are enums that add a blink state.
            switch (SysPm.rap.rbRUN) {
                case EmRUN.LightON:
                    Ilabel221 = Properties.Resources.Lighting;
                    break;

                case EmRUN.LightBlink:
                    Ilabel221 = Properties.Resources.Blinking;
                    break;

                case EmRUN.LightOFF:
                    Ilabel221 = Properties.Resources.DisplayOff;
                    break;
            }
            Ilabel231 = (SysPm.rap.rbUSB == true) ? Properties.Resources.Lighting : Properties.Resources.DisplayOff;
            // For AT0 and AT1 the LED colour picks the text. Red uses the plain lighting text,
            // orange the microwave variants and green the UHF variants.
            switch (SysPm.rap.rbAT0) {
                case EmAT0.LightONRed:
                    Ilabel241 = Properties.Resources.Lighting;
                    break;

                case EmAT0.LightONOrange:
                    Ilabel241 = Properties.Resources.LightingMicro;
                    break;

                case EmAT0.LightBlinkOrange:
                    Ilabel241 = Properties.Resources.BlinkingMicro;
                    break;

                case EmAT0.LightONGreen:
                    Ilabel241 = Properties.Resources.LightingUHF;
                    break;

                case EmAT0.LightBlinkGreen:
                    Ilabel241 = Properties.Resources.BlinkingUHF;
                    break;

                case EmAT0.LightOFF:
                    Ilabel241 = Properties.Resources.DisplayOff;
                    break;
            }

            // AT1 uses the same six-way mapping as AT0, written into Ilabel251.
            switch (SysPm.rap.rbAT1) {
                case EmAT1.LightONRed:
                    Ilabel251 = Properties.Resources.Lighting;
                    break;

                case EmAT1.LightONOrange:
                    Ilabel251 = Properties.Resources.LightingMicro;
                    break;

                case EmAT1.LightBlinkOrange:
                    Ilabel251 = Properties.Resources.BlinkingMicro;
                    break;

                case EmAT1.LightONGreen:
                    Ilabel251 = Properties.Resources.LightingUHF;
                    break;

                case EmAT1.LightBlinkGreen:
                    Ilabel251 = Properties.Resources.BlinkingUHF;
                    break;

                case EmAT1.LightOFF:
                    Ilabel251 = Properties.Resources.DisplayOff;
                    break;
            }
            // SD and RD true always means blinking, never steady lighting.
            Ilabel261 = (SysPm.rap.rbSD == true) ? Properties.Resources.Blinking : Properties.Resources.DisplayOff;
            Ilabel271 = (SysPm.rap.rbRD == true) ? Properties.Resources.Blinking : Properties.Resources.DisplayOff;
            // ER adds a low-power case with its own blinking text, on top of on, blinking and off.
            switch (SysPm.rap.rbER) {
                case EmER.LightON:
                    Ilabel281 = Properties.Resources.Lighting;
                    break;

                case EmER.LightBlink:
                    Ilabel281 = Properties.Resources.Blinking;
                    break;

                case EmER.LowPower:
                    Ilabel281 = Properties.Resources.BlinkingLowPower;
                    break;

                case EmER.LightOFF:
                    Ilabel281 = Properties.Resources.DisplayOff;
                    break;
            }

            // 出力端子Bank A
            UpdateLabel(ref Ilabel311, SysPm.rap.rbOA0);
            // Bank A has four outputs and bank B below has eight. Together they fill the twelve
            // output rows of the CSV.
            UpdateLabel(ref Ilabel321, SysPm.rap.rbOA1);
            UpdateLabel(ref Ilabel331, SysPm.rap.rbOA2);
            UpdateLabel(ref Ilabel341, SysPm.rap.rbOA3);

            // 出力端子Bank B
            UpdateLabel(ref Ilabel411, SysPm.rap.rbOB0);
            UpdateLabel(ref Ilabel421, SysPm.rap.rbOB1);
            UpdateLabel(ref Ilabel431, SysPm.rap.rbOB2);
            UpdateLabel(ref Ilabel441, SysPm.rap.rbOB3);
            UpdateLabel(ref Ilabel451, SysPm.rap.rbOB4);
            UpdateLabel(ref Ilabel461, SysPm.rap.rbOB5);
            UpdateLabel(ref Ilabel471, SysPm.rap.rbOB6);
            UpdateLabel(ref Ilabel481, SysPm.rap.rbOB7);
        }

        // 各ラベルの更新ロジック
        private void UpdateLabel(ref string label, bool condition) {
            // label is passed by ref, so the caller's field itself is replaced. true gives the On
            // text and false gives the Off text.
            label = condition ? Properties.Resources.On : Properties.Resources.Off;
        }

        //  動作設定タブ指定参照
        private void Update_Antenna_Labels() {
            //Alabel51Text
            EmOpeMode EmOpeMode_t = SysPm.rap.wOpeMode;
            // Reads only the w-prefixed settings in SysPm.rap and never checks the connection, so
            // it fills the texts the same way whether or not the device is connected.
            switch (EmOpeMode_t) {
                case EmOpeMode.CompatibilityMode:
                    Alabel51Text = Properties.Resources.CompatibilityMode;
                    break;

                case EmOpeMode.StandardMode:
                    Alabel51Text = Properties.Resources.StandardMode;
                    break;
            }

            //Alabel52Text
            EmCMPTIF EmCMPTIF_t = SysPm.rap.wCMPTIF;
            // Only RS232C and RS422 are mapped for the compatibility-mode host interface. Any
            // other value keeps the earlier text.
            switch (EmCMPTIF_t) {
                case EmCMPTIF.RS232C:
                    Alabel52Text = Properties.Resources.RS232C;
                    break;

                case EmCMPTIF.RS422:
                    Alabel52Text = Properties.Resources.RS422;
                    break;
            }

            //Alabel53Text
            switch (SysPm.rap.wAnt0) {
                case EmAntenna.NotConnected:
                    Alabel53Text = Properties.Resources.NotConnected;
                    break;

                case EmAntenna.RFIDReaderUHF:
                    Alabel53Text = Properties.Resources.RFIDReaderUHF;
                    break;

                case EmAntenna.RFIDAntennaMicroWave:
                    Alabel53Text = Properties.Resources.RFIDAntennaMicroWave;
                    break;
            }

            //Alabel54Text
            if (SysPm.rap.wbExtPwAnt0 == true) {
                // The external power flag is a plain bool, so each port always gets one of the two
                // power texts, unlike the enum-driven rows.
                Alabel54Text = Properties.Resources.PowerAvailable;
            } else {
                Alabel54Text = Properties.Resources.PowerNotAvailable;
            }

            //Alabel55Text
            EmAntMode EmAntMode_t = SysPm.rap.wAnt0Mode;
            // Four antenna modes are mapped. The same switch repeats for port 1 using wAnt1Mode.
            switch (EmAntMode_t) {
                case EmAntMode.MicrowaveCommunication:
                    Alabel55Text = Properties.Resources.MicrowaveCommunication;
                    break;

                case EmAntMode.UHFConversionCommunication:
                    Alabel55Text = Properties.Resources.UHFConversionCommunication;
                    break;

                case EmAntMode.UHFDirectCommunication:
                    Alabel55Text = Properties.Resources.UHFDirectCommunication;
                    break;

                case EmAntMode.MicrowaveUHFCombinedCommunication:
                    Alabel55Text = Properties.Resources.MicrowaveUHFCombinedCommunication;
                    break;
            }

            //Alabel56Text
            EmAntUHFDirectCommDedicatedIF EmAntUHFDirectCommDedicatedIF_t = SysPm.rap.wAnt0UHFDCommDIF;
            // The UHF direct interface can be RS-232C, RS-422 or either Ethernet port, reusing the
            // same resource texts as the device info rows.
            switch (EmAntUHFDirectCommDedicatedIF_t) {
                case EmAntUHFDirectCommDedicatedIF.RS232C:
                    Alabel56Text = Properties.Resources.RS232C;
                    break;

                case EmAntUHFDirectCommDedicatedIF.RS422:
                    Alabel56Text = Properties.Resources.RS422;
                    break;

                case EmAntUHFDirectCommDedicatedIF.EthernetPort0:
                    Alabel56Text = Properties.Resources.EthernetPort0;
                    break;

                case EmAntUHFDirectCommDedicatedIF.EthernetPort1:
                    Alabel56Text = Properties.Resources.EthernetPort1;
                    break;
            }

            //Alabel57Text
            switch (SysPm.rap.wAnt1) {
                case EmAntenna.NotConnected:
                    Alabel57Text = Properties.Resources.NotConnected;
                    break;

                case EmAntenna.RFIDReaderUHF:
                    Alabel57Text = Properties.Resources.RFIDReaderUHF;
                    break;

                case EmAntenna.RFIDAntennaMicroWave:
                    Alabel57Text = Properties.Resources.RFIDAntennaMicroWave;
                    break;
            }

            //Alabel58Text
            if (SysPm.rap.wbExtPwAnt1 == true) {
                Alabel58Text = Properties.Resources.PowerAvailable;
            } else {
                Alabel58Text = Properties.Resources.PowerNotAvailable;
            }

            //Alabel59Text
            EmAntMode_t = SysPm.rap.wAnt1Mode;
            switch (EmAntMode_t) {
                case EmAntMode.MicrowaveCommunication:
                    Alabel59Text = Properties.Resources.MicrowaveCommunication;
                    break;

                case EmAntMode.UHFConversionCommunication:
                    Alabel59Text = Properties.Resources.UHFConversionCommunication;
                    break;

                case EmAntMode.UHFDirectCommunication:
                    Alabel59Text = Properties.Resources.UHFDirectCommunication;
                    break;

                case EmAntMode.MicrowaveUHFCombinedCommunication:
                    Alabel59Text = Properties.Resources.MicrowaveUHFCombinedCommunication;
                    break;
            }

            //Alabel510Text
            EmAntUHFDirectCommDedicatedIF_t = SysPm.rap.wAnt1UHFDCommDIF;
            switch (EmAntUHFDirectCommDedicatedIF_t) {
                case EmAntUHFDirectCommDedicatedIF.RS232C:
                    Alabel510Text = Properties.Resources.RS232C;
                    break;

                case EmAntUHFDirectCommDedicatedIF.RS422:
                    Alabel510Text = Properties.Resources.RS422;
                    break;

                case EmAntUHFDirectCommDedicatedIF.EthernetPort0:
                    Alabel510Text = Properties.Resources.EthernetPort0;
                    break;

                case EmAntUHFDirectCommDedicatedIF.EthernetPort1:
                    Alabel510Text = Properties.Resources.EthernetPort1;
                    break;
            }

            //Alabel511Text
            EmComMeth EmComMeth_t = SysPm.rap.wComMeth;
            // Four communication startup methods are mapped. The response method below has two.
            switch (EmComMeth_t) {
                case EmComMeth.OnDemandExecutionMethod:
                    Alabel511Text = Properties.Resources.OnDemandExecutionMethod;
                    break;

                case EmComMeth.AntennaScan:
                    Alabel511Text = Properties.Resources.AntennaScan;
                    break;

                case EmComMeth.CommandResidence:
                    Alabel511Text = Properties.Resources.CommandResidence;
                    break;

                case EmComMeth.CommandRegistration:
                    Alabel511Text = Properties.Resources.CommandRegistration;
                    break;
            }

            //Alabel512Text
            EmResponseMethod EmResponseMethod_t = SysPm.rap.wRespMeth;
            switch (EmResponseMethod_t) {
                case EmResponseMethod.AutoResponseMethod:
                    Alabel512Text = Properties.Resources.AutoResponseMethod;
                    break;

                case EmResponseMethod.ResponseRequestMethod:
                    Alabel512Text = Properties.Resources.ResponseRequestMethod;
                    break;
            }

            //Alabel513Text
            EmDataBits EmDataBits_t = SysPm.rap.wDataBitsAnt0;
            // Only 7 and 8 data bits are mapped. Any other value keeps the previous text.
            switch (EmDataBits_t) {
                case EmDataBits.DataBits7:
                    Alabel513Text = Properties.Resources.DataBits7;
                    break;

                case EmDataBits.DataBits8:
                    Alabel513Text = Properties.Resources.DataBits8;
                    break;
            }

            //Alabel514Text
            Parity Parity_t = SysPm.rap.wParityAnt0;
            // Antenna parity shows None with the Nothing text, while the host settings use
            // NoParity. Mark and Space have no case here.
            switch (Parity_t) {
                case Parity.None:
                    Alabel514Text = Properties.Resources.Nothing;
                    break;

                case Parity.Odd:
                    Alabel514Text = Properties.Resources.OddParity;
                    break;

                case Parity.Even:
                    Alabel514Text = Properties.Resources.EvenParity;
                    break;
            }

            //Alabel515Text
            StopBits stopBits_t = SysPm.rap.wStopBitsAnt0;
            // Only One and Two stop bits are mapped. Other StopBits values, such as OnePointFive,
            // keep the previous text.
            switch (stopBits_t) {
                case StopBits.One:
                    Alabel515Text = Properties.Resources.DataLength1Bit;
                    break;

                case StopBits.Two:
                    Alabel515Text = Properties.Resources.DataLength2Bits;
                    break;
            }

            //Alabel516Text
            Alabel516Text = Convert.ToString(SysPm.rap.wStationAnt0);

            //Alabel517Text
            switch (SysPm.rap.wBaudRateAnt0) {
                // Thirteen rates from 300 to 921600 bps are mapped. The antenna station number
                // just above is printed in decimal, unlike the host station number, which is
                // printed in hex.
                case EmBaudRate.BaudRate300:
                    Alabel517Text = Properties.Resources.BaudRate300bps;
                    break;

                case EmBaudRate.BaudRate600:
                    Alabel517Text = Properties.Resources.BaudRate600bps;
                    break;

                case EmBaudRate.BaudRate1200:
                    Alabel517Text = Properties.Resources.BaudRate1200bps;
                    break;

                case EmBaudRate.BaudRate2400:
                    Alabel517Text = Properties.Resources.BaudRate2400bps;
                    break;

                case EmBaudRate.BaudRate4800:
                    Alabel517Text = Properties.Resources.BaudRate4800bps;
                    break;

                case EmBaudRate.BaudRate9600:
                    Alabel517Text = Properties.Resources.BaudRate9600bps;
                    break;

                case EmBaudRate.BaudRate19200:
                    Alabel517Text = Properties.Resources.BaudRate19200bps;
                    break;

                case EmBaudRate.BaudRate38400:
                    Alabel517Text = Properties.Resources.BaudRate38400bps;
                    break;

                case EmBaudRate.BaudRate57600:
                    Alabel517Text = Properties.Resources.BaudRate57600bps;
                    break;

                case EmBaudRate.BaudRate115200:
                    Alabel517Text = Properties.Resources.BaudRate115200bps;
                    break;

                case EmBaudRate.BaudRate230400:
                    Alabel517Text = Properties.Resources.BaudRate230400bps;
                    break;

                case EmBaudRate.BaudRate460800:
                    Alabel517Text = Properties.Resources.BaudRate460800bps;
                    break;

                case EmBaudRate.BaudRate921600:
                    Alabel517Text = Properties.Resources.BaudRate921600bps;
                    break;
            }

            //Alabel518Text
            EmDataBits_t = SysPm.rap.wDataBitsAnt1;
            switch (EmDataBits_t) {
                case EmDataBits.DataBits7:
                    Alabel518Text = Properties.Resources.DataBits7;
                    break;

                case EmDataBits.DataBits8:
                    Alabel518Text = Properties.Resources.DataBits8;
                    break;
            }

            //Alabel519Text
            Parity_t = SysPm.rap.wParityAnt1;
            switch (Parity_t) {
                case Parity.None:
                    Alabel519Text = Properties.Resources.Nothing;
                    break;

                case Parity.Odd:
                    Alabel519Text = Properties.Resources.OddParity;
                    break;

                case Parity.Even:
                    Alabel519Text = Properties.Resources.EvenParity;
                    break;
            }

            //Alabel520Text
            stopBits_t = SysPm.rap.wStopBitsAnt1;
            switch (stopBits_t) {
                case StopBits.One:
                    Alabel520Text = Properties.Resources.DataLength1Bit;
                    break;

                case StopBits.Two:
                    Alabel520Text = Properties.Resources.DataLength2Bits;
                    break;
            }

            //Alabel521Text
            Alabel521Text = Convert.ToString(SysPm.rap.wStationAnt1);

            //Alabel522Text
            switch (SysPm.rap.wBaudRateAnt1) {
                case EmBaudRate.BaudRate300:
                    Alabel522Text = Properties.Resources.BaudRate300bps;
                    break;

                case EmBaudRate.BaudRate600:
                    Alabel522Text = Properties.Resources.BaudRate600bps;
                    break;

                case EmBaudRate.BaudRate1200:
                    Alabel522Text = Properties.Resources.BaudRate1200bps;
                    break;

                case EmBaudRate.BaudRate2400:
                    Alabel522Text = Properties.Resources.BaudRate2400bps;
                    break;

                case EmBaudRate.BaudRate4800:
                    Alabel522Text = Properties.Resources.BaudRate4800bps;
                    break;

                case EmBaudRate.BaudRate9600:
                    Alabel522Text = Properties.Resources.BaudRate9600bps;
                    break;

                case EmBaudRate.BaudRate19200:
                    Alabel522Text = Properties.Resources.BaudRate19200bps;
                    break;

                case EmBaudRate.BaudRate38400:
                    Alabel522Text = Properties.Resources.BaudRate38400bps;
                    break;

                case EmBaudRate.BaudRate57600:
                    Alabel522Text = Properties.Resources.BaudRate57600bps;
                    break;

                case EmBaudRate.BaudRate115200:
                    Alabel522Text = Properties.Resources.BaudRate115200bps;
                    break;

                case EmBaudRate.BaudRate230400:
                    Alabel522Text = Properties.Resources.BaudRate230400bps;
                    break;

                case EmBaudRate.BaudRate460800:
                    Alabel522Text = Properties.Resources.BaudRate460800bps;
                    break;

                case EmBaudRate.BaudRate921600:
                    Alabel522Text = Properties.Resources.BaudRate921600bps;
                    break;
            }

            //Alabel523Text
            Alabel523Text = string.Format("0x{0:X2}", SysPm.rap.wAnt0Addr);

            //Alabel524Text
            if (SysPm.rap.wAnt0OffAddr < 0) {
                // A negative offset is printed as a minus sign plus the hex of its magnitude, e.g.
                // -16 gives -0x0010. The mask keeps only the low 16 bits of that magnitude.
                Alabel524Text = "-" + string.Format("0x{0:X4}", (SysPm.rap.wAnt0OffAddr * -1) & 0xFFFF);
            } else {
                // A non-negative offset is printed with at least four hex digits, e.g. 4660 gives
                // 0x1234. Larger values lose the bits above the low 16.
                Alabel524Text = string.Format("0x{0:X4}", (SysPm.rap.wAnt0OffAddr & 0xFFFF));
            }

            //Alabel525Text
            Alabel525Text = string.Format("0x{0:X2}", SysPm.rap.wAnt1Addr);

            //Alabel526Text
            if (SysPm.rap.wAnt1OffAddr < 0) {
                // Port 1 uses the same offset rules. The start address above is printed with at
                // least two hex digits, e.g. 10 gives 0x0A.
                Alabel526Text = "-" + string.Format("0x{0:X4}", (SysPm.rap.wAnt1OffAddr * -1) & 0xFFFF);
            } else {
                Alabel526Text = string.Format("0x{0:X4}", (SysPm.rap.wAnt1OffAddr & 0xFFFF));
            }
        }

        //  ホスト通信設定タブ指定参照
        private void Update_Host_Labels() {
            //Hlabel51Text
            EmDataBits EmDataBits_t = SysPm.rap.wDataBits232c;
            // Fills the host communication and other-setting texts from SysPm.rap. Like the
            // antenna method, it does not check the connection.
            switch (EmDataBits_t) {
                case EmDataBits.DataBits7:
                    Hlabel51Text = Properties.Resources.DataBits7;
                    break;

                case EmDataBits.DataBits8:
                    Hlabel51Text = Properties.Resources.DataBits8;
                    break;
            }

            //Hlabel52Text
            Parity Parity_t = SysPm.rap.wParity232c;
            // Host parity maps None to the NoParity text and handles only None, Even and Odd.
            switch (Parity_t) {
                case Parity.None:
                    Hlabel52Text = Properties.Resources.NoParity;
                    break;

                case Parity.Even:
                    Hlabel52Text = Properties.Resources.EvenParity;
                    break;

                case Parity.Odd:
                    Hlabel52Text = Properties.Resources.OddParity;
                    break;
            }

            //Hlabel53Text
            StopBits stopBits_t = SysPm.rap.wStopBits232c;
            switch (stopBits_t) {
                case StopBits.One:
                    Hlabel53Text = Properties.Resources.DataLength1Bit;
                    break;

                case StopBits.Two:
                    Hlabel53Text = Properties.Resources.DataLength2Bits;
                    break;
            }

            //Hlabel54Text
            switch (SysPm.rap.wBaudRate232c) {
                case EmBaudRate.BaudRate300:
                    Hlabel54Text = Properties.Resources.BaudRate300bps;
                    break;

                case EmBaudRate.BaudRate600:
                    Hlabel54Text = Properties.Resources.BaudRate600bps;
                    break;

                case EmBaudRate.BaudRate1200:
                    Hlabel54Text = Properties.Resources.BaudRate1200bps;
                    break;

                case EmBaudRate.BaudRate2400:
                    Hlabel54Text = Properties.Resources.BaudRate2400bps;
                    break;

                case EmBaudRate.BaudRate4800:
                    Hlabel54Text = Properties.Resources.BaudRate4800bps;
                    break;

                case EmBaudRate.BaudRate9600:
                    Hlabel54Text = Properties.Resources.BaudRate9600bps;
                    break;

                case EmBaudRate.BaudRate19200:
                    Hlabel54Text = Properties.Resources.BaudRate19200bps;
                    break;

                case EmBaudRate.BaudRate38400:
                    Hlabel54Text = Properties.Resources.BaudRate38400bps;
                    break;

                case EmBaudRate.BaudRate57600:
                    Hlabel54Text = Properties.Resources.BaudRate57600bps;
                    break;

                case EmBaudRate.BaudRate115200:
                    Hlabel54Text = Properties.Resources.BaudRate115200bps;
                    break;

                case EmBaudRate.BaudRate230400:
                    Hlabel54Text = Properties.Resources.BaudRate230400bps;
                    break;

                case EmBaudRate.BaudRate460800:
                    Hlabel54Text = Properties.Resources.BaudRate460800bps;
                    break;

                case EmBaudRate.BaudRate921600:
                    Hlabel54Text = Properties.Resources.BaudRate921600bps;
                    break;
            }

            //Hlabel55Text
            Handshake Handshake_t = SysPm.rap.wHandshake232c;
            // Only None and RequestToSend are mapped, shown as the nothing and hardware texts.
            // XOnXOff and RequestToSendXOnXOff keep the previous text.
            switch (Handshake_t) {
                case Handshake.None:
                    Hlabel55Text = Properties.Resources.Nothing;
                    break;

                case Handshake.RequestToSend:
                    Hlabel55Text = Properties.Resources.Hardware;
                    break;
            }

            //Hlabel56Text
            EmDataBits_t = SysPm.rap.wDataBits422;
            switch (EmDataBits_t) {
                case EmDataBits.DataBits7:
                    Hlabel56Text = Properties.Resources.DataBits7;
                    break;

                case EmDataBits.DataBits8:
                    Hlabel56Text = Properties.Resources.DataBits8;
                    break;
            }

            //Hlabel57Text
            Parity_t = SysPm.rap.wParity422;
            switch (Parity_t) {
                case Parity.None:
                    Hlabel57Text = Properties.Resources.NoParity;
                    break;

                case Parity.Even:
                    Hlabel57Text = Properties.Resources.EvenParity;
                    break;

                case Parity.Odd:
                    Hlabel57Text = Properties.Resources.OddParity;
                    break;
            }

            //Hlabel58Text
            stopBits_t = SysPm.rap.wStopBits422;
            switch (stopBits_t) {
                case StopBits.One:
                    Hlabel58Text = Properties.Resources.DataLength1Bit;
                    break;

                case StopBits.Two:
                    Hlabel58Text = Properties.Resources.DataLength2Bits;
                    break;
            }

            //Hlabel59Text
            Hlabel59Text = SysPm.rap.wStationNo.ToString("X");

            //Hlabel510Text
            switch (SysPm.rap.wBaudRate422) {
                // The RS-422 local number above is upper-case hex without a prefix, e.g. 31 gives
                // 1F. The rate mapping below matches the RS-232C one.
                case EmBaudRate.BaudRate300:
                    Hlabel510Text = Properties.Resources.BaudRate300bps;
                    break;

                case EmBaudRate.BaudRate600:
                    Hlabel510Text = Properties.Resources.BaudRate600bps;
                    break;

                case EmBaudRate.BaudRate1200:
                    Hlabel510Text = Properties.Resources.BaudRate1200bps;
                    break;

                case EmBaudRate.BaudRate2400:
                    Hlabel510Text = Properties.Resources.BaudRate2400bps;
                    break;

                case EmBaudRate.BaudRate4800:
                    Hlabel510Text = Properties.Resources.BaudRate4800bps;
                    break;

                case EmBaudRate.BaudRate9600:
                    Hlabel510Text = Properties.Resources.BaudRate9600bps;
                    break;

                case EmBaudRate.BaudRate19200:
                    Hlabel510Text = Properties.Resources.BaudRate19200bps;
                    break;

                case EmBaudRate.BaudRate38400:
                    Hlabel510Text = Properties.Resources.BaudRate38400bps;
                    break;

                case EmBaudRate.BaudRate57600:
                    Hlabel510Text = Properties.Resources.BaudRate57600bps;
                    break;

                case EmBaudRate.BaudRate115200:
                    Hlabel510Text = Properties.Resources.BaudRate115200bps;
                    break;

                case EmBaudRate.BaudRate230400:
                    Hlabel510Text = Properties.Resources.BaudRate230400bps;
                    break;

                case EmBaudRate.BaudRate460800:
                    Hlabel510Text = Properties.Resources.BaudRate460800bps;
                    break;

                case EmBaudRate.BaudRate921600:
                    Hlabel510Text = Properties.Resources.BaudRate921600bps;
                    break;
            }

            //Hlabel511Text
            switch (SysPm.rap.wWires422) {
                // Two-wire and four-wire RS-422 are the only mapped cases.
                case Em422Wires.TwoWire:
                    Hlabel511Text = Properties.Resources.TwoWire;
                    break;

                case Em422Wires.FourWire:
                    Hlabel511Text = Properties.Resources.FourWire;
                    break;
            }

            //Hlabel512Text
            switch (SysPm.rap.wTR422) {
                // NotTerminated reuses the Nothing text, and Terminated uses the Available text.
                case EmTerminationResistance.NotTerminated:
                    Hlabel512Text = Properties.Resources.Nothing;
                    break;

                case EmTerminationResistance.Terminated:
                    Hlabel512Text = Properties.Resources.Available;
                    break;
            }

            //Hlabel513Text
            if (SysPm.rap.wbIPv4Enable == true) {
                // Each enable flag maps to the Enabled or Disabled text. The IPv4 address, mask
                // and gateway below are copied as text without any checks.
                Hlabel513Text = Properties.Resources.Enabled;
            } else {
                Hlabel513Text = Properties.Resources.Disabled;
            }

            //Hlabel514Text
            Hlabel514Text = SysPm.rap.wIPv4Address;

            //Hlabel515Text
            Hlabel515Text = SysPm.rap.wIPv4Subnet;

            //Hlabel516Text
            Hlabel516Text = SysPm.rap.wIPv4DefaultGateWay;

            //Hlabel517Text
            if (SysPm.rap.wbIPv6Enable == true) {
                // IPv6 uses two flags, one for the address family and one for RA. The prefix
                // length is printed in decimal.
                Hlabel517Text = Properties.Resources.Enabled;
            } else {
                Hlabel517Text = Properties.Resources.Disabled;
            }

            //Hlabel518Text
            if (SysPm.rap.wbIPv6RAEnable == true) {
                Hlabel518Text = Properties.Resources.Enabled;
            } else {
                Hlabel518Text = Properties.Resources.Disabled;
            }

            //Hlabel519Text
            Hlabel519Text = SysPm.rap.wIPv6Address;

            //Hlabel520Text
            Hlabel520Text = Convert.ToString(SysPm.rap.wIPv6PrefixLength);

            //Hlabel521Text
            Hlabel521Text = SysPm.rap.wIPv6DefaultGateway;

            //Hlabel522Text
            if (SysPm.rap.wbIPPort2020 == true) {
                // The Port2020 and Port2021 flags fill the rows labelled as Ethernet port 0 and
                // port 1 in writeData.
                Hlabel522Text = Properties.Resources.Enabled;
            } else {
                Hlabel522Text = Properties.Resources.Disabled;
            }

            //Hlabel523Text
            if (SysPm.rap.wbIPPort2021 == true) {
                Hlabel523Text = Properties.Resources.Enabled;
            } else {
                Hlabel523Text = Properties.Resources.Disabled;
            }

            //Hlabel524Text
            if (SysPm.rap.wbPasswordEnabled == true) {
                // With a password enabled, an riPWLength of 1 counts as complete and any other
                // value as incomplete. With no password enabled, the row also reads complete.
                if (SysPm.rap.riPWLength == 1) {
                    Hlabel524Text = Properties.Resources.PasswordCompleted;
                } else {
                    Hlabel524Text = Properties.Resources.PasswordIncomplete;
                }
            } else {
                Hlabel524Text = Properties.Resources.PasswordCompleted;
            }

            //Hlabel525Text
            if (SysPm.rap.wCommandByteTimeout == 0) {
                // A command byte timeout of zero shows as disabled. Any non-zero value shows as
                // enabled, and the timeout value itself is not written.
                Hlabel525Text = Properties.Resources.Disabled;
            } else {
                Hlabel525Text = Properties.Resources.Enabled;
            }

            //Hlabel526Text
            if (SysPm.rap.wbTrg0Active == true) {
                // The two trigger inputs and the RUN output each map their bool directly to the
                // Enabled or Disabled text.
                Hlabel526Text = Properties.Resources.Enabled;
            } else {
                Hlabel526Text = Properties.Resources.Disabled;
            }

            //Hlabel527Text
            if (SysPm.rap.wbTrg1Active == true) {
                Hlabel527Text = Properties.Resources.Enabled;
            } else {
                Hlabel527Text = Properties.Resources.Disabled;
            }

            //Hlabel528Text
            if (SysPm.rap.wbRunActive == true) {
                Hlabel528Text = Properties.Resources.Enabled;
            } else {
                Hlabel528Text = Properties.Resources.Disabled;
            }
        }

		#endregion 機能呼び出し
    }
}
