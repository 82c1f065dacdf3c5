/*
 * Moves settings between the app and the connected device, and copies the stored settings into the
 * connection and antenna setting controls. WriteSettingToDevice and ReadSettingFromDevice pick a
 * Com_* routine from the EmWRC/EmRDC value, or send a raw command. Around that they show the
 * confirmation and result dialogs. WriteSettingToDevice can then call DeviceRebootExec, which
 * resets the device, closes the link and can reopen it. InitializeDeviceExec sends a SINI command
 * and, while bReqDeviceInit is set, also reboots through DeviceRebootExec. These methods share the
 * static flags bReqDeviceReboot, bRebooting and bReqDeviceInit through their Get/Set accessors.
 * The Pm2UI_* methods only read SysPm.ap and write its values into WPF controls.
 */
using System;
using System.Threading.Tasks;
using System.Text;
using System.Windows.Controls;
using DS60MUComm;
using DS60MUApp.DIALOG;
using DS60MUApp.CTL_ConnectMenu;
using System.Windows;
using DS60MUApp.CTL_Setting;

namespace DS60MUApp
{
    partial class SysPm
    {
        /// <summary>
        /// 本体の設定値を書き込み
        /// </summary>
        /// <param name="bMsg">確認・完了メッセージを表示するか否か</param>
        /// <param name="emType">書き込み対象</param>
        /// <param name="Command">送信コマンド</param>
        /// <param name="sAddEnd">完了メッセージに付加する文字列</param>
        /// <returns></returns>
        public static async Task<int> WriteSettingToDevice( bool bMsg = true, EmWRC emType = EmWRC.DEFAULT, string Command = "", string sAddEnd= "")
        {
            // In the bDmyEnable branch no Com_* routine runs, so ret keeps this initial value for
            // the later success checks.
            int ret = 0;
            // Both flags start from bMsg: bQuestMsg gates the confirmation question and the
            // reboot, and ShowCmpMsg gates the completion message.
            bool bQuestMsg = bMsg;
            bool ShowCmpMsg = bMsg;

            // This is decided once, before any dialog. It chooses between the reboot and no-reboot
            // confirmation texts and is passed on to DeviceRebootExec as its reconnect switch.
            bool bReconnect = CkNowIfReConnectOk();
            // The preset matters only when bMsg is false: USB keeps Yes and other interfaces get
            // OK. Either way the write proceeds, and the reboot step still needs bQuestMsg, so no
            // reboot follows.
            MessageBoxResult QMesBtnRet = MessageBoxResult.Yes;
            // USB以外は自動で再起動する
            if (NowIF != EmConnect.USB) QMesBtnRet = MessageBoxResult.OK;

            // The else belongs to the inner if, so with bQuestMsg false neither dialog is shown
            // and the preset answer stands.
            if (bQuestMsg)
                if (bReconnect)
                    QMesBtnRet = cMessageBox.Show(Properties.Resources.WriteSettingsToDeviceConfirm, Properties.Resources.Confirm, cMessageBoxButton.RebootYesNoCancel);
                else
                    QMesBtnRet = cMessageBox.Show(Properties.Resources.WriteSettingsToDeviceConfirmNoReboot, Properties.Resources.Confirm, cMessageBoxButton.OKCancel);
            // Yes, OK and No all lead to the write. With RebootYesNoCancel, No means write without
            // reboot, because the reboot step below needs Yes. Any other answer, such as Cancel,
            // skips everything and returns EmReturn.ERR.
            if (QMesBtnRet == MessageBoxResult.Yes || QMesBtnRet == MessageBoxResult.OK || QMesBtnRet == MessageBoxResult.No)
            {
                // This returns a literal 1 rather than an EmReturn value and shows no completion
                // message.
                if (!bConnected)
                {
                    cMessageBox.Show(Properties.Resources.DeviceNotFound);
                    return 1;
                }

                // Each EmWRC value maps to its own Com_* routine, and ret takes that routine's
                // result code.
                if (! bDmyEnable) 
                { 
                    switch (emType) 
                    {
                        case EmWRC.BASE: ret = await Com_AntBaseWrite(); break;

                        // The two flags choose the antennas to write: UHF0 gives (true,false),
                        // UHF1 gives (false,true), and UHF01 writes both.
                        case EmWRC.UHF0: ret = await Com_AntUHFWrite(true, false); break;
                        case EmWRC.UHF1: ret = await Com_AntUHFWrite(false, true); break;
                        case EmWRC.UHF01: ret = await Com_AntUHFWrite(true, true); break;

                        case EmWRC.COMPATI: ret = await Com_AntCompatiWrite(); break;

                        case EmWRC.RS232C: ret = await Com_RS232CWrite(); break;

                        case EmWRC.RS422: ret = await Com_RS422Write(); break;

                        case EmWRC.ETHER: ret = await Com_EthernetWrite(); break;

                        // Only PASS and DEFAULT use the Command argument; every other case builds
                        // its data from the stored settings.
                        case EmWRC.PASS: ret = await Com_PasswordWrite(Command); break;

                        case EmWRC.CTMOUT: ret = await Com_CodeTimeoutWrite(); break;

                        case EmWRC.TRGRUN: ret = await Com_TrigRunWrite(); break;
                        case EmWRC.OTHER: ret = await Com_OtherWrite(); break;
                        case EmWRC.ALL: ret = await Com_AllPmWrite(); break;

                        // DEFAULT sends Command as given through WrcWriteAndCkResponse, with its
                        // second argument set to true.
                        default:    // EmWRC.DEFAULT
                            ret = await WrcWriteAndCkResponse(Command, true);
                            break; 
                    }
                }
                else
                {
                    try
                    {
                        // With bDmyEnable set, SysPm.ap goes into DummyXML instead of the device.
                        // An exception is only shown, and ap is then deep-copied into bkap whether
                        // or not the write threw.
                        WriteAppInfoXMLData(SysPm.ap, DummyXML);
                    }
                    catch (Exception e) 
                    {
                        cMessageBox.Show(e.ToString());
                    }
                    // 変更を記憶しておく。
                    PmDeepCopy(SysPm.ap, ref bkap);
                }
                

                // Three things are needed here: an explicit Yes from the shown dialog, a shown
                // dialog, and a successful write. A failed write or a No answer falls through to
                // the plain completion or failure message.
                if ((QMesBtnRet == MessageBoxResult.Yes) && bQuestMsg && (ret == (int)EmReturn.Success))      // 再起動する場合…エラー発生時は再起動しない。
                {
                    // The main UI is disabled for the whole reboot and re-enabled afterwards. The
                    // null first argument makes DeviceRebootExec skip its own completion message,
                    // so the message below is the only one shown.
                    UIDisableMain();
                    int ret2 = await DeviceRebootExec(null, true, "", bReconnect, sAddEnd);
                    UIEnableMain();

                    // 再起動エラー時の切断処理
                    if ((ret2 != (int)EmReturn.Success) && !Communication.IS_Comm_Opened() )
                    {
                        // The controller is closed and the UI switched to disconnected only when
                        // the reboot failed and the port is not open. ret2 never changes the value
                        // this method returns.
                        Communication.Comm_Close_Contoroller();
                        UI4Disconnect();
                    }

                    // This message appears after any reboot attempt, and sAddEnd is appended to
                    // it. The rebooting flag is then cleared here, because DeviceRebootExec leaves
                    // it set when given a null message.
                    cMessageBox.Show(Properties.Resources.RebootCompleted + sAddEnd, Properties.Resources.Confirm, MessageBoxButton.OK);
                    SetDeviceRebooting(false);
                    // The serial port list is scanned again and the combo box refreshed once the
                    // reboot has finished.
                    GetCOMInfo();               // DS60MUのPCシリアルポートを検索
                    UpdateCOMComboBox();    // 有効なシリアルポートを表示する。
                }
                else if (ShowCmpMsg)
                {
                    // With ShowCmpMsg set and no reboot, the message depends only on the write
                    // result.
                    if (ret == (int)EmReturn.Success)
                        cMessageBox.Show(Properties.Resources.WriteToDeviceCompleted + sAddEnd);
                    else
                        cMessageBox.Show(Properties.Resources.UnableToWrite);
                }
            }
            else
                ret = (int)EmReturn.ERR;
            // Returns 1 when not connected, EmReturn.ERR when the question was declined, and
            // otherwise the Com_* or command result.
            return ret;
        }


        /// <summary>
        /// 本体から設定値を読み込み
        /// </summary>
        /// <param name="ShowCmpMsg">ダイアログを表示するか否か</param>
        /// <param name="Command">問い合わせコマンド</param>
        /// <returns></returns>
        public static async Task<string> ReadSettingFromDevice(bool ShowCmpMsg, EmRDC emType, string Command)
        {
            // An empty string is the failure value. It is returned as-is when the port is not
            // open, and a failed raw command leaves it empty too.
            string str_response = "";
            int ret = (int)EmReturn.Success;

            // Reading checks bOpened, whereas writing checks bConnected.
            if (!bOpened)
            {
                cMessageBox.Show(Properties.Resources.DeviceNotFound);
                return str_response;
            }
            if (!bDmyEnable) 
            { 
                // result is used only by the raw-command case.
                byte[] result;
                switch (emType) 
                {
                    case EmRDC.BASE: ret = await Com_AntBaseRead(); break;
                    case EmRDC.UHF: ret = await Com_AntUHFRead();  break;
                    case EmRDC.COMPATI: ret = await Com_AntCompatiRead();  break;
                    case EmRDC.RS232C: ret = await Com_RS232CRead();  break;
                    case EmRDC.RS422: ret = await Com_RS422Read();  break;
                    case EmRDC.ETHER: ret = await Com_EthernetRead();  break;
                    case EmRDC.OTHER: ret = await Com_OtherRead();  break;
                    case EmRDC.ALL: ret = await Com_AllPmRead(); break;
                    case EmRDC.SER: ret = await Com_SerialNoRead(); break;
                    default:
                        // A raw query is encoded as Shift_JIS and sent with 3000 passed as the
                        // timeout; the reply is decoded with the same encoding.
                        Encoding enc = Encoding.GetEncoding("shift_jis");
                        result = await Communication.Comm_Access_Contoroller(enc.GetBytes(Command), 3000);
                        // An empty reply, or one whose first byte is zero, counts as failure and
                        // leaves str_response empty.
                        if (result.Length < 1 || result[0] == 0)
                        {
                            ret = (int)EmReturn.ERR;
                            break;
                        }
                        str_response = enc.GetString(result);
                        break;
                }
            }
            else
            {
                try
                {
                    // With bDmyEnable set, ap is loaded from DummyXML. An exception is only shown,
                    // and ret stays Success.
                    ReadAppInfoXMLData(ref ap, DummyXML);
                }
                catch (Exception e)
                {
                    cMessageBox.Show(e.ToString());
                }
            }

            // Both messages depend on ShowCmpMsg; the success test uses ret, not the response
            // text.
            if (ret == (int)EmReturn.Success)
            {
                if (ShowCmpMsg) cMessageBox.Show(Properties.Resources.ReadFromDeviceCompleted);
            }
            else
            {
                if (ShowCmpMsg) cMessageBox.Show(Properties.Resources.UnableToRead);
            }

            // The Com_* cases and the bDmyEnable path produce no text, so on success they return
            // "OK". Callers can therefore treat any non-empty result as success and an empty one
            // as failure or no connection.
            if (ret == (int)EmReturn.Success && str_response == "") str_response = "OK";               // WriteにはOKが返ることになっている
            return str_response;
        }


        /// <summary>
        /// 再起動状態をユーザに問いかけるためのフラグを返す
        /// </summary>
        /// <returns></returns>
        public static bool GetReqDeviceRebootStatus()
        {
            // bReqDeviceReboot is set by InitializeDeviceExec before it reboots, and
            // DeviceRebootExec clears it at the end of each non-bDmyEnable run.
            return bReqDeviceReboot;
        }
        /// <summary>
        /// 再起動状態をユーザに問いかけるためのフラグを格納
        /// </summary>
        /// <param name="flg"></param>
        public static void SetReqDeviceRebootStatus(bool flg) 
        { 
            bReqDeviceReboot = flg;
        }

        /// <summary>
        /// 再起動中であるフラグを返す。
        /// </summary>
        /// <returns></returns>
        public static bool GetDeviceRebooting()
        {
            // bRebooting is set by DeviceRebootExec right after its first reset attempt. It is
            // cleared either by DeviceRebootExec, when it shows its own final message, or by
            // WriteSettingToDevice after the reboot.
            return bRebooting;
        }
        /// <summary>
        /// 再起動中であることを示すフラグを格納する。
        /// </summary>
        /// <param name="flg"></param>
        public static void SetDeviceRebooting(bool flg)
        {
            bRebooting = flg;
        }


        /// <summary>
        /// 本体再起動中
        /// </summary>
        /// <param name="sShowMsg"></param>
        /// <param name="bIsReboot"></param>
        /// <param name="sDoingMsg"></param>
        /// <param name="bReConnect"></param>
        /// <returns></returns>
        public static async Task<int> DeviceRebootExec(string sShowMsg = "", bool bIsReboot = true, string sDoingMsg="本体を再起動中です。", bool bReConnect = true, string sAddEnd = "")
        {
            // ret changes only when the port is closed during the reset loop, the user declines a
            // retry, or reconnecting fails.
            int ret = (int)EmReturn.Success;
            // rebootcnt counts retry rounds and stops the loop after three. Each exit path resets
            // it to 0, and it is not read after the loop.
            int rebootcnt = 0;
            log.WriteLine("D,DeviceRebootExec Start");

            // With bDmyEnable set, only the start and end log lines run and Success is returned.
            // Otherwise keep-alive is stopped first, before any reset or close.
            if (bDmyEnable == false)
            {
                // キープアライブ終了
                Communication.StopKeepAlive();
                // A null sDoingMsg suppresses the progress dialog; an empty one is replaced by the
                // default text.
                if (sDoingMsg != null)
                {
                    if (sDoingMsg == "") sDoingMsg = "本体を再起動中です。";
                    cMessageBox.Show2(sDoingMsg, Properties.Resources.Notification, cMessageBoxButton.None, 1);
                    await Task.Delay(16);      // キャンセルボタンを使用可能にする。
                }

                bool bretry;
                // With bIsReboot false, no reset is sent: the link is only closed and optionally
                // reopened.
                if (bIsReboot == true)
                {
                    // 本体再起動中(処理中はずっと再起動中のままにする)
                    // 再起動実行
                    int rest = await Comm_Reset();
                    // In this loop bretry is true when the reset failed.
                    bretry = (rest != (int)EmReturn.Success);
                    // The flag is set even when the first reset failed, and it stays set through
                    // the retries and the reconnect.
                    SetDeviceRebooting(true);
                    // The loop ends at once if the port is closed (ERR) or the last reset
                    // succeeded. Otherwise the user is asked whether to retry. Declining gives
                    // ERR; accepting sends another reset, for at most three extra resets.
                    while (rebootcnt < 3)
                    {
                        // The port check runs before the reset result is looked at, so a closed
                        // port gives ERR even after a successful reset.
                        if (! Communication.IS_Comm_Opened() )
                        {
                            // シリアルポートオープンしていない場合はエラー
                            cMessageBox.Show("再起動できませんでした。", Properties.Resources.Error);
                            cMessageBox.Close();
                            ret = (int)EmReturn.ERR;
                            rebootcnt = 0;
                            break;
                        }
                        if(! bretry)    // (rest == (int)EmReturn.Success)
                        {
                            rebootcnt = 0;
                            break;  // 再起動成功
                        }
                        // The progress dialog is closed before the retry question, so the question
                        // is not hidden behind it.
                        cMessageBox.Close();
                        MessageBoxResult btn = cMessageBox.Show("再起動できませんでした。\r\nもう一度再起動しますか？\r\n", Properties.Resources.Error, cMessageBoxButton.YesNo);
                        cMessageBox.Close();
                        if (btn == MessageBoxResult.Yes)
                        { 
                            // 再起動実行
                            rest = await Comm_Reset();
                            bretry = (rest != (int)EmReturn.Success);
                        }
                        else
                        {
                            ret = (int)EmReturn.ERR;
                            rebootcnt = 0;
                            break;
                        }
                        rebootcnt++;
                    }
                    // 再コネクト前に、本体はリブートしていなくとも一度切る
                    Communication.Comm_Close_Contoroller();
                }
                else
                {
                    // 再起動せずに、一度切る
                    Communication.Comm_Close_Contoroller();
                }

                // The link was closed above in both branches. Reopening waits 3000 ms after a
                // reset, or 3000 + 2000 = 5000 ms when no reset was sent.
                if (bReConnect)
                {
                    // UIメニュー <- 初期接続
                    int iDelayMs =3000;
                    if(bIsReboot == false) iDelayMs += 2000;
                    await Task.Delay(iDelayMs);
                    log.WriteLine($"D,DeviceRebootExec Reconnect after Delay {iDelayMs}");

                    // From here bretry means the open succeeded, the opposite sense from the reset
                    // loop.
                    bretry = false;
                    // Up to three open attempts are made, 500 ms apart. The loop stops early on
                    // success, on a cancelled password, on any of the three status flags, or on
                    // any interface other than USB, so non-USB links get one attempt.
                    for (int i = 0; i < 3; i++)
                    {
                        // 再接続処理
                        bretry = await Communication.Comm_Open_Contoroller();
                        if (bretry || Communication.bPasswordCanceled || Communication.Com_Get_EtherCompatiFlg() || Communication.Com_Get_SerialCompatiNgFlg() || Communication.Com_Get_StatusNgFlg() || NowIF != EmConnect.USB)
                        {
                            break;
                        }
                        await Task.Delay(500);
                        log.WriteLine($"E,Comm connecting... open retry={i}");
                    }
                    // The progress dialog is closed before any result message is shown.
                    cMessageBox.Close();

                    if (bretry)
                    {
                        log.WriteLine($"D,DeviceRebootExec Reconnect successful");
                        // A null sShowMsg skips the message and also leaves bRebooting set, so the
                        // caller must clear it. An empty sShowMsg becomes the standard
                        // reboot-completed text plus sAddEnd.
                        if (sShowMsg != null)
                        {
                            sShowMsg = sShowMsg == "" ? Properties.Resources.RebootCompleted : sShowMsg;
                            sShowMsg += sAddEnd;
                            cMessageBox.Show(sShowMsg, Properties.Resources.Confirm, MessageBoxButton.OK);
                            SetDeviceRebooting(false);
                        }
                    }
                    else
                    {
                        // リブートしていない場合。
                        // リブートはしたが、接続に失敗したか
                        log.WriteLine($"D,DeviceRebootExec Reconnect Failed");
                        // On a failed reopen, the method shows the not-connected error, clears the
                        // rebooting flag, switches the main page to the connect menu and returns
                        // ERR.
                        cMessageBox.Show(GetMsgNotConnected(), Properties.Resources.Error);
                        SetDeviceRebooting(false);
                        // UIメニュー <-　接続メニュー
                        mainWin.page_MainMenu.ShowConnectMenu();
                        ret = (int)EmReturn.ERR;
                    }
                }
                else
                {
                    // 切断処理
                    log.WriteLine($"D,DeviceRebootExec Not Reconnect");
                    // Without reconnecting, the UI is put into the disconnected state, and the
                    // completion message is optional as in the reconnect branch.
                    UI4Disconnect();    // 切断状態
                    if (sShowMsg != null)
                    {
                        cMessageBox.Close();        // ShowConnecting
                        sShowMsg = sShowMsg == "" ? Properties.Resources.RebootCompleted : sShowMsg;
                        sShowMsg += sAddEnd;
                        cMessageBox.Show(sShowMsg, Properties.Resources.Confirm, MessageBoxButton.OK);
                        // This short delay follows the message before the rebooting flag is
                        // cleared.
                        await Task.Delay(33);         // wait disp message
                        SetDeviceRebooting(false);
                    }
                }
                // Both the reconnect and disconnect paths end here, clearing the reboot request
                // and closing any dialog still open.
                SetReqDeviceRebootStatus(false);
                cMessageBox.Close();        // ShowConnecting
            }

            log.WriteLine("D,DeviceRebootExec End");
            return ret;
        }

        /// <summary>
        /// 本体初期化が必要であることの是非のフォラグステータスを返す。
        /// </summary>
        /// <returns></returns>
        public static bool GetReqDeviceInitStatus()
        {
            // InitializeDeviceExec reboots only while this flag is set and bReboot is true, and it
            // clears the flag after the reboot.
            return bReqDeviceInit;
        }
        /// <summary>
        /// 本体初期化が必要であることのフラグステータスを格納する。
        /// </summary>
        /// <param name="flg"></param>
        public static void SetReqDeviceInitStatus(bool flg) 
        { 
            bReqDeviceInit = flg;
        }

        /// <summary>
        /// 本体初期化
        /// 設定コマンドSINIを使用しているため、設定ファイルの読み込み前に実施すること。
        /// </summary>
        /// <param name="level">値は0=基本、1=拡張 ext.level=1なら非拡張を初期化、2なら拡張を初期化。</param>
        /// <returns></returns>
        public static async Task<int> InitializeDeviceExec(int level = 1, bool bReboot = true)
        {
            // ret stays Success unless the device rejects or garbles the reply. A failed reboot
            // afterwards does not change it.
            log.WriteLine("D,InitializeDeviceExec Start");
            int ret = (int)EmReturn.Success;
            // Set once the device has accepted SINI; an exception after that (in the reboot) does
            // not make the initialization fail.
            bool bInitDone = false;

            // With bDmyEnable set, nothing is sent and Success is returned.
            if (bDmyEnable == true)
            {
                log.WriteLine("D,InitializeDeviceExec End on dummy connect");
                return ret;
            }

            try
            {
                // Every path through the body either returns or sets bLoop to false, so the body
                // runs once.
                bool bLoop = true;
                while (bLoop == true)
                {
                    // 本体初期化
                    Encoding enc = Encoding.GetEncoding("shift_jis");

                    //送信コマンド作成
                    string result = "PCcccc0SINI";
                    // The command is "PCcccc0SINI", then a level digit, then "CKSU\r". Level 1
                    // gives "PCcccc0SINI0CKSU\r" and level 2 gives "PCcccc0SINI1CKSU\r". Any other
                    // level adds no digit.
                    switch (level)
                    {
                        case 1: result += "0"; break;
                        case 2: result += "1"; break;
                    }
                    result += "CKSU\r";

                    // cdata is handed to Comm_InternalCommandSet along with the string length.
                    byte[] cdata = enc.GetBytes(result);

                    // オートモード取得防止
                    Communication.Comm_InternalCommandSet(cdata, result.Length);

                    // The buffer is decoded again after that call, so what is sent is whatever
                    // cdata holds after Comm_InternalCommandSet, not the string built above.
                    string sCmdStr = enc.GetString(cdata);
                    // 本体初期化
                    byte[] data = await Communication.Comm_Access_Contoroller(enc.GetBytes(sCmdStr), 3000);
                    string sRecv = enc.GetString(data);

                    // A reply of one zero byte is treated as failure; this returns before
                    // bInitDone is set.
                    if (data.Length == 1 && data[0] == 0x0)
                    {
                        ret = (int)EmReturn.ERR;
                        return ret;
                    }

                    // The reply must be longer than 12 characters, because the status read next
                    // spans indexes 11 and 12.
                    if(sRecv.Length <=12 || sRecv == null)
                    {
                        // sRecvが認識できるデータでない場合の判定
                        ret = (int)EmReturn.ERR;
                        return ret;
                    }
                    // Only "00" at indexes 11–12 counts as accepted; any other pair returns ERR.
                    if (sRecv.Substring(11, 2) != "00")
                    {
                         ret = (int)EmReturn.ERR;
                         return ret;
                    }

                    log.WriteLine($"D,initializeation successful");
                    // From here on an exception leaves ret as Success, because the device has
                    // already accepted SINI.
                    bInitDone = true;

                    // The completion text depends on the interface, as in the write confirmation.
                    if (NowIF == EmConnect.USB)
                        cMessageBox.Show(Properties.Resources.InitializationCompleted);
                    else
                        cMessageBox.Show(Properties.Resources.InitializationCompletedNoReboot);

                    bLoop = false;

                    //本体再起動中
                    while (bReboot && SysPm.GetReqDeviceInitStatus())
                    {
                        // ret is Success at this point, so this branch runs on the first pass. It
                        // sets the reboot request, reboots with DeviceRebootExec defaults (reset,
                        // default message, reconnect) and clears bReqDeviceInit.
                        if (ret == (int)EmReturn.Success)
                        {
                            //本体リセット
                            SysPm.SetReqDeviceRebootStatus(true);
                            int rest = await SysPm.DeviceRebootExec();
                            if (rest != (int)EmReturn.Success)
                            { 
                                // A failed reboot only switches the UI to disconnected; the
                                // returned value stays Success.
                                UI4Disconnect();
                            }
                            SysPm.SetReqDeviceInitStatus(false);
                            bLoop = false;
                            break;
                        }

                        //初期化エラー
                        if (cMessageBox.Show(Properties.Resources.InitializationFailed, Properties.Resources.Error, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                        {
                            //ステータス解除
                            SysPm.SetReqDeviceInitStatus(false);
                            break;
                        }
                    }
                }
                // This normal exit returns Success whether or not a reboot ran.
                log.WriteLine("D,InitializeDeviceExec successful End");
                return ret;
            }
            catch (Exception) 
            {
                // Success is returned only if the exception came after the device accepted SINI;
                // otherwise the result is ERR.
                if (!bInitDone) ret = (int)EmReturn.ERR;
                return ret;
            }
        }
        /// <summary>
        /// 本体から切断処理
        /// </summary>
        public static void DisconnectDevice()
        {
            // The controller is closed only when connected, but the UI is always switched to the
            // disconnected state.
            if(bConnected)
                Communication.Comm_Close_Contoroller();
            UI4Disconnect();
        }


        public static void OpenMainMenu() 
        {
            // Without a main window the method does nothing.
            MainWindow mainWin = SysPm.mainWin;
            if (mainWin != null)
            {
                // Without a device, the user must confirm going to the main menu. On No nothing
                // changes; otherwise the UI initialisation runs before the page is filled.
                if (bConnected == false)
                {
                    if (cMessageBox.Show(Properties.Resources.ToMainMenuWithNoDevice, "", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        return;
                    }
                    bAllInitEnd = false;			//本来はbConnected==trueでも、ダミーで、反転する必要がある場合もある。
                    UI2pm_Init();
                }
                else
                {
                    // 誤って上位のPageChangeIsUnloadを実行させないように一度falseにしている
                    bAllInitEnd = false;
                }

                // bMainMenu is set before Pm2UI_Main fills the page, and the page is navigated to
                // only after bAllInitEnd is true again.
                SysPm.bMainMenu = true;
                Pm2UI_Main();
                // 上位でPageChangeIsUnloadを実行させるために、あとでtrueにしている
                bAllInitEnd = true;

                mainWin.PageFrame.Navigate(mainWin.page_MainMenu);
            }
        }


        public static void Pm2UI_Connect() { 
            // The value is saved before the checkbox is ticked and written back afterwards, so any
            // change to ap.AutoConnect made while the checkbox is set is undone. The checkbox is
            // only ticked here, never cleared.
            EmConnect AutoConnect = SysPm.ap.AutoConnect;

            if (SysPm.ap.bAutoConnectFlg)
            {
                mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CHK_AutoConnect.IsChecked = true;
                SysPm.ap.AutoConnect = AutoConnect;
            }

            UserControl_ConnectRS232C conn232c = mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectRS232C;
            // Apart from the port name, these combo values are enum numbers as strings. For
            // example, a baud rate enum whose number is 3 selects the item whose value is "3".
            conn232c.comboBox1.SelectedValue = SysPm.ap.sComNo232c;
            conn232c.comboBox2.SelectedValue = ((int)SysPm.ap.DataBits232c).ToString();
            conn232c.comboBox3.SelectedValue = ((int)SysPm.ap.Parity232c).ToString();
            conn232c.comboBox4.SelectedValue = ((int)SysPm.ap.StopBits232c).ToString();
            conn232c.comboBox5.SelectedValue = ((int)SysPm.ap.BaudRate232c).ToString();
            conn232c.comboBox7.SelectedValue = ((int)SysPm.ap.handshake232c).ToString();

            UserControl_ConnectRS422 conn422 = mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectRS422;
            conn422.comboBox1.SelectedValue = SysPm.ap.sComNo422;
            conn422.comboBox2.SelectedValue = ((int)SysPm.ap.DataBits422).ToString();
            conn422.comboBox3.SelectedValue = ((int)SysPm.ap.Parity422).ToString();
            conn422.comboBox4.SelectedValue = ((int)SysPm.ap.StopBits422).ToString();
            conn422.comboBox5.SelectedValue = ((int)SysPm.ap.BaudRate422).ToString();
            // The station number is written in its own ToString form, without an enum cast.
            conn422.comboBox6.SelectedValue = SysPm.ap.Station422.ToString();
            conn422.comboBox7.SelectedValue = ((int)SysPm.ap.Wires422).ToString();
            conn422.comboBox8.SelectedValue = ((int)SysPm.ap.TR422).ToString();
            conn422.comboBox9.SelectedValue = ((int)SysPm.ap.handshake422).ToString();

            UserControl_ConnectIPV4 connIPv4 = mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectIPV4;
            string[] sWkSts = SysPm.ap.IPv4Address.Split('.');
            for (int i = 0; (i < sWkSts.Length && i < 4); i++)
            {
                switch (i)
                {
                    case 0:
                        connIPv4.TXT_Station1.Text = sWkSts[0];
                        break;
                    case 1:
                        connIPv4.TXT_Station2.Text = sWkSts[1];
                        break;
                    case 2:
                        connIPv4.TXT_Station3.Text = sWkSts[2];
                        break;
                    case 3:
                        connIPv4.TXT_Station4.Text = sWkSts[3];
                        break;
                }
            }
            connIPv4.comboBoxPort.SelectedValue = ((int)SysPm.ap.IPv4Port).ToString();

            UserControl_ConnectIPV6 connIPv6 = mainWin.page_ConnectMenu.CTL_ConnectDS60MU.CTL_ConnectIPV6;
            // The IPv6 address goes whole into a single text box; the port uses the same
            // numeric-string form as IPv4.
            connIPv6.TXT_Station1.Text = SysPm.ap.IPv6Address;
            connIPv6.comboBoxPort.SelectedValue = ((int)SysPm.ap.IPv6Port).ToString();
        }


        #region アンテナ(ベースバンド、Microのみ)
        /// <summary>
        /// クイックセットアップ(アンテナ(ベースバンド、Microのみ))
        /// </summary>
        public static void Pm2UI_WizardAntBase() 
        {
            // The quick-setup page and the main antenna page share one filler, so a change to
            // Pm2UI_AntBase affects both.
            Pm2UI_AntBase(mainWin.page_ConnectMenu.CTL_InitialSetting.WizardAntBase);
        }

        /// <summary>
        /// メニュー > アンテナ設定(ベースバンド、Microのみ)
        /// </summary>
        public static void Pm2UI_MainAntBase() 
        {
            Pm2UI_AntBase(mainWin.page_MainMenu.CTL_AntennaSettings.CTL_AntennaSetting1);
        }

        /// <summary>
        /// Each stored enum is turned into the tag string of a combo item. Values without their own
        /// case use the default item shown with it.
        /// </summary>
        public static void Pm2UI_AntBase(UserControl_StandardSettings UCL_AntBase)
        {
            // Any operation mode other than Compatibility shows as Standard.
            if (SysPm.ap.wOpeMode != EmOpeMode.CompatibilityMode)
            {
                if ((string)UCL_AntBase.comboBoxOpeMode.SelectedValue != "Standard")
                    UCL_AntBase.comboBoxOpeMode.SelectedValue = "Standard";
            }
            else
            {
                if ((string)UCL_AntBase.comboBoxOpeMode.SelectedValue != "Compatibility")
                    UCL_AntBase.comboBoxOpeMode.SelectedValue = "Compatibility";
            }
            // Any compatibility host other than RS422 is shown as RS232C.
            switch (SysPm.ap.wCMPTIF)
            {
                case EmCMPTIF.RS422:
                    UCL_AntBase.comboBoxCompatibilityHost.SelectedValue = "RS422";
                    break;
                default:
                    UCL_AntBase.comboBoxCompatibilityHost.SelectedValue = "RS232C";
                    break;
            }
            // Antenna 0 and antenna 1 use the same mappings, so the CMB_0x and CMB_1x switches
            // must be changed together.
            switch (SysPm.ap.wAnt0)
            {
                case EmAntenna.NotConnected: default: UCL_AntBase.CMB_01.SelectedValue = "None"; break;
                case EmAntenna.RFIDAntennaMicroWave: UCL_AntBase.CMB_01.SelectedValue = "Micro"; break;
                case EmAntenna.RFIDReaderUHF: UCL_AntBase.CMB_01.SelectedValue = "UHF"; break;
            }
            if (!SysPm.ap.wbExtPwAnt0)
            {
                UCL_AntBase.CMB_02.SelectedValue = "Disable";
            }
            else
            {
                UCL_AntBase.CMB_02.SelectedValue = "Enable";
            }
            switch (SysPm.ap.wAnt0Mode)
            {
                case EmAntMode.MicrowaveCommunication: default: UCL_AntBase.CMB_03.SelectedValue = "Micro"; break;    // "Microwave Communication(Microwave only)"
                case EmAntMode.UHFConversionCommunication: UCL_AntBase.CMB_03.SelectedValue = "UHFC"; break;    // "UHF Conversion Communication"
                case EmAntMode.UHFDirectCommunication: UCL_AntBase.CMB_03.SelectedValue = "UHFD"; break;    // "UHF Direct Communication"
                case EmAntMode.MicrowaveUHFCombinedCommunication: UCL_AntBase.CMB_03.SelectedValue = "UHF-Micro"; break;    // "Microwave/UHF Combined Communication"
            }
            // EthernetPort0 is also the fallback for unknown interface values.
            switch (SysPm.ap.wAnt0UHFDCommDIF)
            {
                case EmAntUHFDirectCommDedicatedIF.RS232C: UCL_AntBase.CMB_04.SelectedValue = "RS232C"; break;
                case EmAntUHFDirectCommDedicatedIF.RS422: UCL_AntBase.CMB_04.SelectedValue = "RS422"; break;
                case EmAntUHFDirectCommDedicatedIF.EthernetPort0: default: UCL_AntBase.CMB_04.SelectedValue = "EthPort0"; break;
                case EmAntUHFDirectCommDedicatedIF.EthernetPort1: UCL_AntBase.CMB_04.SelectedValue = "EthPort1"; break;
            }
            switch (SysPm.ap.wAnt1)
            {
                case EmAntenna.NotConnected: default: UCL_AntBase.CMB_11.SelectedValue = "None"; break;
                case EmAntenna.RFIDAntennaMicroWave: UCL_AntBase.CMB_11.SelectedValue = "Micro"; break;
                case EmAntenna.RFIDReaderUHF: UCL_AntBase.CMB_11.SelectedValue = "UHF"; break;
            }
            if (!SysPm.ap.wbExtPwAnt1)
            {
                UCL_AntBase.CMB_12.SelectedValue = "Disable";
            }
            else
            {
                UCL_AntBase.CMB_12.SelectedValue = "Enable";
            }
            switch (SysPm.ap.wAnt1Mode)
            {
                case EmAntMode.MicrowaveCommunication: default: UCL_AntBase.CMB_13.SelectedValue = "Micro"; break;    // "Microwave Communication(Microwave only)"
                case EmAntMode.UHFConversionCommunication: UCL_AntBase.CMB_13.SelectedValue = "UHFC"; break;    // "UHF Conversion Communication"
                case EmAntMode.UHFDirectCommunication: UCL_AntBase.CMB_13.SelectedValue = "UHFD"; break;    // "UHF Direct Communication"
                case EmAntMode.MicrowaveUHFCombinedCommunication: UCL_AntBase.CMB_13.SelectedValue = "UHF-Micro"; break;    // "Microwave/UHF Combined Communication"
            }
            switch (SysPm.ap.wAnt1UHFDCommDIF)
            {
                case EmAntUHFDirectCommDedicatedIF.RS232C: UCL_AntBase.CMB_14.SelectedValue = "RS232C"; break;
                case EmAntUHFDirectCommDedicatedIF.RS422: UCL_AntBase.CMB_14.SelectedValue = "RS422"; break;
                case EmAntUHFDirectCommDedicatedIF.EthernetPort0: default: UCL_AntBase.CMB_14.SelectedValue = "EthPort0"; break;
                case EmAntUHFDirectCommDedicatedIF.EthernetPort1: UCL_AntBase.CMB_14.SelectedValue = "EthPort1"; break;
            }
            // The tag strings "CmdRsidence" and "CmdRestration" are kept exactly as written, since
            // they must match the combo item values.
            switch (SysPm.ap.wComMeth)
            {
                case EmComMeth.OnDemandExecutionMethod: default: UCL_AntBase.CMB_21.SelectedValue = "OnDemand"; break;
                case EmComMeth.CommandResidence: UCL_AntBase.CMB_21.SelectedValue = "CmdRsidence"; break;
                case EmComMeth.CommandRegistration: UCL_AntBase.CMB_21.SelectedValue = "CmdRestration"; break;
                case EmComMeth.AntennaScan: UCL_AntBase.CMB_21.SelectedValue = "AntennaScan"; break;
            }
            switch (SysPm.ap.wRespMeth)
            {
                case EmResponseMethod.AutoResponseMethod: default: UCL_AntBase.CMB_22.SelectedValue = "Auto"; break;
                case EmResponseMethod.ResponseRequestMethod: UCL_AntBase.CMB_22.SelectedValue = "Request"; break;
            }

            // The handler is called directly with null sender and arguments after every value is
            // set, so it must accept nulls, and it sees the final operation mode.
            UCL_AntBase.ComboBoxOpeMode_SelectionChanged(null, null);     // activeに設定
        }
        #endregion
        #region アンテナ(UHF、RS-232C/RS-422)
        /// <summary>
        /// クイックセットアップ(アンテナ(UHF、RS-232C/RS-422))
        /// </summary>
        static public void Pm2UI_WizardAntUHF()
        {
            // The same filler serves both the quick-setup UHF page and the main menu UHF page.
            Pm2UI_AntUHF(mainWin.page_ConnectMenu.CTL_InitialSetting.WizardAntUHF);
        }
        /// <summary>
        /// メニュー > アンテナ設定(UHF、RS-232C/RS-422)
        /// </summary>
        static public void Pm2UI_MainAntUHF()
        {
            Pm2UI_AntUHF(mainWin.page_MainMenu.CTL_AntennaSettings.CTL_AntennaSetting2);
        }

        /// <summary>
        /// アンテナ(UHF、RS-232C/RS-422)
        /// </summary>
        static public void Pm2UI_AntUHF(CTL_Setting.UserControl_Antenna UCL_AntUHF)
        {
            // Serial fields use the enum-number string pattern, and the station number is written
            // in decimal.
            UCL_AntUHF.comboBox1_0.SelectedValue = ((int)SysPm.ap.wDataBitsAnt0).ToString();
            UCL_AntUHF.comboBox2_0.SelectedValue = ((int)SysPm.ap.wParityAnt0).ToString();
            UCL_AntUHF.comboBox3_0.SelectedValue = ((int)SysPm.ap.wStopBitsAnt0).ToString();
            UCL_AntUHF.comboBox4_0.SelectedValue = ((int)SysPm.ap.wBaudRateAnt0).ToString();
            UCL_AntUHF.comboBox5_0.SelectedValue = SysPm.ap.wStationAnt0.ToString();
            // The wiring, termination and response switches set localised text and have no
            // default, so an unmatched value leaves the old text in place.
            switch (SysPm.ap.wWires422Ant0)
            {
                case Em422Wires.TwoWire: UCL_AntUHF.textBox6_0.Text = Properties.Resources.TwoWire; break;
                case Em422Wires.FourWire: UCL_AntUHF.textBox6_0.Text = Properties.Resources.FourWire; break;
            }
            switch (SysPm.ap.wTRAnt0)
            {
                case EmTerminationResistance.NotTerminated: UCL_AntUHF.textBox7_0.Text = Properties.Resources.Disabled; break;
                case EmTerminationResistance.Terminated: UCL_AntUHF.textBox7_0.Text = Properties.Resources.Available; break;
            }
            switch (SysPm.ap.wResMethAnt0)
            {
                case EmResponseMethod.AutoResponseMethod: UCL_AntUHF.textBox8_0.Text = Properties.Resources.AutoResponseMethod; break;
                case EmResponseMethod.ResponseRequestMethod: UCL_AntUHF.textBox8_0.Text = Properties.Resources.ResponseRequestMethod; break;
            }

            // Antenna 1 repeats the antenna 0 layout with the _1 controls.
            UCL_AntUHF.comboBox1_1.SelectedValue = ((int)SysPm.ap.wDataBitsAnt1).ToString();
            UCL_AntUHF.comboBox2_1.SelectedValue = ((int)SysPm.ap.wParityAnt1).ToString();
            UCL_AntUHF.comboBox3_1.SelectedValue = ((int)SysPm.ap.wStopBitsAnt1).ToString();
            UCL_AntUHF.comboBox4_1.SelectedValue = ((int)SysPm.ap.wBaudRateAnt1).ToString();
            UCL_AntUHF.comboBox5_1.SelectedValue = SysPm.ap.wStationAnt1.ToString();
            switch (SysPm.ap.wWires422Ant1)
            {
                case Em422Wires.TwoWire: UCL_AntUHF.textBox6_1.Text = Properties.Resources.TwoWire; break;
                case Em422Wires.FourWire: UCL_AntUHF.textBox6_1.Text = Properties.Resources.FourWire; break;
            }
            switch (SysPm.ap.wTRAnt1)
            {
                case EmTerminationResistance.NotTerminated: UCL_AntUHF.textBox7_1.Text = Properties.Resources.Disabled; break;
                case EmTerminationResistance.Terminated: UCL_AntUHF.textBox7_1.Text = Properties.Resources.Available; break;
            }
            switch (SysPm.ap.wResMethAnt1)
            {
                case EmResponseMethod.AutoResponseMethod: UCL_AntUHF.textBox8_1.Text = Properties.Resources.AutoResponseMethod; break;
                case EmResponseMethod.ResponseRequestMethod: UCL_AntUHF.textBox8_1.Text = Properties.Resources.ResponseRequestMethod; break;
            }
        }
        #endregion

        /// <summary>
        /// Only the antenna 0 fields are used for these connection settings.
        /// </summary>
        static public void Pm2UI_RDWT_ConnectionSettings(UserControl_WCRFIDSP_ConnectionSettings UCL_WCRFIDSP_CS)
        {
            UCL_WCRFIDSP_CS.comboBox2.SelectedValue = ((int)SysPm.ap.wDataBitsAnt0).ToString();
            UCL_WCRFIDSP_CS.comboBox3.SelectedValue = ((int)SysPm.ap.wParityAnt0).ToString();
            UCL_WCRFIDSP_CS.comboBox4.SelectedValue = ((int)SysPm.ap.wStopBitsAnt0).ToString();
            UCL_WCRFIDSP_CS.comboBox5.SelectedValue = ((int)SysPm.ap.wBaudRateAnt0).ToString();
            // Here the station is formatted as two-digit uppercase hex, so 10 selects "0A"; the
            // antenna page writes the same value as "10".
            UCL_WCRFIDSP_CS.comboBox6.SelectedValue = SysPm.ap.wStationAnt0.ToString("X02");

            // These three fields select numeric-string combo values here, whereas Pm2UI_AntUHF
            // shows them as localised text.
            UCL_WCRFIDSP_CS.comboBox7.SelectedValue = ((int)SysPm.ap.wWires422Ant0).ToString();
            UCL_WCRFIDSP_CS.comboBox8.SelectedValue = ((int)SysPm.ap.wTRAnt0).ToString();
            UCL_WCRFIDSP_CS.comboBox9.SelectedValue = ((int)SysPm.ap.wResMethAnt0).ToString();
        }
    }
}
