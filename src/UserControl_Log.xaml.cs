/*
 * Shows the device's event log in a filterable, read-only grid. Rows come either from a log file
 * on disk or from records read off the connected device, and can be written back out in the same
 * file layout or as Shift-JIS CSV. Both sources go through Json_Analysys, a one-line-at-a-time
 * parser that appends rows to the static List_items. File loading walks it through the header
 * stages first, while device reading feeds each decoded record straight into the row stage.
 * update_list then copies the rows that pass the kind, level and time-span settings held in
 * SysPm.rap into List_items_Filter and binds that list to the grid. Device traffic reports failure
 * through the shared static b_ComError, which callers check after awaiting Access_Controller.
 */
using DS60MUComm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DS60MUApp;

namespace DS60MUApp
{
    /// <summary>
    /// Log.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_Log : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Earliest parseable row time found by the last update_list over a non-empty List_items.
        /// It is reset to DateTime.MaxValue first, so it stays above Dt_FilterMax when no row time
        /// parses, and buttonFilter_Click uses that to skip seeding the span.
        /// </summary>
        private DateTime Dt_FilterMin;
        /// <summary>
        /// Latest parseable row time found by the same pass. It is reset to DateTime.MinValue, the
        /// counterpart of Dt_FilterMin.
        /// </summary>
        private DateTime Dt_FilterMax;
        public UserControl_Log()
        {
            InitializeComponent();
            // Filtering stays off until update_list finds at least one row, because the span
            // defaults depend on rows having been read.
            buttonFilter.IsEnabled = false;
            // Rows only change through loading, device reading and filtering, so the grid does not
            // accept edits.
            dataGridLog.IsReadOnly = true;
        }

        #region 変数定義
        // <summary>
        // 取得したログを格納するリスト
        // </summary>
        static List<DataGridItems> List_items = new List<DataGridItems> { };
        // <summary>
        // ファイル読込処理がjsonファイル処理に正しく入っていたかのフラグ
        // </summary>
        static bool b_JsonFile = false;
        // <summary>
        // 通信エラーが発生したかどうかのフラグ
        // </summary>
        public static bool b_ComError = false;
        // <summary>
        // セーブする際にベースとなる情報
        // </summary>
        public static string str_SaveVertionNum = "";
        /// <summary>
        /// フィルタ後の表示用リスト
        /// </summary>
        private List<DataGridItems> List_items_Filter = new List<DataGridItems> { };
        /// <summary>
        /// 最後に読み込んだファイル名
        /// </summary>
        private String Last_File_name = "";
        /// <summary>
        /// 解析結果の列挙型
        /// </summary>
        private enum EmJson
        {
            /// <summary>
            /// A row was parsed and appended to List_items. Callers count these to number the next
            /// row.
            /// </summary>
            NextLine = 0,
            /// <summary>
            /// The marker of the current stage was found. Callers advance their stage counter by
            /// one.
            /// </summary>
            NextStage,
            /// <summary>
            /// Callers reset their stage counter to SStart when they see this value.
            /// </summary>
            ClearStage,
            /// <summary>
            /// The line is ignored and the stage stays the same, for example blank lines,
            /// separators or unknown keys.
            /// </summary>
            NoAction,
            /// <summary>
            /// Reading stops here. Whether the result counts as a valid log is decided by
            /// b_JsonFile, not by this value.
            /// </summary>
            Finish,
        }
        /// <summary>
        /// 表示用データの現在位置を表す列挙型
        /// </summary>
        private enum EmStage
        {
            /// <summary>
            /// Expected order of a file: the opening brace, then the log key, then the machine-name
            /// element, then the version element, then one row per line.
            /// </summary>
            SStart = 0,
            SLog,
            SMachie,
            SVersion,
            /// <summary>
            /// Callers reach SMain by incrementing from SVersion, so this value has to stay exactly
            /// one above SVersion.
            /// </summary>
            SMain = 4,
        }
        /// <summary>
        /// Names pre-filled in the JSON and CSV save dialogs.
        /// </summary>
        private string default_log_filename_json = "DS-60MU_log.json";
        private string default_log_filename_csv = "DS-60MU_log.csv";
        #endregion

        /// <summary>
        /// 分以下を切り上げて次の正時にする処理。
        /// 例）2025-12-02 2:34 -> 2025-12-02 3:00
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        internal static DateTime CeilHour(DateTime dt)
        {
            // 既に分以下が 0 なら何もしない
            if (dt.Minute == 0 && dt.Second == 0 && dt.Millisecond == 0)
                return dt;

            // 分以下を切り捨てて1時間進める
            return new DateTime(
                dt.Year,
                dt.Month,
                dt.Day,
                dt.Hour,
                0, 0,
                dt.Kind
            ).AddHours(1);
        }

        /// <summary>
        /// Read and Clear need a live connection, so they follow SysPm.bConnected each time the
        /// control is loaded. The file buttons are left as they are.
        /// </summary>
        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (SysPm.bConnected == false)
            {
                // 非接続の時
                buttonRead.IsEnabled = false;
                buttonClear.IsEnabled = false;
            }
            else
            {
                // 接続中の時
                buttonRead.IsEnabled = true;
                buttonClear.IsEnabled = true;
            }
        }

        private void buttonFilter_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is owned by the main window so it stays in front of it while modal.
            WindowsLogFilter win = new WindowsLogFilter();
            win.Owner = SysPm.mainWin;
            // Each check box starts from the matching kind flag in SysPm.rap. A flag that is off
            // hides rows of that kind in update_list.
            win.checkBox1x1.IsChecked = SysPm.rap.kind_power;
            win.checkBox1x2.IsChecked = SysPm.rap.kind_selfdiag;
            win.checkBox2x1.IsChecked = SysPm.rap.kind_command;
            win.checkBox2x2.IsChecked = SysPm.rap.kind_232C;
            win.checkBox3x1.IsChecked = SysPm.rap.kind_422;
            win.checkBox3x2.IsChecked = SysPm.rap.kind_ether;
            win.checkBox4x1.IsChecked = SysPm.rap.kind_USB;
            win.checkBox4x2.IsChecked = SysPm.rap.kind_DS60MU;
            win.checkBoxSetTime.IsChecked = SysPm.rap.date_SPAN;
            // If no span has been stored yet, it is seeded with the time range of the loaded log,
            // which update_list computes. When no row has a readable time nothing is seeded and
            // the dialog shows its defaults.
            if ((SysPm.rap.lstartDateTime == null || SysPm.rap.lendDateTime == null) && Dt_FilterMin <= Dt_FilterMax)
            {
                SysPm.rap.lstartDateTime = Dt_FilterMin;
                SysPm.rap.lendDateTime = Dt_FilterMax;
            }
            // The start hour is truncated and the end is rounded up with CeilHour, so the shown
            // span covers both ends. For example, start 09:40 gives hour index 9; end 14:20 gives
            // 15:00 and index 15; end 23:30 on the 2nd becomes 00:00 on the 3rd, so the end picker
            // moves to the next day with index 0.
            if (SysPm.rap.date_SPAN == true)
            {
                win.StartDatePicker.SelectedDate = SysPm.rap.startDateTime.Value.Date;
                win.EndDatePicker.SelectedDate = CeilHour(SysPm.rap.endDateTime.Value).Date;
                win.StartTimeComboBox.SelectedIndex = SysPm.rap.startDateTime.Value.Hour;
                win.EndTimeComboBox.SelectedIndex = CeilHour(SysPm.rap.endDateTime.Value).Hour;
            }
            win.checkBox1.IsChecked = SysPm.rap.level_notice;
            win.checkBox2.IsChecked = SysPm.rap.level_worning;
            win.checkBox3.IsChecked = SysPm.rap.level_abnormal;
            {
                // ShowDialog blocks until the dialog closes. Only an OK result (true) copies the
                // settings back and refilters; cancelling leaves SysPm.rap and the grid unchanged.
                bool? dialogResult = win.ShowDialog();
                if (dialogResult == true)
                {
                    // Only the check box states are copied back here. update_list reads the span
                    // bounds from SysPm.rap directly.
                    SysPm.rap.kind_power = (bool)win.checkBox1x1.IsChecked;
                    SysPm.rap.kind_selfdiag = (bool)win.checkBox1x2.IsChecked;
                    SysPm.rap.kind_command = (bool)win.checkBox2x1.IsChecked;
                    SysPm.rap.kind_232C = (bool)win.checkBox2x2.IsChecked;
                    SysPm.rap.kind_422 = (bool)win.checkBox3x1.IsChecked;
                    SysPm.rap.kind_ether = (bool)win.checkBox3x2.IsChecked;
                    SysPm.rap.kind_USB = (bool)win.checkBox4x1.IsChecked;
                    SysPm.rap.kind_DS60MU = (bool)win.checkBox4x2.IsChecked;
                    SysPm.rap.date_SPAN = (bool)win.checkBoxSetTime.IsChecked;
                    SysPm.rap.level_notice = (bool)win.checkBox1.IsChecked;
                    SysPm.rap.level_worning = (bool)win.checkBox2.IsChecked;
                    SysPm.rap.level_abnormal = (bool)win.checkBox3.IsChecked;

                    // Rebuilds the visible rows from the full List_items with the new settings.
                    update_list();
                }
            }
        }

        private void buttonOpen_Click(object sender, RoutedEventArgs e)
        {
            // Stays empty unless a file is chosen, and an empty name leads to the no-log-file
            // message below.
            string str_LogFile_Name = "";
            {
                Microsoft.Win32.OpenFileDialog APP_LoadLogFile = new Microsoft.Win32.OpenFileDialog();
                APP_LoadLogFile.Filter = "jsonファイル (*.json)|*.json|全てのファイル (*.*)|*.*";
                // Starts in the folder used last if it still exists, otherwise in the default
                // folder.
                string sDir = SysPm.LastSelectDirectory;
                if (Directory.Exists(sDir))
                {
                    APP_LoadLogFile.InitialDirectory = sDir;
                }
                else
                {
                    APP_LoadLogFile.InitialDirectory = SysPm.DefaultDirectory;
                }
                {
                    bool? dialogResult = APP_LoadLogFile.ShowDialog();
                    if (dialogResult == true)
                    {
                        str_LogFile_Name = APP_LoadLogFile.FileName;
                        // Remembers the chosen folder for the next open dialog.
                        SysPm.LastSelectDirectory = Path.GetDirectoryName(str_LogFile_Name);
                    }
                    else
                    {
                        // キャンセルされた
                        return;
                    }
                }
                // Paths over 255 characters are dropped, which ends in the no-log-file message
                // below. InitialDirectory is reset on this dialog object only; the dialog is not
                // shown again.
                if (str_LogFile_Name.Length > 255)
                {
                    //　初期に選んだフォルダで処理再実行して
                    APP_LoadLogFile.InitialDirectory = SysPm.DefaultDirectory;
                    str_LogFile_Name = "";
                }
                if (!string.IsNullOrEmpty(str_LogFile_Name))
                {
                    // Log_File_Load runs only for an existing file, and b_JsonFile, which the next
                    // check reads, is set inside it.
                    if (File.Exists(str_LogFile_Name) == true)
                    {
                        Log_File_Load(str_LogFile_Name);
                        Last_File_name = str_LogFile_Name;
                    }
                    // True means the parser reached the log key, or reached a row whose fields all
                    // had correctly quoted keys and values, and no later step marked the file as
                    // invalid.
                    if (b_JsonFile == true)
                    {
                        update_list();
                    }
                    else
                    {
                        // The grid is still refreshed so it matches whatever List_items holds
                        // after the failed load.
                        cMessageBox.Show(DS60MUApp.Properties.Resources.ErrMess_NoLogFile, DS60MUApp.Properties.Resources.Error);
                        // 新規でファイルなし状態に更新
                        update_list();
                    }
                }
                else
                {
                    cMessageBox.Show(DS60MUApp.Properties.Resources.ErrMess_NoLogFile, DS60MUApp.Properties.Resources.Error);
                }
            }
        }
        /// <summary>
        /// Reads a .json file line by line and passes each line to Json_Analysys along with the
        /// current stage and row count. The stage advances on NextStage and reading stops on
        /// Finish. The outcome is left in List_items and b_JsonFile for buttonOpen_Click. Any other
        /// extension reads nothing and leaves b_JsonFile false.
        /// </summary>
        private void Log_File_Load(string load_file_name)
        {
            string aa_line = "";
            string str_Ext = Path.GetExtension(load_file_name);
            int i_stage;
            int iSts = 0;
            // Cleared first so that any early exit, including an unsupported extension, reports
            // the file as unusable.
            b_JsonFile = false; // これがfalseならサポートファイルではないけど
            int i_DataCnt = 0;
            try
            {
                if (str_Ext.ToUpper() == ".JSON")
                {
                    using (StreamReader sr = new StreamReader(load_file_name))
                    {
                        // Each file starts by looking for its opening brace.
                        i_stage = 0;
                        while (sr.EndOfStream == false)
                        {
                            aa_line = sr.ReadLine();
                            // i_DataCnt is the number of rows parsed so far, so it becomes the new
                            // row's Cnt. For example, the third row gets "00002".
                            iSts = Json_Analysys(aa_line, i_DataCnt, i_stage);
                            {
                                if (iSts == (int)EmJson.NextLine)
                                {
                                    i_DataCnt++;
                                }
                                if (iSts == (int)EmJson.NextStage)
                                {
                                    // The old rows are cleared only when the log key is found, so
                                    // List_items is replaced only once the file is recognised.
                                    if (i_stage == (int)EmStage.SLog)
                                    {
                                        List_items.Clear();
                                    }
                                    i_stage++;
                                }
                                if (iSts == (int)EmJson.ClearStage)
                                {
                                    i_stage = 0;
                                }
                                if (iSts == (int)EmJson.Finish)
                                {
                                    break;
                                }
                            }
                        }
                        // Finish is the normal end. Running out of lines without it, for example a
                        // file cut off before its closing bracket, goes to the else branch and
                        // discards the rows.
                        if (iSts == (int)EmJson.Finish)
                        {
                            // 正規の終わり方
                            if (b_JsonFile == false)
                            {
                                // ファイルの名前ではサポートファイルだけど、jsonファイルのフォーマットが違った場合はここに入る
                                List_items.Clear();
                            }
                        }
                        else
                        {
                            // 不正な終わり方
                            b_JsonFile = false;
                            // Any rows parsed before the file ended are dropped, so a cut-off file
                            // shows no rows.
                            List_items.Clear();
                        }
                    }
                }
            }
            catch
            {
                // ファイル読込に失敗した場合
                SysPm.log.WriteLine("D,File Open Error.");
            }
        }
        /// <summary>
        /// Parses one line according to i_stage and returns an EmJson value as an int. It records
        /// results through static state: b_JsonFile, str_SaveVertionNum, and rows appended to
        /// List_items. It is static so that both the file loader and the static device reader can
        /// call it; the device reader calls it only at SMain.
        /// </summary>
        private static int Json_Analysys(string str_data, int i_DataCnt, int i_stage)
        {
            string text;
            string str_Type, str_DateTime, str_Level, str_Count, str_Content, str_InOut, str_interface;
            string aa;
            int ii_Count;
            string str_Cnt;

            // Blank lines fall through to NoAction at the end of the method.
            if (str_data.Length > 0)
            {
                text = str_data.Trim();
                // A literal backslash-n in the text becomes a real newline. Both save methods turn
                // newlines back into backslash-n, so multi-line content stays on one line in the
                // file.
                text = text.Replace("\\n", "\n");
                if (i_stage == (int)EmStage.SStart)
                {
                    // A closing brace before any opening brace means the file has no object.
                    // b_JsonFile is still false here, so the loader clears the rows.
                    if (text == "}")
                    {
                        SysPm.log.WriteLine("D,Find } befor {");
                        return (int)EmJson.Finish;
                    }
                    else if (text == "{")
                    {
                        return (int)EmJson.NextStage;
                    }
                    else
                    {
                        return (int)EmJson.NoAction;
                    }
                }
                else if (i_stage == (int)EmStage.SLog)
                {
                    if (text == "}")
                    {
                        SysPm.log.WriteLine("D,Find } befor log");
                        return (int)EmJson.Finish;
                    }
                    else if (text.Split(':')[0].Replace("\"", "").ToUpper() == "LOG")
                    {
                        b_JsonFile = true;
                        return (int)EmJson.NextStage;
                    }
                    else
                    {
                        return (int)EmJson.NoAction;
                    }
                }
                else if (i_stage == (int)EmStage.SMachie)
                {
                    string[] collum;
                    // Closing the object or array before the machine-name element means the file
                    // is not a valid log.
                    if (text == "}" || text == "]")
                    {
                        SysPm.log.WriteLine("D,Find } befor MachineName");
                        b_JsonFile = false;
                        return (int)EmJson.Finish;
                    }
                    else if (text == ",")
                    {
                        return (int)EmJson.NoAction;
                    }
                    else
                    {
                        // For example, `{"MachineName": "X"}` loses its braces and splits into
                        // `"MachineName"` and ` "X"`. Fewer than two pieces means the line has no
                        // colon and is skipped.
                        aa = text.Replace("{", "").Replace("}", "");
                        int i_cnt = 0;
                        collum = aa.Split(':');
                        foreach (string tmp in collum)
                        {
                            i_cnt++;
                        }
                        if (i_cnt > 1)
                        {
                            if (collum[0].Contains("MachineName"))
                            {
                                // This is a containment test on the raw value piece, quotes
                                // included, not an exact match.
                                if (collum[1].Contains("DS-60MU"))
                                {
                                    return (int)EmJson.NextStage;
                                }
                                else
                                {
                                    // ファイルの名前ではサポートファイルだけど、jsonファイルのフォーマットが違った場合はここに入る
                                    SysPm.log.WriteLine("D,MachineName NG");
                                    b_JsonFile = false;
                                    return (int)EmJson.Finish;
                                }
                            }
                            else
                            {
                                return (int)EmJson.NoAction;
                            }
                        }
                        else
                        {
                            return (int)EmJson.NoAction;
                        }
                    }
                }
                else if (i_stage == (int)EmStage.SVersion)
                {
                    string[] collum;
                    // Closing before the version element is treated as an invalid file, in the
                    // same way as the machine-name stage.
                    if (text == "}" || text == "]")
                    {
                        SysPm.log.WriteLine("D,Find } befor VersionNum");
                        b_JsonFile = false;
                        return (int)EmJson.Finish;
                    }
                    else if (text == ",")
                    {
                        return (int)EmJson.NoAction;
                    }
                    else
                    {
                        aa = text.Replace("{", "").Replace("}", "");
                        int i_cnt = 0;
                        collum = aa.Split(':');
                        foreach (string tmp in collum)
                        {
                            i_cnt++;
                        }
                        if (i_cnt > 1)
                        {
                            if (collum[0].Contains("VersionNum"))
                            {
                                // Only the piece after the first colon is kept, with its quotes
                                // removed. It is later written back by Log_Save.
                                str_SaveVertionNum = collum[1].Replace("\"", "");
                                return (int)EmJson.NextStage;
                            }
                            else
                            {
                                return (int)EmJson.NoAction;
                            }
                        }
                        else
                        {
                            return (int)EmJson.NoAction;
                        }
                    }
                }
                else if (i_stage == (int)EmStage.SMain)
                {
                    str_Type = "";
                    str_DateTime = "";
                    str_Level = "";
                    str_Count = "";
                    str_Content = "";
                    str_InOut = "";
                    str_interface = "";
                    ii_Count = 0;

                    // Closing after the rows is the normal end. b_JsonFile keeps the true value
                    // set at the log key.
                    if (text == "}" || text == "]")
                    {
                        return (int)EmJson.Finish;
                    }
                    else if (text == ",")
                    {
                        return (int)EmJson.NoAction;
                    }
                    else
                    {
                        // Each row is one line: braces are removed and the line is split on commas
                        // into key:value pairs. A line with a single pair counts as one piece and
                        // is ignored.
                        aa = text.Replace("{", "").Replace("}", "");
                        int i_cnt = 0;
                        string[] collum = aa.Split(',');
                        foreach (string tmp in collum)
                        {
                            i_cnt++;
                        }
                        if (i_cnt > 1)
                        {
                            for (int jj = 0; jj < i_cnt; jj++)
                            {
                                int i_collumcnt = 0;
                                // The value is rebuilt from every piece after the first colon. For
                                // example, `"time": "2025-12-02 02:34:56"` splits into four pieces
                                // and is rejoined as ` "2025-12-02 02:34:56"`.
                                string[] collumval = collum[jj].Split(':');
                                foreach (string tmp in collumval)
                                {
                                    i_collumcnt++;
                                }

                                if (i_collumcnt >= 2)
                                {
                                    string str_Val = collumval[1];
                                    if (i_collumcnt > 2)
                                    {
                                        for (int j = 2; j < i_collumcnt; j++)
                                        {
                                            str_Val = str_Val + ":" + collumval[j];
                                        }
                                    }
                                    // A key or value without exactly two double quotes rejects the
                                    // whole file rather than just the row.
                                    if (collumval[0].Count(c => c == '"') != 2)
                                    {
                                        SysPm.log.WriteLine("D,incorrect KeyWord not enough \" = " + collumval[0]);
                                        b_JsonFile = false;
                                        return (int)EmJson.Finish;
                                    }
                                    if (str_Val.Count(c => c == '"') != 2)
                                    {
                                        SysPm.log.WriteLine("D,incorrect Data not enough \" = " + str_Val);
                                        b_JsonFile = false;
                                        return (int)EmJson.Finish;
                                    }
                                    collumval[0] = collumval[0].Replace("\"", "");
                                    str_Val = str_Val.Replace("\"", "");
                                    // Keys are matched case-insensitively with spaces removed, and
                                    // unknown keys are ignored. COMMAND and CONTENTS both fill the
                                    // content column, because Log_Save writes one or the other.
                                    switch (collumval[0].ToUpper().Replace(" ", ""))
                                    {
                                        case "KIND":
                                            str_Type = str_Val.Trim();
                                            break;
                                        case "TIME":
                                            str_DateTime = str_Val.Trim();
                                            break;
                                        case "LEVEL":
                                            str_Level = str_Val.Trim();
                                            break;
                                        case "COUNTER":
                                            str_Count = str_Val.Trim();
                                            if (str_Count.Length > 0)
                                            {
                                                // int.Parse throws on a non-numeric counter, and the
                                                // exception leaves Json_Analysys for its caller to
                                                // handle.
                                                ii_Count = int.Parse(str_Count);
                                            }
                                            break;
                                        case "COMMAND":
                                        case "CONTENTS":
                                            str_Content = str_Val.Trim();
                                            break;
                                        case "COMMAND_IO":
                                            str_InOut = str_Val.Trim();
                                            break;
                                        case "COMMAND_IF":
                                            str_interface = str_Val.Trim();
                                            break;
                                    }
                                }
                                else
                                {
                                    // A pair without a colon discards the whole line, including
                                    // any pairs already read.
                                    return (int)EmJson.NoAction;
                                }
                            }

                            // Zero-padded to five digits so that string ordering matches numeric
                            // ordering; 7 becomes "00007".
                            str_Cnt = string.Format("{0:00000}", i_DataCnt);

                            // Command rows whose fifth character is '%' carry an error code in the
                            // eighth and ninth characters. For example, a code of "12" turns the
                            // content into "[12]" plus its text from ErrCode2ErrString, then "|",
                            // then the original content.
                            if (str_Type == "コマンド" && str_Content.Length > 8 && str_Content.Substring(4, 1) == "%")
                            {
                                string ErrCode = str_Content.Substring(7, 2);

                                string ErrString = Communication.ErrCode2ErrString(ErrCode);

                                str_Content = "[" + ErrCode + "]" + ErrString + "|" + str_Content;
                            }

                            // Any completed row marks the data as valid, which the device reader
                            // relies on, since it never passes through the log-key stage.
                            b_JsonFile = true;
                            List_items.Add(new DataGridItems(str_Cnt, str_Type, str_DateTime, str_Level, ii_Count, str_Content, str_InOut, str_interface));
                            // データを取れたときの動作
                            return (int)EmJson.NextLine;
                        }
                        else
                        {
                            return (int)EmJson.NoAction;
                        }
                    }
                }
            }
            // Reached only for empty lines, because every non-empty path returns earlier.
            return (int)EmJson.NoAction;
        }
        /// <summary>
        /// Saves the whole of List_items, not just the filtered rows, in the layout that
        /// Log_File_Load reads.
        /// </summary>
        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            string str_LogFile_Name = "";
            // ファイルセーブダイアログ
            {
                Microsoft.Win32.SaveFileDialog APP_SaveLogFile = new Microsoft.Win32.SaveFileDialog();
                APP_SaveLogFile.Filter = "jsonファイル (*.json)|*.json|全てのファイル (*.*)|*.*";
                APP_SaveLogFile.FileName = default_log_filename_json;
                string sDir = SysPm.LastSaveDirectory;
                if (Directory.Exists(sDir))
                {
                    APP_SaveLogFile.InitialDirectory = sDir;
                }
                else
                {
                    APP_SaveLogFile.InitialDirectory = SysPm.DefaultDirectory;
                }
                {
                    bool? dialogResult = APP_SaveLogFile.ShowDialog();
                    if (dialogResult == true)
                    {
                        str_LogFile_Name = APP_SaveLogFile.FileName;
                        SysPm.LastSaveDirectory = Path.GetDirectoryName(APP_SaveLogFile.FileName);
                    }
                }
                // Over-long paths are dropped, so nothing is written and no message is shown.
                if (str_LogFile_Name.Length > 255)
                {
                    //　初期に選んだフォルダで処理再実行して
                    APP_SaveLogFile.InitialDirectory = SysPm.DefaultDirectory;
                    str_LogFile_Name = "";
                }
                if (!string.IsNullOrEmpty(str_LogFile_Name))
                {
                    Log_Save(str_LogFile_Name);
                }
            }
        }

        /// <summary>
        /// Exports the whole of List_items, not just the filtered rows, as CSV.
        /// </summary>
        private void buttonCSV_Click(object sender, RoutedEventArgs e)
        {
            string str_LogFile_Name = "";
            // ファイルセーブダイアログ
            {
                Microsoft.Win32.SaveFileDialog APP_SaveLogFile = new Microsoft.Win32.SaveFileDialog();
                APP_SaveLogFile.Filter = "CSVファイル (*.CSV)|*.CSV|全てのファイル (*.*)|*.*";
                APP_SaveLogFile.FileName = default_log_filename_csv;
                string sDir = SysPm.LastSaveDirectory;
                if (Directory.Exists(sDir))
                {
                    APP_SaveLogFile.InitialDirectory = sDir;
                }
                else
                {
                    APP_SaveLogFile.InitialDirectory = SysPm.DefaultDirectory;
                }
                {
                    bool? dialogResult = APP_SaveLogFile.ShowDialog();
                    if (dialogResult == true)
                    {
                        str_LogFile_Name = APP_SaveLogFile.FileName;
                        // The check adds the dialog's starting folder length to the full chosen
                        // path. If the sum is over 249, an error is shown and nothing is written.
                        if (APP_SaveLogFile.InitialDirectory.Length + str_LogFile_Name.Length > 249)
                        {
                            cMessageBox.Show(DS60MUApp.Properties.Resources.ErrMess_FileWriteFale, DS60MUApp.Properties.Resources.Error);
                            APP_SaveLogFile.FileName = default_log_filename_csv;
                            APP_SaveLogFile.InitialDirectory = SysPm.DefaultDirectory;
                            str_LogFile_Name = "";
                            return;
                        }
                        SysPm.LastSaveDirectory = Path.GetDirectoryName(str_LogFile_Name);
                    }
                }
                if (!string.IsNullOrEmpty(str_LogFile_Name))
                {
                    Log_CSV_Save(str_LogFile_Name);
                }
            }
        }
        /// <summary>
        /// Writes a Shift-JIS file with a Japanese header row and then one comma-joined line per
        /// row in List_items order. The Cnt column is not exported.
        /// </summary>
        private void Log_CSV_Save(string CSV_file_name)
        {
            string str_result;
            try
            {
                System.IO.StreamWriter apFile = new StreamWriter(CSV_file_name, false, System.Text.Encoding.GetEncoding("shift_jis"));
                str_result = "種類,発生時刻,レベル,出力回数,内容,入出力,使用I/F";
                apFile.WriteLine(str_result);
                for (int ii = 0; ii < List_items.Count; ii++)
                {
                    str_result = List_items[ii].Type.ToString() + "," + List_items[ii].DateTime.ToString() + "," + List_items[ii].Level.ToString() + "," + List_items[ii].Counter.ToString() + "," + List_items[ii].Content.ToString() + "," + List_items[ii].InOut.ToString() + "," + List_items[ii].InterFace.ToString();
                    // Newlines become backslash-n so that each row stays on one CSV line.
                    if (str_result.Contains("\n"))
                    {
                        str_result = str_result.Replace("\n", "\\n");
                    }
                    apFile.WriteLine(str_result);
                }
                apFile.Close();
            }
            catch
            {
                // On any failure the partly written file is deleted so that no truncated export
                // remains. Delete errors are ignored, and the error message is shown either way.
                try
                {
                    string path = CSV_file_name;
                    if (!string.IsNullOrEmpty(CSV_file_name))
                    {
                        // ファイルを削除することで、中途半端なデータが残らないようにしておく
                        File.Delete(path);
                    }
                }
                catch { }
                cMessageBox.Show(DS60MUApp.Properties.Resources.ErrMess_FileWriteFale, DS60MUApp.Properties.Resources.Error);
            }
        }

        /// <summary>
        /// Writes the header and rows with every element on its own line, because the reader works
        /// one line at a time. Separators get their own lines too, and the reader ignores lone
        /// commas. The StreamWriter is created without an explicit encoding, unlike the Shift-JIS
        /// CSV.
        /// </summary>
        private void Log_Save(string CSV_file_name)
        {
            string str_result;
            try
            {
                System.IO.StreamWriter apFile = new StreamWriter(CSV_file_name);
                apFile.WriteLine("{");
                apFile.WriteLine("\t\"log\": [");
                // This element is what the machine-name stage checks when the file is read back.
                str_result = "\"MachineName\": \"DS-60MU\"";
                apFile.WriteLine("\t\t{" + str_result + "}");
                apFile.WriteLine("\t\t,");
                // Written from str_SaveVertionNum, which comes from the last loaded file or from
                // the last successful device read.
                str_result = "\"VersionNum\": \"" + str_SaveVertionNum + "\"";
                apFile.WriteLine("\t\t{" + str_result + "}");
                apFile.WriteLine("\t\t,");
                for (int ii = 0; ii < List_items.Count; ii++)
                {
                    str_result = "";
                    // Rows with an interface value use the command_if, command_io and command
                    // keys; other rows use contents. Both read back into the same content column.
                    if (List_items[ii].InterFace.Length > 0)
                    {
                        str_result = "\"kind\": \"" + List_items[ii].Type.ToString() + "\",\"time\": \"" + List_items[ii].DateTime.ToString() + "\",\"level\": \"" + List_items[ii].Level.ToString() + "\",\"counter\": \"" + List_items[ii].Counter.ToString() + "\",\"command_if\": \"" + List_items[ii].InterFace.ToString() + "\",\"command_io\": \"" + List_items[ii].InOut.ToString() + "\",\"command\": \"" + List_items[ii].Content.ToString() + "\"";
                    }
                    else
                    {
                        str_result = "\"kind\": \"" + List_items[ii].Type.ToString() + "\",\"time\": \"" + List_items[ii].DateTime.ToString() + "\",\"level\": \"" + List_items[ii].Level.ToString() + "\",\"counter\": \"" + List_items[ii].Counter.ToString() + "\",\"contents\": \"" + List_items[ii].Content.ToString() + "\"";
                    }
                    if (str_result.Contains("\n"))
                    {
                        str_result = str_result.Replace("\n", "\\n");
                    }
                    apFile.WriteLine("\t\t{" + str_result + "}");
                    // No separator follows the last row, so the closing bracket comes straight
                    // after it.
                    if (ii < List_items.Count - 1)
                    {
                        apFile.WriteLine("\t\t,");
                    }
                }
                apFile.WriteLine("\t]");
                apFile.WriteLine("}");
                apFile.Close();
            }
            catch
            {
                try
                {
                    string path = CSV_file_name;
                    if (!string.IsNullOrEmpty(CSV_file_name))
                    {
                        // ファイルを削除することで、中途半端なデータが残らないようにしておく
                        File.Delete(path);
                    }
                }
                catch { }
                cMessageBox.Show(DS60MUApp.Properties.Resources.ErrMess_FileWriteFale, DS60MUApp.Properties.Resources.Error);
            }
        }
        #region ログ表示用更新処理
        /// <summary>
        /// ログファイル情報を画面に表示する処理
        /// </summary>
        private void update_list()
        {
            // Rebuilds List_items_Filter from List_items using SysPm.rap, and recomputes the span
            // defaults while doing so.
            int ii;
            int i_length = List_items.Count;
            string str_Type, str_Level;
            bool b_result;
            // The filtered list is refilled from scratch on every call, so rows from an earlier
            // filter never remain.
            List_items_Filter.Clear();

            if (i_length > 0)
            {
                buttonFilter.IsEnabled = true;
                // The span defaults are set below to the earliest and latest times in the whole
                // list, not just the filtered rows. Rows whose time is not a date are left out of
                // these defaults and are not filtered by the span.
                Dt_FilterMin = DateTime.MaxValue;
                Dt_FilterMax = DateTime.MinValue;
            }
            else
            {
                buttonFilter.IsEnabled = false;
            }
            {
                for (ii = 0; ii < i_length; ii++)
                {
                    // Each row starts included, and any kind or level whose flag is off excludes
                    // it. There is no flag that forces a row back in.
                    b_result = true;
                    str_Type = List_items[ii].Type.ToString();
                    if (SysPm.rap.kind_power == false)
                    {
                        if (str_Type == "電源")
                        {
                            b_result = false;
                        }
                    }
                    if (SysPm.rap.kind_selfdiag == false)
                    {
                        if (str_Type == "自己診断")
                        {
                            b_result = false;
                        }
                    }
                    if (SysPm.rap.kind_command == false)
                    {
                        if (str_Type == "コマンド")
                        {
                            b_result = false;
                        }
                    }
                    if (SysPm.rap.kind_232C == false)
                    {
                        if (str_Type == "RS-232C")
                        {
                            b_result = false;
                        }
                    }
                    if (SysPm.rap.kind_422 == false)
                    {
                        if (str_Type == "RS-422")
                        {
                            b_result = false;
                        }
                    }
                    if (SysPm.rap.kind_ether == false)
                    {
                        if (str_Type == "イーサネット")
                        {
                            b_result = false;
                        }
                    }
                    if (SysPm.rap.kind_USB == false)
                    {
                        if (str_Type == "USB")
                        {
                            b_result = false;
                        }
                    }
                    if (SysPm.rap.kind_DS60MU == false)
                    {
                        if (str_Type == "DS-60MU設定用ソフトウェア")
                        {
                            b_result = false;
                        }
                    }
                    // Both spellings of the serial interface kinds are controlled by the same
                    // flags.
                    if (SysPm.rap.kind_232C == false)
                    {
                        if (str_Type == "RS232C")
                        {
                            b_result = false;
                        }
                    }
                    if (SysPm.rap.kind_422 == false)
                    {
                        if (str_Type == "RS422")
                        {
                            b_result = false;
                        }
                    }

                    // Rows whose level matches none of the three names are never hidden by the
                    // level flags.
                    str_Level = List_items[ii].Level.ToString();
                    if (SysPm.rap.level_notice == false)
                    {
                        if (str_Level == "通知")
                        {
                            b_result = false;
                        }
                    }
                    if (SysPm.rap.level_worning == false)
                    {
                        if (str_Level == "警告")
                        {
                            b_result = false;
                        }
                    }
                    if (SysPm.rap.level_abnormal == false)
                    {
                        if (str_Level == "異常")
                        {
                            b_result = false;
                        }
                    }
                    DateTime time;
                    // Rows with unparseable times pass or fail only on kind and level. They skip
                    // the span test and the min and max update.
                    if (!DateTime.TryParse(List_items[ii].DateTime.ToString(), out time))
                    {
                        if (b_result == true)
                        {
                            List_items_Filter.Add(List_items[ii]);
                        }
                        continue;
                    }
                    // The bounds are inclusive. If a bound is null, the lifted comparison is
                    // false, so that side excludes nothing.
                    if (SysPm.rap.date_SPAN)
                    {
                        if (time < SysPm.rap.startDateTime)
                        {
                            b_result = false;
                        }
                        if (time > SysPm.rap.endDateTime)
                        {
                            b_result = false;
                        }
                    }

                    // 表示範囲のデフォルト値計算（読み込んだログの最小・最大時刻）
                    if (time < Dt_FilterMin)
                    {
                        Dt_FilterMin = time;
                    }
                    if (time > Dt_FilterMax)
                    {
                        Dt_FilterMax = time;
                    }

                    if (b_result == true)
                    {
                        List_items_Filter.Add(List_items[ii]);
                    }
                }
            }
            // Clearing the source first makes the grid rebind, because the same List instance is
            // assigned again and List does not notify changes.
            dataGridLog.ItemsSource = null;
            dataGridLog.ItemsSource = List_items_Filter;
        }
        #endregion
        #region 機器からのログ取得と消去/取得処理/処理呼び出し
        /// <summary>
        /// 機器ログ消去処理
        /// </summary>
        private async void buttonClear_Click(object sender, RoutedEventArgs e)
        {
            // The action is logged before asking for confirmation, so a declined clear is logged
            // as well.
            SysPm.log.WriteLine("E,UiLog Click ClearButton");
            if (cMessageBox.Show(DS60MUApp.Properties.Resources.ClearDeviceLogConfirmation, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Mode 0 is passed to Access_Controller. Only b_ComError, which Access_Controller
                // resets on entry, decides whether the completion message is shown; errors get no
                // message here.
                await Access_Controller(0);
                if (b_ComError == false)
                {
                    cMessageBox.Show(DS60MUApp.Properties.Resources.ClearDeviceLogCompleted);
                }
            }
        }
        /// <summary>
        /// 機器ログ取得処理
        /// </summary>
        private async void buttonRead_Click(object sender, RoutedEventArgs e)
        {
            List_items.Clear();
            SysPm.log.WriteLine("E,UiLog Click ReadButton");
            // The main UI is disabled while the device is read and re-enabled once
            // Access_Controller returns.
            SysPm.UIDisableMain();

            List_items.Clear();
            // Mode 1 reads all records into List_items. Each record's Cnt is its arrival order.
            await Access_Controller(1);

            SysPm.UIEnableMain();

            // Sorting by the five-digit Cnt in descending order and renumbering reverses arrival
            // order. For example, rows received as 00000, 00001, 00002 are reordered to 00002,
            // 00001, 00000 and renumbered 00000, 00001, 00002, so the last received row becomes
            // 00000.
            List_items = List_items.OrderByDescending((List_items) => List_items.Cnt).ToList();
            int i_datacnt = 0;
            foreach (DataGridItems ListItems in UserControl_Log.List_items)
            {
                UserControl_Log.List_items[i_datacnt].Cnt = string.Format("{0:00000}", i_datacnt++);
            }

            // エラーチェックで返るように対処
            if (b_ComError == false)
            {
                // 本線データで取得するため、マイバージョンを設定する処置
                str_SaveVertionNum = SysPm.rap.rbVER;

                // The grid is refreshed in both branches, so after an error the rows read before
                // the failure are still shown.
                update_list();
            }
            else
            {
                // エラーが発生したら発生した分のデータで更新してみる！
                update_list();
            }
        }

        /// <summary>
        /// コマンド呼び出し部
        /// </summary>
        /// <param name="i_mode"></param>
        private static async Task Access_Controller(int i_mode)
        {
            // Sends the command for the requested mode and checks the replies. A reply counts as
            // good only when it is longer than 12 characters and characters 11 and 12 are "00".
            // For reading, a start command is followed by repeated record requests and then an end
            // command. Each decoded record is appended to List_items through Json_Analysys.
            // Failure is reported through b_ComError rather than by return value or exception.
            string str_SendCommand = "";
            string str_response = "";
            int i_DataCnt, iSts;
            // Reset on entry, so the flag reflects only this call. Access_Controller_Sub may also
            // set it.
            b_ComError = false;

            if (i_mode == (int)Emmode_Log_Proc.ClearData)
            {
                // 本線ログクリアコマンド
                str_SendCommand = "PCbbbb0SLGCssss\r";
                str_response = await Access_Controller_Sub(str_SendCommand);

                // An empty reply from Access_Controller_Sub has length 0, so it fails this test as
                // well.
                if (str_response.Length > 12)
                {
                    if (str_response.Substring(11, 2) != "00")
                    {
                        b_ComError = true;
                    }
                }
                else
                {
                    b_ComError = true;
                }
                SysPm.log.WriteLine("E,UiLog Comm ClearData");
            }
            else if (i_mode == (int)Emmode_Log_Proc.ReadLogData)
            {
                i_DataCnt = 0;
                iSts = 0;

                int i_LogCnt = 0;
                int i_LogNow = 0;
                string str_Log = "";

                // 本線データ取得コマンド
                str_SendCommand = "PCbbbb0SLGSssss\r";
                str_response = "";
                str_response = await Access_Controller_Sub(str_SendCommand);

                if (str_response.Length > 12)
                {
                    if (str_response.Substring(11, 2) != "00")
                    {
                        b_ComError = true;
                    }
                }
                else
                {
                    b_ComError = true;
                }

                if (b_ComError == true)
                {
                    return;
                }

                // Characters 8 to 10 echo the command. If they do not match, the command is resent
                // once after 100 ms.
                if (str_response.Substring(8, 3) != "LGS")
                {
                    await Task.Delay(100);
                    // 応答が違う場合はもう一度送信する
                    str_response = "";
                    str_response = await Access_Controller_Sub(str_SendCommand);
                    // After the retry only errors raised inside Access_Controller_Sub are checked.
                    // The status characters are not re-tested.
                    if (b_ComError == true)
                    {
                        return;
                    }
                    if (str_response.Substring(8, 3) != "LGS")
                    {
                        cMessageBox.Show("コマンドが違います。");
                        return;
                    }
                }

                // Characters 13 to 17 are the record count in hexadecimal. For example, "0001F"
                // gives 31.
                i_LogCnt = Convert.ToInt32(str_response.Substring(13, 5), 16);

                // プログレスバー処理開始
                Communication.ProgWin = new ProgsBar();
                // The progress window is created fresh for each read and closed after the end
                // command.
                Communication.ProgWin.SetLabel(DS60MUApp.Properties.Resources.LogReading, DS60MUApp.Properties.Resources.UpdatingComment3, DS60MUApp.Properties.Resources.Discoutinue);
                Communication.ProgWin.Show();

                string str_Date2 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"); // ミリ秒付きの文字列に変換
                SysPm.log.WriteLine("D,LogStart======:" + str_Date2);
                i_LogNow = 0;
                // Paired with timeEndPeriod after the loop; the pair is reached even when the loop
                // exits early.
                SysPm.timeBeginPeriod(1);

                // With a count of zero the loop is skipped, but the end command is still sent and
                // checked.
                if (i_LogCnt > 0)
                {
                    //応答データあり
                    Communication.ProgWin.UpdateLabel(0, i_LogCnt);
                    // The loop is not bounded by i_LogCnt. It ends only on one of the break
                    // conditions, and the count is used just for the progress display.
                    while (true)
                    {
                        // 本線データ取得繰り返しコマンド
                        str_SendCommand = "PCbbbb0SLRNssss\r";
                        str_response = "";
                        str_response = await Access_Controller_Sub(str_SendCommand);

                        if (str_response.Length > 12)
                        {
                            if (str_response.Substring(11, 2) != "00")
                            {
                                b_ComError = true;
                            }
                        }
                        else
                        {
                            b_ComError = true;
                        }
                        // プログレスバー処理
                        if ((Communication.ProgWin.IsVisible == false && ProgsBar.GetCancelClicked() == true) ||
                            str_response.Length < 20 ||
                            b_ComError == true ||
                                str_response.Substring(13, 1) == "1")
                        {
                            break;
                        }
                        else
                        {
                            // 切り出し（ヘッダなし、エスケープのみ処理済み）
                            str_Log = str_response.Substring(14, str_response.Length - 19);
                            // base64デコード
                            try
                            {
                                // The payload is Base64 holding UTF-8 text, and NUL characters are
                                // stripped after decoding.
                                byte[] decodeByte = Convert.FromBase64String(str_Log);
                                str_Log = System.Text.Encoding.UTF8.GetString(decodeByte);
                                str_Log = str_Log.Replace("\0", "");
                            }
                            catch
                            {
                                // A record that fails to decode is skipped without advancing the
                                // progress, and the next record is requested.
                                continue;
                            }
                            i_LogNow++;
                            // Clamped so that the progress display never shows more records than
                            // the announced count.
                            if (i_LogNow > i_LogCnt)
                            {
                                i_LogNow = i_LogCnt;
                            }
                            Communication.ProgWin.UpdateLabel(i_LogNow, i_LogCnt);

                            // Each record is a single row, so it is parsed directly at the row
                            // stage without any header. The stage variable is set again for every
                            // record.
                            iSts = (int)EmStage.SMain;
                            int i_Result = Json_Analysys(str_Log, i_DataCnt, iSts);
                            {
                                // i_DataCnt counts only rows that parsed, so rows keep consecutive
                                // numbers even when some records are skipped.
                                if (i_Result == (int)EmJson.NextLine)
                                {
                                    i_DataCnt++;
                                }
                                if (i_Result == (int)EmJson.NextStage)
                                {
                                    iSts++;
                                }
                                if (i_Result == (int)EmJson.ClearStage)
                                {
                                    iSts = 0;
                                }
                            }
                        }

                    }
                }

                str_Date2 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"); // ミリ秒付きの文字列に変換
                SysPm.log.WriteLine("D,LogEnd  ======:" + str_Date2);
                SysPm.timeEndPeriod(1);

                // 本線データ取得終了コマンド
                str_SendCommand = "PCbbbb0SLGEssss\r";
                str_response = "";
                str_response = await Access_Controller_Sub(str_SendCommand);

                // プログレスバー処理終了
                Communication.ProgWin.Close();

                // An error on the end command is reported through b_ComError, but the rows already
                // read stay in List_items.
                if (str_response.Length > 12)
                {
                    if (str_response.Substring(11, 2) != "00")
                    {
                        b_ComError = true;
                    }
                }
                else
                {
                    b_ComError = true;
                }

                if (b_ComError == true)
                {
                    return;
                }

                // The end reply has to echo LGE. A mismatch shows a message and ends the call
                // without setting b_ComError.
                if (str_response.Substring(8, 3) != "LGE")
                {
                    cMessageBox.Show("コマンドが違います。");
                    return;
                }

                SysPm.log.WriteLine("E,UiLog Comm ReadLogData");
            }
            // This is a separate if rather than part of the else-if chain, but it cannot also
            // match a mode handled above.
            if (i_mode == (int)Emmode_Log_Proc.debug)
            {
                str_SendCommand = "PCbbbb0SSTSIOLDssss\r";
                // 応答要求コマンド
                str_response = await Access_Controller_Sub(str_SendCommand);

                // The raw reply text is shown as it is.
                cMessageBox.Show(str_response);
            }
        }

        /// <summary>
        /// コマンドを送信して応答を取得する処理。
        /// ダミー有効時はダミー応答を使用する
        /// </summary>
        /// <param name="str_SendCommand"></param>
        /// <returns></returns>
        private static async Task<string> Access_Controller_Sub(string str_SendCommand)
        {
            // Sends one command and returns the reply decoded as Shift-JIS. On failure it returns
            // an empty string and sets b_ComError, which is why callers check the reply length
            // before taking substrings.
            string str_response = "";
            // The command string is encoded as Shift-JIS, which is also how the reply is decoded
            // below.
            byte[] sendBytes = System.Text.Encoding.GetEncoding("shift_jis").GetBytes(str_SendCommand);
            // The string length is passed as the byte count, which is the same only while the
            // command contains single-byte characters.
            Communication.Comm_InternalCommandSet(sendBytes, str_SendCommand.Length);

            byte[] response;
            if (SysPm.bDmyEnable == false)
            {
                // 応答要求コマンド
                response = await Communication.Comm_Access_Contoroller(sendBytes,3500, false);

                // A null or empty reply from the device counts as a communication error.
                if (response == null)
                {
                    // 通信でエラーが出る
                    b_ComError = true;
                    return str_response;
                }

                if (response.Length <= 0)
                {
                    // 通信でエラーが出る
                    b_ComError = true;
                    return str_response;
                }
            }
            else
            {
                // When SysPm.bDmyEnable is set, the reply comes from Comm_Accsess_Dummy instead of
                // the device.
                response = Communication.Comm_Accsess_Dummy(sendBytes);
            }


            // A leading zero byte is treated as an error, and the empty string is returned instead
            // of the reply.
            if (response[0] == 0)
            {
                b_ComError = true;
            }
            else
            {
                str_response = System.Text.Encoding.GetEncoding("shift_jis").GetString(response);
            }
            return str_response;
        }
        #endregion
    }
}
