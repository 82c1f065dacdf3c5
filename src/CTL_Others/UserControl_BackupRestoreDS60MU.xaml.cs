/*
 * Backs up the connected device's settings to a text file laid out like JSON, and writes such a
 * file back to the device. For a backup, the button handler checks the protocol version and asks
 * for a target path. BackUp then asks the device for an entry count and polls for key=value
 * replies, writing each pair as a property line. For a restore, the button handler confirms the
 * chosen file. Restore checks the header lines, sends a start command, sends one write command per
 * property and then an end command. Over USB it also reboots the device. Every exchange goes
 * through Access_Controller_Sub_bin, which reports failure by setting the shared static
 * b_ComError. The click handlers must store the path in str_BackUp_File_name before BackUp or
 * Restore reads it.
 */
using System;
using System.IO;

using System.Text;

using System.Threading.Tasks;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


using DS60MUComm;
using DS60MUApp.Properties;

namespace DS60MUApp.CTL_Others
{
    /// <summary>
    /// UserControl_BackupRestoreDS60MU.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_BackupRestoreDS60MU : UserControl
    {
        /// <summary>
        /// File name offered by default in the save dialog; the user can change it before BackUp
        /// runs.
        /// </summary>
        string default_backup_device_filename = "DS-60MU_backup.bkp";
        /// <summary>
        /// Static, so every instance of this control shares one flag. Access_Controller_Sub_bin
        /// sets it when a reply's first byte is zero, and BackUp and Restore also set it on bad
        /// status codes or unparsable replies. Each operation resets it before its command sequence
        /// and reads it afterwards to decide success.
        /// </summary>
        static public bool b_ComError = false;
        /// <summary>
        /// Path chosen by the last click handler; BackUp and Restore take their file only from this
        /// field.
        /// </summary>
        string str_BackUp_File_name = "";

        public UserControl_BackupRestoreDS60MU()
        {
            InitializeComponent();
        }

        private void BTN_BACKUP_Click(object sender, RoutedEventArgs e)
        {
            string sfilenameParam = "";
            // The device's protocol version is held as a hex string and compared against 1 below.
            string protcol_Ver = SysPm.rap.rbPRCV;
            int ver1 = 0;
            int ver2 = 0;
            // A version string that is not hex ends the click silently, with no message.
            if (int.TryParse(protcol_Ver, System.Globalization.NumberStyles.HexNumber, null, out ver1) == false)
            {
                return;
            }
            if (int.TryParse("01", System.Globalization.NumberStyles.HexNumber, null, out ver2) == false)
            {
                return;
            }
            // Example: "01" parses to 1 and passes; "02" parses to 2, which is above 1, so the
            // error is shown and no dialog opens.
            if (ver1 > ver2) 
            {
                cMessageBox.Show(Properties.Resources.ErrMess_BackupRestore_01, Properties.Resources.Error);
                return;
            }
            var dialog = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = "バックアップファイル (*.bkp)|*.bkp|全てのファイル (*.*)|*.*",
                FileName = default_backup_device_filename,
            };

            //前回の出力先をデフォルトフォルダに設定する。
            string str_LastFolder = SysPm.LastSaveDirectory;
            if (System.IO.Directory.Exists(str_LastFolder))
            {
                dialog.InitialDirectory = str_LastFolder;
            }
            else
            {
                dialog.InitialDirectory = SysPm.DefaultDirectory;
            }

            if (dialog.ShowDialog() == true)
            {
                sfilenameParam = dialog.FileName;
                // Paths over 255 characters are refused with the backup-failed message. The name
                // is cleared, so no backup starts and the remembered save folder is left
                // unchanged.
                if (sfilenameParam.Length > 255)
                {
                    cMessageBox.Show(Properties.Resources.BackupFailed, Properties.Resources.Error);
                    sfilenameParam = "";
                }
                else
                {
                    SysPm.LastSaveDirectory = Path.GetDirectoryName(sfilenameParam);
                }
            }


            // The name is empty when the dialog was cancelled or the path was refused.
            if (sfilenameParam.Length > 0)
            {
                str_BackUp_File_name = sfilenameParam;
                // The task is discarded, so the handler returns at once while BackUp runs on.
                // BackUp catches its own exceptions and shows its own messages.
                _ = BackUp();
            }
        }


        /// <summary>
        /// Turns the backup outcome into one message, and a cancel takes priority over the success
        /// flag. It always returns -1, and its only caller ignores that value.
        /// </summary>
        private int GetBackupDevice(bool b_ret, bool b_cancel)
        {

            if (b_cancel)
            {
                cMessageBox.Show(Properties.Resources.Canceled);
            }
            else if (b_ret)
            {
                cMessageBox.Show(Properties.Resources.BackupCompleted);
            }
            else
            {
                cMessageBox.Show(Properties.Resources.BackupFailed, Properties.Resources.Error);
            }
            return -1;
        }


        /// <summary>
        /// async void, so exceptions thrown outside the try block would not reach any caller;
        /// Restore's result is mapped to a message here instead.
        /// </summary>
        private async void BTN_RESTORE_Click(object sender, RoutedEventArgs e)
        {
            string filename = "";
            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = "バックアップファイル (*.bkp)|*.bkp|全てのファイル (*.*)|*.*",
            };

            //前回の入力先をデフォルトフォルダに設定する。
            string str_LastFolder = SysPm.LastSelectDirectory;
            if (System.IO.Directory.Exists(str_LastFolder))
            {
                dialog.InitialDirectory = str_LastFolder;
            }
            else
            {
                dialog.InitialDirectory = SysPm.DefaultDirectory;
            }
            System.IO.FileInfo info;
            // A cancelled dialog leaves filename empty. The try block then does nothing and ret
            // stays 0, so no message appears.
            if (dialog.ShowDialog() == true)
            {
                filename = dialog.FileName;
                SysPm.LastSelectDirectory = Path.GetDirectoryName(filename);
            }
            int ret = 0;
            try
            {
                if (filename.Length > 0)
                {
                    // A path to a file that no longer exists is ignored without a message.
                    if (System.IO.File.Exists(filename))
                    {
                        info = new System.IO.FileInfo(filename);

                        var filestamp = info.LastWriteTime;
                        string time_stamp = filestamp.ToString();
                        string displayname = null;
                        // The last backslash-separated segment becomes the display name; for
                        // example "C:\data\a.bkp" gives "a.bkp".
                        string[] lastslash = filename.Split('\\');
                        foreach (string stemp in lastslash)
                        {
                            displayname = stemp;
                        }
                        string msg = null;
                        // The confirmation text depends on the connection type, matching Restore,
                        // which reboots the device only over USB.
                        if (SysPm.NowIF == EmConnect.USB)
                        {
                            msg = Properties.Resources.RestoreConf;
                        }
                        else
                        {
                            msg = Properties.Resources.RestoreConfNoReboot;
                        }
                        msg = msg + "\n" + Properties.Resources.FileName + ":" + displayname + "\n" + Properties.Resources.UpdateTime + ":" + time_stamp;
                        // Answering No leaves the device untouched.
                        if (cMessageBox.Show(msg, "", MessageBoxButton.YesNo) == MessageBoxResult.No)
                        {
                            return;
                        }
                        str_BackUp_File_name = filename;
                        // Restore returns 0 on success, 1 when it has already shown its own
                        // message, and -1 on errors. Only a negative value, or an exception mapped
                        // to -1 below, shows RestoreFailed here.
                        ret = await Restore();
                    }
                }
            }
            catch
            {
                ret = -1;
            }

            if (ret < 0)
            {
                cMessageBox.Show(Properties.Resources.RestoreFailed, Properties.Resources.Error);
            }
        }



        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // Enabling depends only on SysPm.bConnected at the moment this handler runs.
            if (SysPm.bConnected != true)
            {
                GBX_ALL.IsEnabled = false;
                return;
            }
            else
            {
                GBX_ALL.IsEnabled = true;
            }
        }


        /// <summary>
        /// Writes the backup file while exchanging commands with the device. It shows a progress
        /// window and disables maintenance UI for the duration. On communication error or cancel it
        /// deletes the partly written file. Any exception also deletes the file and shows the
        /// write-failed message.
        /// </summary>
        private async Task BackUp()
        {
            string str_Command = null;
            string str_response = null;
            string str_SerchCommand = null;
            int command_length = 0;
            string[] splitstr = null;
            string[] splitstrname = null;
            string str_Output = "";
            Encoding enc = Encoding.GetEncoding("shift_jis");


            // The progress window is created here but shown only after the version check passes.
            Communication.ProgWin = new ProgsBar();
            Communication.ProgWin.SetLabel(Properties.Resources.BackupComment, Properties.Resources.UpdatingComment3, null);

            int i_ProgMax = 0;
            int i_ProgCnt = 1;
            string str_ProtcolVer = "01";
            string str_ParamVer = "01";
            str_ParamVer = SysPm.rap.rbPRMV;
            str_ProtcolVer = SysPm.rap.rbPRCV;
            int ver1 = 0;
            int ver2 = 0;
            // Repeats the click handler's check: a protocol version above hex 01 stops the backup
            // with an error.
            if (int.TryParse(str_ProtcolVer, System.Globalization.NumberStyles.HexNumber, null, out ver1) == false)
            {
                return;
            }
            if (int.TryParse("01", System.Globalization.NumberStyles.HexNumber, null, out ver2) == false)
            {
                return;
            }
            if (ver1 > ver2)
            {
                cMessageBox.Show(Properties.Resources.ErrMess_BackupRestore_01, Properties.Resources.Error);
                return;
            }


            // From here both the normal path and the catch close the progress window and re-enable
            // maintenance UI.
            SysPm.UIDisableMaintenance();
            Communication.ProgWin.Show();

            try
            {
                // The short awaited delay yields to the dispatcher so the progress window can
                // render before the first exchange.
                await Task.Delay(16);
                // StreamWriter creates or overwrites the chosen file; each WriteLine below emits
                // one line of the output.
                using (StreamWriter writer = new StreamWriter(str_BackUp_File_name))
                {
                    str_Output = "{";
                    writer.WriteLine(str_Output);
                    str_Output = str_Output = "\t\"backup\": [";
                    writer.WriteLine(str_Output);
                    str_Output = "\t\t{";
                    writer.WriteLine(str_Output);
                    str_Output = "\t\t" + "\"MachineName\": \"DS-60MU\",";
                    writer.WriteLine(str_Output);
                    // Header lines carry the machine name and the device's versions; Restore later
                    // checks these lines by position.
                    str_Output = "\t\t" + "\"Version\":\"" + SysPm.rap.rbVER + "\",";
                    writer.WriteLine(str_Output);
                    str_Output = "\t\t" + "\"ParamVersion\":\"" + str_ParamVer + "\",";
                    writer.WriteLine(str_Output);
                    str_Output = "\t\t" + "\"ProtcolVersion\":\"" + str_ProtcolVer + "\",";
                    writer.WriteLine(str_Output);

                    // Reset so a failure left over from an earlier operation does not end this
                    // one.
                    b_ComError = false;
                    // The first command's reply payload is the number of entries, used only as the
                    // progress maximum.
                    str_Command = "PCbbbb0SBUS" + "ssss\r";
                    byte[] sendArray = enc.GetBytes(str_Command);
                    command_length = str_Command.Length;
                    Communication.Comm_InternalCommandSet(sendArray, command_length);
                    str_response = await Access_Controller_Sub_bin(sendArray);
                    if (!b_ComError)
                    {
                        // The payload starts at index 13 and excludes the last 5 characters. For
                        // example, a 25-character reply gives 25 - 13 - 5 = 7 characters. A reply
                        // shorter than 18 characters makes Substring throw, which lands in the
                        // outer catch.
                        str_SerchCommand = str_response.Substring(13, ((str_response.Length - 13) - 5));
                        int iMax = 0;
                        // A count that is not a decimal integer is treated as a communication
                        // error, and the polling loop is skipped.
                        if (int.TryParse(str_SerchCommand, out iMax))
                        {
                            i_ProgMax = iMax;
                        }
                        else
                        {
                            b_ComError = true;
                        }

                        // Keeps requesting entries until an error, an empty payload (the normal
                        // end) or a cancel.
                        while (!b_ComError)
                        {
                            str_Command = "PCbbbb0SBUC" + "ssss\r";
                            byte[] sendArray2 = enc.GetBytes(str_Command);
                            command_length = str_Command.Length;
                            Communication.Comm_InternalCommandSet(sendArray2, command_length);
                            str_response = await Access_Controller_Sub_bin(sendArray2);
                            // A reply is accepted only when it is longer than 12 characters and
                            // has "00" at positions 11–12; anything else stops the loop as an
                            // error.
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
                                break;
                            }
                            {
                                str_SerchCommand = str_response.Substring(13, ((str_response.Length - 13) - 5));
                                // An empty payload means the device has no more entries, and the
                                // loop ends without an error.
                                if (str_SerchCommand.Length == 0)
                                {
                                    break;
                                }
                                // One payload can hold several pairs separated by commas. Each
                                // piece with "=" becomes a property line, so "K1=5,K2=7" writes
                                // "\"K1\":\"5\"," and "\"K2\":\"7\",". Pieces without "=" are
                                // skipped, and only the text up to a second "=" is kept as the
                                // value.
                                if (str_SerchCommand.Contains(","))
                                {
                                    splitstr = str_SerchCommand.Split(',');
                                    int i_splitCount = 0;
                                    foreach (string s_test in splitstr)
                                    {
                                        i_splitCount++;
                                    }
                                    for (int k = 0; k < i_splitCount; k++)
                                    {
                                        if (splitstr[k].Contains("="))
                                        {
                                            splitstrname = splitstr[k].Split('=');
                                            str_Output = "\t\t\"" + splitstrname[0] + "\":\"" + splitstrname[1] + "\",";
                                            writer.WriteLine(str_Output);
                                        }
                                    }
                                }
                                else
                                {
                                    if (str_SerchCommand.Contains("="))
                                    {
                                        splitstrname = str_SerchCommand.Split('=');
                                        str_Output = "\t\t\"" + splitstrname[0] + "\":\"" + splitstrname[1] + "\",";
                                        writer.WriteLine(str_Output);
                                    }
                                    else
                                    {
                                        // A payload with no "=" is skipped entirely, including the
                                        // progress update and the cancel check below.
                                        continue;
                                    }
                                }
                            }

                            // The counter is clamped so the bar never passes its maximum; with a
                            // maximum of 10, an 11th reply still shows 10 of 10.
                            i_ProgCnt++;
                            if (i_ProgCnt > i_ProgMax)
                            {
                                i_ProgCnt = i_ProgMax;
                            }
                            Communication.ProgWin.UpdateLabel(i_ProgCnt, i_ProgMax);


                            // A cancel is recognised when the progress window is hidden and
                            // ProgsBar reports that its cancel button was clicked.
                            if (!(Communication.ProgWin.IsVisible) && (ProgsBar.GetCancelClicked()))
                            {
                                break;
                            }
                        }
                    }

                    // The closing brackets are written even after an error. Every property line
                    // ends with a comma, which Restore tolerates because it strips commas line by
                    // line.
                    str_Output = "\t\t}";
                    writer.WriteLine(str_Output);
                    str_Output = "\t" + "]";
                    writer.WriteLine(str_Output);
                    str_Output = "}";
                    writer.WriteLine(str_Output);
                }

                bool b_cancel = false;
                if (!(Communication.ProgWin.IsVisible) && (ProgsBar.GetCancelClicked()))
                {
                    b_cancel = true;
                }

                await Task.Delay(16);
                Communication.ProgWin.Close();

                SysPm.UIEnableMaintenance();

                // An incomplete file is removed after an error or cancel; a failed delete is
                // ignored.
                if (b_ComError || b_cancel)
                {
                    if (str_BackUp_File_name != null)
                    {
                        if (str_BackUp_File_name.Length > 0)
                        {
                            try
                            {
                                System.IO.File.Delete(str_BackUp_File_name);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                // Success is reported as the absence of a communication error.
                GetBackupDevice(!(b_ComError), b_cancel);

            }
            catch
            {
                // Any exception, from writing the file or from Substring on a short reply, leads
                // here. The window is closed, UI re-enabled and the partial file deleted.
                Communication.ProgWin.Close();
                SysPm.UIEnableMaintenance();
                if (str_BackUp_File_name != null)
                {
                    if (str_BackUp_File_name.Length > 0)
                    {
                        try
                        {
                            System.IO.File.Delete(str_BackUp_File_name);
                        }
                        catch
                        {
                        }
                    }
                }
                cMessageBox.Show(Properties.Resources.ErrMess_FileWriteFale, Properties.Resources.Error);
            }
        }




        /// <summary>
        /// Restores the settings in two passes over the file. The first pass validates the header
        /// and counts the property lines. The second sends one write command per property between
        /// start and end commands. It returns 1 after showing its own message, -1 on errors, and 0
        /// otherwise.
        /// </summary>
        private async Task<int> Restore()
        {
            string str_Command = null;
            string str_response = null;
            int command_length = 0;
            string[] splitstr;
            string s_readline = "";
            int i_Step = 0;
            bool b_cancel = false;
            Encoding enc = Encoding.GetEncoding("shift_jis");
            int i_ProgMax = 18;
            int i_ProgCnt = 1;
            int i_RestoreDataCnt = 0;
            string str_ParamVer = "01";
            string str_ProtcolVer = "01";
            string str_DataVer = "01";
            string str_DataDate = "01";
            str_ParamVer = SysPm.rap.rbPRMV;
            str_ProtcolVer = SysPm.rap.rbPRCV;
            int total_line = 0;
            int ver1 = 0;
            int ver2 = 0;
            int ver3 = 0;
            int ver4 = 0;
            int ver5 = 0;

            try
            {
                using (StreamReader sr = new StreamReader(str_BackUp_File_name))
                {
                    try
                    {
                        // Used here only to mean "marker not found" before any communication takes
                        // place.
                        b_ComError = true;
                        while ((s_readline = sr.ReadLine()) != null)
                        {
                            if (s_readline.IndexOf("\"backup\": [", StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                b_ComError = false;
                                break;
                            }
                        }
                        if (b_ComError)
                        {
                            cMessageBox.Show(Properties.Resources.NoBackupFile);
                            return 1;
                        }
                        // The first read skips the "{" line after the marker, and the second gets
                        // the MachineName line.
                        s_readline = sr.ReadLine();
                        s_readline = sr.ReadLine();
                        // Tabs, commas and quotes are removed, so "\t\t\"ParamVersion\":\"01\","
                        // becomes "ParamVersion:01". The split on ':' then gives name and value,
                        // and a value containing ':' keeps only its first part. If the file ends
                        // early, ReadLine returns null and Replace throws, which is caught as -1.
                        s_readline = s_readline.Replace("\t", "");
                        s_readline = s_readline.Replace(",", "");
                        s_readline = s_readline.Replace('"'.ToString(), "");
                        if (s_readline.IndexOf(":", StringComparison.OrdinalIgnoreCase) == -1)
                        {
                            cMessageBox.Show(Properties.Resources.Error_FileNotToUse);
                            return 1;
                        }
                        splitstr = s_readline.Split(':');
                        if (splitstr[0] != "MachineName")
                        {
                            cMessageBox.Show(Properties.Resources.Error_FileNotToUse);
                            return 1;
                        }
                        // The machine name only has to contain the expected text, not match it
                        // exactly.
                        if (splitstr[1].Contains("DS-60MU") == false)
                        {
                            cMessageBox.Show(Properties.Resources.Error_FileNotToUse);
                            return 1;
                        }

                        s_readline = sr.ReadLine();
                        s_readline = s_readline.Replace("\t", "");
                        s_readline = s_readline.Replace(",", "");
                        s_readline = s_readline.Replace('"'.ToString(), "");
                        if (s_readline.IndexOf(":", StringComparison.OrdinalIgnoreCase) == -1)
                        {
                            cMessageBox.Show(Properties.Resources.Error_FileNotToUse);
                            return 1;
                        }
                        splitstr = s_readline.Split(':');
                        if (splitstr[0] != "Version")
                        {
                            cMessageBox.Show(Properties.Resources.Error_FileNotToUse);
                            return 1;
                        }

                        s_readline = sr.ReadLine();
                        s_readline = s_readline.Replace("\t", "");
                        s_readline = s_readline.Replace(",", "");
                        s_readline = s_readline.Replace('"'.ToString(), "");
                        if (s_readline.IndexOf(":", StringComparison.OrdinalIgnoreCase) == -1)
                        {
                            cMessageBox.Show(Properties.Resources.Error_FileNotToUse);
                            return 1;
                        }
                        splitstr = s_readline.Split(':');
                        if (splitstr[0] != "ParamVersion")
                        {
                            cMessageBox.Show(Properties.Resources.Error_FileNotToUse);
                            return 1;
                        }
                        // Holds the file's ParamVersion value.
                        str_DataVer = splitstr[1];

                        s_readline = sr.ReadLine();
                        s_readline = s_readline.Replace("\t", "");
                        s_readline = s_readline.Replace(",", "");
                        s_readline = s_readline.Replace('"'.ToString(), "");
                        if (s_readline.IndexOf(":", StringComparison.OrdinalIgnoreCase) == -1)
                        {
                            cMessageBox.Show(Properties.Resources.Error_FileNotToUse);
                            return 1;
                        }
                        splitstr = s_readline.Split(':');
                        if (splitstr[0] != "ProtcolVersion")
                        {
                            cMessageBox.Show(Properties.Resources.Error_FileNotToUse);
                            return 1;
                        }
                        // Despite its name, this holds the file's ProtcolVersion value, and it is
                        // the value compared below.
                        str_DataDate = splitstr[1];




                        // Any version that is not hex ends the restore with -1, which the click
                        // handler shows as RestoreFailed.
                        if (int.TryParse(str_ParamVer, System.Globalization.NumberStyles.HexNumber, null, out ver1) == false)
                        {
                            return -1;
                        }
                        if (int.TryParse(str_ProtcolVer, System.Globalization.NumberStyles.HexNumber, null, out ver2) == false)
                        {
                            return -1;
                        }
                        if (int.TryParse(str_DataVer, System.Globalization.NumberStyles.HexNumber, null, out ver3) == false)
                        {
                            return -1;
                        }
                        if (int.TryParse(str_DataDate, System.Globalization.NumberStyles.HexNumber, null, out ver4) == false)
                        {
                            return -1;
                        }
                        if (int.TryParse("01", System.Globalization.NumberStyles.HexNumber, null, out ver5) == false)
                        {
                            return -1;
                        }
                        // A file whose protocol version is above hex 01 is rejected, and the
                        // message names the file.
                        if (ver4 > ver5)
                        {
                            string str_title = "";
                            string[] splitstrF = str_BackUp_File_name.Split('\\');
                            foreach (string strT in splitstrF)
                            {
                                str_title = strT;
                            }
                            cMessageBox.Show(Properties.Resources.ErrMess_BackupRestore_02 + "\n" + str_title + "\n" + Properties.Resources.ErrMess_BackupRestore_03, Properties.Resources.Error);
                            return 1;
                        }
                        // The device's own protocol version is held to the same limit as in
                        // BackUp.
                        if (ver2 > ver5)
                        {
                            cMessageBox.Show(Properties.Resources.ErrMess_BackupRestore_01, Properties.Resources.Error);
                            return 1;
                        }
                        // Counts lines until one that is "}" after its tabs are removed, which is
                        // the "\t\t}" closing the block. For example, a file with 3 properties
                        // gives total_line = 3.
                        while ((s_readline = sr.ReadLine()) != null)
                        {
                            s_readline = s_readline.Replace("\t", "");
                            if (s_readline == "}")
                            {
                                break;
                            }
                            total_line++;
                        }
                    }
                    catch (Exception ex)
                    {
                        SysPm.log.WriteLine("E," + ex.Message);
                        return -1;
                    }
                }
            }
            catch (Exception ex)
            {
                SysPm.log.WriteLine("E," + ex.Message);
                return -1;
            }

            // The count also decides success later, since every counted line must have been sent.
            i_ProgMax = total_line;
            // The start command is sent before the progress window exists. A bad status returns -1
            // with the UI still enabled.
            string str_Header = "PCbbbb0SRSI1";
            str_Command = str_Header + "ssss\r";
            byte[] sendArray = enc.GetBytes(str_Command);
            command_length = str_Command.Length;
            Communication.Comm_InternalCommandSet(sendArray, command_length);
            str_response = await Access_Controller_Sub_bin(sendArray);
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
                return -1;
            }




            Communication.ProgWin = new ProgsBar();
            Communication.ProgWin.SetLabel(Properties.Resources.RestoreComment, Properties.Resources.UpdatingComment3, Properties.Resources.Discoutinue);
            // The flag is forced to false after the marker search, so here it only matters if
            // reading throws before that point.
            b_ComError = true;
            SysPm.UIDisableMaintenance();
            Communication.ProgWin.Show();

            try
            {
                using (StreamReader Reader = new StreamReader(str_BackUp_File_name))
                {
                    try
                    {
                        await Task.Delay(16);
                        while ((s_readline = Reader.ReadLine()) != null)
                        {
                            if (s_readline.IndexOf("\"backup\": [", StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                b_ComError = false;
                                break;
                            }
                        }
                        b_ComError = false;
                        // Skips the five lines already validated: "{", MachineName, Version,
                        // ParamVersion and ProtcolVersion.
                        s_readline = Reader.ReadLine();
                        s_readline = Reader.ReadLine();
                        s_readline = Reader.ReadLine();
                        s_readline = Reader.ReadLine();
                        s_readline = Reader.ReadLine();
                        str_Header = "PCbbbb0SWRC";


                        while ((s_readline = Reader.ReadLine()) != null)
                        {
                            // A 2 ms awaited delay per line keeps the progress window responsive
                            // during the upload.
                            await Task.Delay(2);
                            s_readline = s_readline.Replace("\t", "");
                            s_readline = s_readline.Replace(",", "");
                            // Commas are removed first, then each non-greedy quoted segment is
                            // collected, up to 10. For example "\"K1\":\"5\"" yields "\"K1\"" and
                            // "\"5\"", and these become "K1=5" below.
                            System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(s_readline, "\"(.*?)\"");
                            string[] str_WriteData = new string[10];
                            int i_matchCount = 0;
                            foreach (System.Text.RegularExpressions.Match m in matches)
                            {
                                str_WriteData[i_matchCount++] = m.Value;
                                if (i_matchCount == 10)
                                {
                                    break;
                                }
                            }

                            if (i_matchCount > 1)
                            {
                                str_WriteData[0] = str_WriteData[0].Replace('"'.ToString(), "");
                                str_WriteData[1] = str_WriteData[1].Replace('"'.ToString(), "");
                            }
                            // A line with fewer than two quoted strings, such as the closing "}",
                            // ends the upload.
                            if (i_matchCount <= 1)
                            {
                                break;
                            }
                            str_WriteData[0] = str_WriteData[0] + "=" + str_WriteData[1];

                            i_RestoreDataCnt++;
                            // Each write command is the header, then "key=value", then the same
                            // suffix used by every command.
                            str_Command = str_Header + str_WriteData[0] + "ssss\r";
                            byte[] sendArray2 = enc.GetBytes(str_Command);
                            command_length = str_Command.Length;
                            Communication.Comm_InternalCommandSet(sendArray2, command_length);
                            str_response = await Access_Controller_Sub_bin(sendArray2);
                            // The progress counter moves once per sent line, whatever the reply
                            // says.
                            Communication.ProgWin.UpdateLabel(i_ProgCnt++, i_ProgMax);

                            // Inside this loop the flag changes only through
                            // Access_Controller_Sub_bin, that is, on a reply whose first byte is
                            // zero.
                            if (b_ComError)
                            {
                                break;
                            }
                            i_Step++;


                            if (!(Communication.ProgWin.IsVisible))
                            {
                                if (ProgsBar.GetCancelClicked())
                                {
                                    break;
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        SysPm.log.WriteLine("E," + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                SysPm.log.WriteLine("E," + ex.Message);
            }
            finally
            {
                // The finally block runs whether the loop ended normally, broke or threw. It
                // records a cancel, closes the window and re-enables maintenance UI.
                b_cancel = false;

                if (!(Communication.ProgWin.IsVisible))
                {
                    if (ProgsBar.GetCancelClicked())
                    {
                        b_cancel = true;
                    }
                }

                Communication.ProgWin.Close();
                SysPm.UIEnableMaintenance();
            }

            // The end command is sent after every upload attempt, including cancelled or failed
            // ones.
            str_Header = "PCbbbb0SRSI0";
            str_Command = str_Header + "ssss\r";
            byte[] sendArray3 = enc.GetBytes(str_Command);
            command_length = str_Command.Length;
            Communication.Comm_InternalCommandSet(sendArray3, command_length);
            str_response = await Access_Controller_Sub_bin(sendArray3);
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


            int ret = 0;
            // A cancel takes priority over the success check and returns 1.
            if (b_cancel)
            {
                cMessageBox.Show(Properties.Resources.RestoreDiscoutinued);
                ret = 1;
            }
            else
            {
                // Success needs no communication error and every counted line sent; for example, 3
                // counted with a break after 2 gives the failure message.
                if ((b_ComError == false) && (i_RestoreDataCnt == i_ProgMax))
                {
                    if (SysPm.NowIF != EmConnect.USB)
                    {
                        cMessageBox.Show(Properties.Resources.RestoreCompletedNoReboot);
                    }
                    else
                    {
                        cMessageBox.Show(Properties.Resources.RestoreCompleted);

                        // Over USB, the main UI is disabled and a reboot is flagged and run, and
                        // the code awaits it before refreshing.
                        SysPm.UIDisableMain();

                        SysPm.SetReqDeviceRebootStatus(true);

                        int iRet = await SysPm.DeviceRebootExec("", true, "本体を再起動中です。", true, "");

                        //再接続したら再描写と比較用の更新も行う
                        SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);

                        SysPm.UIEnableMain();   //  再起動した後に、Enableとなる

                        SysPm.Pm2UI_Main();

                        // When the reboot returns nonzero and the connection is not open, the
                        // controller connection is closed and the UI switches to its disconnected
                        // state.
                        if ((iRet != 0) && (!Communication.IS_Comm_Opened()))
                        {
                            Communication.Comm_Close_Contoroller();
                            SysPm.UI4Disconnect();
                        }
                    }
                }
                else
                {
                    cMessageBox.Show(Properties.Resources.RestoreFailed, Properties.Resources.Error);
                    ret = 1;
                }
            }
            return ret;
        }





        /// <summary>
        /// Encodes the command text as Shift_JIS, exchanges it through Comm_Access_Contoroller and
        /// decodes the reply the same way.
        /// </summary>
        static private async Task<string> Access_Controller_Sub(string str_SendCommand)
        {
            byte[] sendbuff = Encoding.GetEncoding("shift_jis").GetBytes(str_SendCommand);
            byte[] recvbuff = await Communication.Comm_Access_Contoroller(sendbuff, 3000, false);

            string str_response = Encoding.GetEncoding("shift_jis").GetString(recvbuff);

            return str_response;
        }

        /// <summary>
        /// Sends an already encoded command and decodes the reply as Shift_JIS.
        /// </summary>
        static private async Task<string> Access_Controller_Sub_bin(byte[] SendCommand)
        {
            string str_response = "";
            byte[] recvbuff = await Communication.Comm_Access_Contoroller(SendCommand, 3000, false);

            // A reply whose first byte is zero counts as a failed exchange. It sets the shared
            // flag and returns an empty string, so callers that check length see a short reply.
            if(recvbuff[0] == 0)
            {
                b_ComError = true;
            }
            else
            {
                str_response = Encoding.GetEncoding("shift_jis").GetString(recvbuff);
            }

            return str_response;
        }
    }
}
