/*
 * Lets the user pick a firmware update file, checks it, and sends its payload to the connected
 * controller in numbered packets. BTN_FILE_Click stores the chosen path in Last_File_name and
 * shows the version that CheckUpdateFile reads from it. BTN_StartUpdate_Click checks the same file
 * again, then awaits UpdateExec, which sets up a progress window and hands off to
 * Access_Controller for the transfer. Access_Controller and Access_Controller_Sub report failure
 * only through the static b_ComError flag. The start handler clears that flag first, and
 * UpdateExec reads it after the transfer; on success the device reboot sequence runs and the
 * version label is refreshed.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;

using DS60MUApp.Properties;

namespace DS60MUApp
{
    /// <summary>
    /// UserControl_Update.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_Update : UserControl
    {
        /// <summary>
        /// Update file header layout: 7 model bytes, then 10 version bytes, then a 32-byte SHA-256
        /// digest, 49 bytes in all, followed by the payload that is sent to the device.
        /// </summary>
        const int ModelLen = 7;
        const int VersionLen = 10;
        const int HashLen = 32;
        /// <summary>
        /// The model field must equal this exactly; it is 7 ASCII characters, the same as ModelLen.
        /// </summary>
        const string ExpectedModel = "DS-60MU";
        /// <summary>
        /// Placed in front of the model and version before hashing, so the stored digest matches
        /// only if it was computed with this same prefix.
        /// </summary>
        const string Secret = "<UPDATE_FILE_SECRET>";
        /// <summary>
        /// Path of the last chosen file that exists; CheckUpdateFile and UpdateExec both read this
        /// field instead of taking a path argument.
        /// </summary>
        string Last_File_name = "";

        /// <summary>
        /// Shared error flag for one transfer. It is cleared when an update starts, set by
        /// Access_Controller or Access_Controller_Sub on a bad reply, a closed link or a cancel,
        /// and read by UpdateExec.
        /// </summary>
        public static bool b_ComError = false;

        public UserControl_Update()
        {
            InitializeComponent();
        }

        private void BTN_FILE_Click(object sender, RoutedEventArgs e)
        {
            string strFileName = "";

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "updateファイル (*.update)|*.update|全てのファイル (*.*)|*.*";

            // The dialog reopens in the last folder used, and falls back to the default folder
            // when that folder no longer exists.
            string cfd = SysPm.LastSelectDirectory;

            if (System.IO.Directory.Exists(cfd))
            {
                dlg.InitialDirectory = cfd;
            }
            else
            {
                dlg.InitialDirectory = SysPm.DefaultDirectory;
            }

            bool? result = dlg.ShowDialog();

            // ダイアログボックスで「OK」がクリックされた場合
            if ((bool)result)
            {
                strFileName = dlg.FileName;
                SysPm.LastSelectDirectory = System.IO.Path.GetDirectoryName(strFileName);
            }

            // If the dialog was cancelled nothing changes, so the previous file, label and button
            // state stay as they were.
            if( (string.IsNullOrEmpty(strFileName) == false) && ( System.IO.File.Exists(strFileName)))
            {
                Last_File_name = strFileName;
                TXT_Address.Text = strFileName;
                string version = ShowUpdateVersion(strFileName);

                LBL_Version2.Content = version;
                // An empty version means the file failed CheckUpdateFile, so the start button
                // stays disabled.
                if (version != "")
                {
                    BTN_StartUpdate.IsEnabled = true;
                }
                else
                {
                    BTN_StartUpdate.IsEnabled = false;
                }
            }
        }



        /// <summary>
        /// Checks the file at Last_File_name, which the caller has just set. Returns its version
        /// for display, or shows an error box and returns an empty string.
        /// </summary>
        private string ShowUpdateVersion(string str_UpdateFile)
        {
            string str_Version = "";

            if (CheckUpdateFile(ref str_Version) != 0)
            {
                cMessageBox.Show(Properties.Resources.SelectedFileNotUsable, "エラー");
                str_Version = "";
            }

            return str_Version;
        }


        /// <summary>
        /// After the user confirms, the selected file is checked again before anything is sent, and
        /// the main UI is disabled while the transfer and reboot run.
        /// </summary>
        private async void BTN_StartUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Clears the flag left by any earlier attempt before the transfer can set it again.
            b_ComError = false;


            if (cMessageBox.Show(Properties.Resources.StartUpdateConfirmation, "",
                MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                string str_Ret = "";
                if (CheckUpdateFile(ref str_Ret) != 0)
                {
                    cMessageBox.Show(Properties.Resources.SelectedFileNotUsable);
                    return;
                }

                SysPm.UIDisableMain();

                int ret = await UpdateExec();

                // 本体にコマンドを送信し、ファイルを書き込む

                if (ret >= 0)
                {
                    // The rebooting state is set only around DeviceRebootExec and is cleared
                    // before the UI is enabled again.
                    SysPm.SetDeviceRebooting(true);
                    ret = await SysPm.DeviceRebootExec("アップデートが完了しました。", false, "本体を再起動中です。",true, "");
                    SysPm.SetDeviceRebooting(false);

                    SysPm.UIEnableMain();

                    // If the reboot returns nonzero and the link is closed, the UI switches to
                    // disconnected; otherwise the controller version in SysPm.rap.rbVER is shown
                    // again.
                    if ((ret != 0) && (DS60MUComm.Communication.IS_Comm_Opened() == false))
                    {
                        SysPm.UI4Disconnect();
                    }
                    else
                    {
                        LBL1.Content = Properties.Resources.Contoroler_Version_1 + SysPm.rap.rbVER + Properties.Resources.Contoroler_Version_2;
                    }
                }
                else
                {
                    cMessageBox.Show("アップデートに失敗しました。");
                    SysPm.UIEnableMain();
                    // After a failed transfer, a link that is no longer open is closed on the
                    // controller side and the UI switches to disconnected.
                    if (DS60MUComm.Communication.IS_Comm_Opened() == false)
                    {
                        DS60MUComm.Communication.Comm_Close_Contoroller();
                        SysPm.UI4Disconnect();
                    }
                }
            }
        }

        int CheckUpdateFile(ref string strVersionFromFile)
        {
            int ret;

            try
            {
                // In dummy mode no file is read; SysPm.rap.bUpdateFileOK alone decides the result,
                // and a fixed version string is returned on success.
                if (SysPm.bDmyEnable == true)
                {
                    if (SysPm.rap.bUpdateFileOK)
                    {
                        strVersionFromFile = "V1.0.0.0000";
                        ret = 0;
                    }
                    else
                    {
                        strVersionFromFile = "";
                        ret = -1;
                    }
                    return ret;
                }

                // 全体読み込み
                var bytes = File.ReadAllBytes(Last_File_name);
                // 49 = 7 + 10 + 32, so a file with a full header and an empty payload still passes
                // this check.
                if (bytes.Length < 49) return -1; //model+version+hash

                // 先頭 7バイト = モデル名（ASCII）
                string model = Encoding.ASCII.GetString(bytes, 0, ModelLen);

                // 次の 10バイト = バージョン（ASCII）
                strVersionFromFile = Encoding.ASCII.GetString(bytes, ModelLen, VersionLen);

                if (model != ExpectedModel)
                {
                    strVersionFromFile = "";
                    ret = -1;
                    return ret;
                }

                // hash部32バイト (model(7byte) + version(10byte) の後)
                var hashBytes1 = bytes.Skip(17).Take(HashLen).ToArray();

                // Payload はその後
                var payload = bytes.Skip(49).ToArray();

                // secret 付き hash 計算
                var combined = Encoding.ASCII.GetBytes(Secret + model + strVersionFromFile).Concat(payload).ToArray();
                var sha256 = SHA256.Create();
                var hashBytes2 = sha256.ComputeHash(combined);


                // バージョンチェック
                // 0.0.0.290a または 0.0.0.279

                string __str_Version = @"^\d\.\d\.\d\.\d{3}[abc!]?$";
                if (!Regex.IsMatch(strVersionFromFile, __str_Version))
                {
                    strVersionFromFile = "";
                    ret = -1;
                    return ret;
                }

                if (!hashBytes2.SequenceEqual(hashBytes1))
                {
                    ret = -1;
                    return ret;
                }

                // 末尾にアルファベットがついている場合は削除
                // ラベル表示用処理
                // 上記要件からファイルが抜けた場合にリリースされたファームウェアであることを明確にするための「!」は削除する
                if (strVersionFromFile.Substring(strVersionFromFile.Length - 1, 1) == "!")
                {
                    strVersionFromFile = strVersionFromFile.Substring(0, strVersionFromFile.Length - 1);
                }

                ret = 0;
            }
            catch
            {
                ret = -1;
            }

            return ret;
        }



        /// <summary>
        /// Creates the progress window that Access_Controller shows and updates, runs the transfer,
        /// and turns b_ComError into -1 or 0.
        /// </summary>
        async Task<int> UpdateExec()
        {
            

            // ProgWin is a static member of Communication and has to exist before
            // Access_Controller calls Show on it.
            DS60MUComm.Communication.ProgWin = new DS60MUComm.ProgsBar();

            // プログレスバーの表示する文言
            DS60MUComm.Communication.ProgWin.SetLabel(Properties.Resources.UpdatingComment1, Properties.Resources.UpdatingComment2);

            await Access_Controller(Last_File_name);

            if (b_ComError == true)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// The update controls are enabled only when the current interface is USB and a device is
        /// connected.
        /// </summary>
        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LBL1.Content = Properties.Resources.Contoroler_Version_1 + SysPm.rap.rbVER + Properties.Resources.Contoroler_Version_2;
            if( (SysPm.NowIF != EmConnect.USB) || (SysPm.bConnected == false))
            {
                GBX_ALL.IsEnabled = false;
            }
            else
            {
                GBX_ALL.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sends the data after the 49-byte header in packets of up to 512 bytes. Each packet is
        /// the ASCII text "PCbbbb0SUPD" plus the total packet count, the packet index and the data
        /// size as 4-digit uppercase hex, then the data, then "ssss\r". The method waits for each
        /// reply before it reads more bytes, and stops at the first error or cancel.
        /// </summary>
        private static async Task Access_Controller(string str_UpDateFile)
        {
            FileInfo fileInfo = new FileInfo(str_UpDateFile);

            // Payload size, e.g. a file of 1349 bytes gives 1349 - 49 = 1300.
            long l_FileSize = fileInfo.Length - ModelLen - VersionLen - HashLen;
            string str_SendCommand = "";
            string str_SendFooter = "ssss\r";
            string str_rev = "";
            string str_TotalPacketNum = "";
            string str_NowPacket = "";
            string str_PacketSize = "";

            var enc = Encoding.GetEncoding("shift_jis");
            // ASCIIに変換する
            byte[] Footer = enc.GetBytes(str_SendFooter);
            int i_PacketNum;

            // Rounds up: 1300 bytes gives 2 full packets and one of 276, so i_PacketNum is 3.
            if (l_FileSize % 512 == 0)
            {
                i_PacketNum = (int)(l_FileSize / 512);
            }
            else
            {
                i_PacketNum = (int)(l_FileSize / 512) + 1;
            }


            DS60MUComm.Communication.ProgWin.Show();

            int i_NowPacket = 0;
            int i_Packetptr = 0;
            int i_SendLength = 0;

            // A full packet is 23 header characters + 512 data bytes + 5 footer bytes = 540 bytes,
            // which fits in the 1024-byte buffers.
            byte[] ByteData = new byte[1024];
            byte[] SendData = new byte[1024];

            using (FileStream fileStream = new FileStream(str_UpDateFile, FileMode.Open, FileAccess.Read))
            {
                // Skips the 49 header bytes so that reading starts at the payload.
                for (int i = 0; i < (7 + 10 + 32 ); i++)
                {
                    fileStream.ReadByte();
                }


                for (long l_cnt = 0; l_cnt < l_FileSize; l_cnt++)
                {
                    int c = fileStream.ReadByte();

                    ByteData[i_Packetptr++] = (byte)c;

                    if (i_Packetptr == 512)
                    {
                        // For packet 0 of 3 with 512 bytes, the header is
                        // "PCbbbb0SUPD000300000200".
                        str_SendCommand = "PCbbbb0SUPD";

                        str_TotalPacketNum = i_PacketNum.ToString("X04");
                        str_NowPacket = i_NowPacket.ToString("X04");
                        str_PacketSize = i_Packetptr.ToString("X04");

                        str_SendCommand = str_SendCommand + str_TotalPacketNum + str_NowPacket + str_PacketSize;

                        byte[] SendCommand = enc.GetBytes(str_SendCommand);
                        i_SendLength = str_SendCommand.Length + str_SendFooter.Length + i_Packetptr;
                        int j = 0;
                        foreach (var o in SendCommand)
                        {
                            SendData[j++] = o;
                        }
                        for (int i = 0; i < i_Packetptr; i++)
                        {
                            SendData[j++] = ByteData[i];
                        }
                        foreach (var o in Footer)
                        {
                            SendData[j++] = o;
                        }

                        DS60MUComm.Communication.Comm_InternalCommandSet(SendData, i_SendLength);

                        // 本体への送信コマンドを作成
                        byte[] dt = new byte[i_SendLength];
                        Array.Copy(SendData, dt, i_SendLength);

                        str_rev = await Access_Controller_Sub(dt);

                        // 応答を確認
                        if (str_rev.Length > 12)
                        {
                            if (str_rev.Substring(11, 2) != "00")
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
                            DS60MUComm.Communication.ProgWin.Close();
                            return;
                        }

                        // The progress label counts packets from 1, so after packet 0 it shows 1
                        // of i_PacketNum.
                        DS60MUComm.Communication.ProgWin.UpdateLabel(i_NowPacket + 1, i_PacketNum);
                        i_Packetptr = 0;
                        i_NowPacket++;
                    }

                    // Cancel is checked after every byte, but only once the progress window is
                    // hidden; the method then returns with b_ComError set.
                    if (DS60MUComm.Communication.ProgWin.IsVisible == false)
                    {
                        if (DS60MUComm.ProgsBar.GetCancelClicked())
                        {
                            // 「キャンセル」が押された場合
                            b_ComError = true;
                            return;
                        }
                    }
                }

                // 余りのbyte分の送信
                if (i_Packetptr > 0)
                {
                    str_SendCommand = "PCbbbb0SUPD";

                    str_TotalPacketNum = i_PacketNum.ToString("X04");
                    str_NowPacket = i_NowPacket.ToString("X04");
                    str_PacketSize = i_Packetptr.ToString("X04");

                    str_SendCommand = str_SendCommand + str_TotalPacketNum + str_NowPacket + str_PacketSize;
                    
                    byte[] SendCommand = enc.GetBytes(str_SendCommand);
                    i_SendLength = str_SendCommand.Length + str_SendFooter.Length + i_Packetptr;
                    int j = 0;

                    foreach (var o in SendCommand)
                    {
                        SendData[j++] = o;
                    }
                    for (int i = 0; i < i_Packetptr; i++)
                    {
                        SendData[j++] = ByteData[i];
                    }
                    foreach (var o in Footer)
                    {
                        SendData[j++] = o;
                    }


                    DS60MUComm.Communication.Comm_InternalCommandSet(SendData, i_SendLength);

                    byte[] dt = new byte[i_SendLength];
                    Array.Copy(SendData, dt, i_SendLength);

                    str_rev = await Access_Controller_Sub(dt);

                    // 応答を確認
                    if (str_rev.Length > 12)
                    {
                        if (str_rev.Substring(11, 2) != "00")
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
                        DS60MUComm.Communication.ProgWin.Close();
                        return;
                    }

                    DS60MUComm.Communication.ProgWin.UpdateLabel(i_NowPacket + 1, i_PacketNum);


                    i_Packetptr = 0;
                    i_NowPacket++;
                }
            }

            // Reached only after every packet has been acknowledged.
            DS60MUComm.Communication.ProgWin.Close();
        }

        /// <summary>
        /// Sends one packet and returns the reply decoded as Shift_JIS. It returns an empty string
        /// with b_ComError set when the link is closed after the call or the first reply byte is 0.
        /// </summary>
        private static async Task<string> Access_Controller_Sub(byte[] SendCommand)
        {
            string str_response = "";

            byte[] res = await DS60MUComm.Communication.Comm_Access_Contoroller(SendCommand,10000,false);

            // ここで再起動によってUSB通信が自動的に切れたときの処理が必要
            if (DS60MUComm.Communication.IS_Comm_Opened()==false)
            {
                b_ComError = true;
                return str_response;
            }

            if (res[0] == 0)
            {
                b_ComError = true;
            }
            else
            {
                str_response = Encoding.GetEncoding("shift_jis").GetString(res); ;
            }

            return str_response;
        }
    }
}
