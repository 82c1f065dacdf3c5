/*
 * Displays the controller's eight digital inputs and twelve outputs (OA0–OA3, OB0–OB7) as check
 * boxes. While the control is visible and the link is open, it refreshes them from a status query
 * about once a second, and it sends an output write when the user clicks a box. Visibility, Loaded
 * and Unloaded events start and stop a DispatcherTimer. The tick, the Loaded handler and the click
 * handler all lead into Cyclic_IO_Read, the single path that talks to the controller. That method
 * holds a static one-slot semaphore for the whole exchange and drops read-only polls that come
 * less than a second after the previous exchange. Each status reply rewrites the boxes and the
 * static b_Outdata array, which the click handler compares against to build the mask of outputs
 * being changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.IO.Ports;
using DS60MUApp;
using DS60MUComm;

namespace DS60MUApp.CTL_Others
{
    /// <summary>
    /// UserControl_SoftIO.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_SoftIO : UserControl
    {
        // チェックボックスとデータの対応辞書
        private Dictionary<CheckBox, Func<bool>> checkboxBindings;
        private Dictionary<CheckBox, Action<bool>> checkboxWritings;

        // タイマーオブジェクトを作成
        private DispatcherTimer _timer;

        //ソフトI/O画面表示中状態
        private bool b_StartedTimer;

        /// <summary>
        /// Set by a user click and cleared when an exchange takes the semaphore. If it is set again
        /// while that exchange is awaiting the controller, the exchange leaves the check boxes
        /// alone, so a newer click is not overwritten by an older status reply.
        /// </summary>
        private bool b_CheckOutput;

        /// <summary>
        /// Last output states reported by the controller: index 0–3 for OA0–OA3 and 4–11 for
        /// OB0–OB7. Being static, it is shared by every instance, and it is the baseline the click
        /// handler compares against to find which outputs the user changed.
        /// </summary>
        private static bool[] b_Outdata = new bool[12];
        /// <summary>
        /// Result of the latest exchange. It is true when the reply had a zero first byte, was
        /// shorter than 13 characters, or had something other than "00" at positions 11–12. Each
        /// write and each status read resets it before sending.
        /// </summary>
        public static bool b_ComError = false;

        /// <summary>
        /// Start time of the last exchange that passed the throttle. MinValue makes the first
        /// elapsed time very large, so the first poll always runs.
        /// </summary>
        private static DateTime lastCalledTime = DateTime.MinValue;
        /// <summary>
        /// Keeps a timer poll, a Loaded read and a click write from interleaving their commands and
        /// replies by admitting one Cyclic_IO_Read at a time; the constructor creates it with one
        /// slot.
        /// </summary>
        private static SemaphoreSlim semaphoreCom = null;

        /// <summary>
        /// Three uppercase hex digits holding the output bits the user wants on, built by
        /// CheckBox_Click and sent by the next write.
        /// </summary>
        private string str_OutIOData;
        /// <summary>
        /// Three hex digits marking the outputs whose box differs from the last reported state,
        /// sent right after str_OutIOData in the write frame.
        /// </summary>
        private string str_MaskIOData;

        /// <summary>
        /// コンストラクター
        /// </summary>
        public UserControl_SoftIO()
        {
            // Xamlの初期化
            InitializeComponent();

            // Every trigger and run label starts out showing Enabled; UserControl_Loaded replaces
            // these with the controller's settings once a connection exists.
            TXT_TRG0.Text = DS60MUApp.Properties.Resources.Enabled;
            TXT_TRG1.Text = DS60MUApp.Properties.Resources.Enabled;
            TXT_RUN.Text = DS60MUApp.Properties.Resources.Enabled;

            // UIとプロパティの対応を定義
            checkboxBindings = new Dictionary<CheckBox, Func<bool>>
                {
                    { CHK_INPUT0, () => SysPm.rap.rbI0 },
                    { CHK_INPUT1, () => SysPm.rap.rbI1 },
                    { CHK_INPUT2, () => SysPm.rap.rbI2 },
                    { CHK_INPUT3, () => SysPm.rap.rbI3 },
                    { CHK_INPUT4, () => SysPm.rap.rbI4 },
                    { CHK_INPUT5, () => SysPm.rap.rbI5 },
                    { CHK_INPUT6, () => SysPm.rap.rbI6 },
                    { CHK_INPUT7, () => SysPm.rap.rbI7 },
                    { CHK_OUTPUTA0, () => SysPm.rap.rbOA0 },
                    { CHK_OUTPUTA1, () => SysPm.rap.rbOA1 },
                    { CHK_OUTPUTA2, () => SysPm.rap.rbOA2 },
                    { CHK_OUTPUTA3, () => SysPm.rap.rbOA3 },
                    { CHK_OUTPUTB0, () => SysPm.rap.rbOB0 },
                    { CHK_OUTPUTB1, () => SysPm.rap.rbOB1 },
                    { CHK_OUTPUTB2, () => SysPm.rap.rbOB2 },
                    { CHK_OUTPUTB3, () => SysPm.rap.rbOB3 },
                    { CHK_OUTPUTB4, () => SysPm.rap.rbOB4 },
                    { CHK_OUTPUTB5, () => SysPm.rap.rbOB5 },
                    { CHK_OUTPUTB6, () => SysPm.rap.rbOB6 },
                    { CHK_OUTPUTB7, () => SysPm.rap.rbOB7 },
                };

            checkboxWritings = new Dictionary<CheckBox, Action<bool>>
            {
                { CHK_OUTPUTA0, (value) => SysPm.rap.rbOA0 = value },
                { CHK_OUTPUTA1, (value) => SysPm.rap.rbOA1 = value },
                { CHK_OUTPUTA2, (value) => SysPm.rap.rbOA2 = value },
                { CHK_OUTPUTA3, (value) => SysPm.rap.rbOA3 = value },
                { CHK_OUTPUTB0, (value) => SysPm.rap.rbOB0 = value },
                { CHK_OUTPUTB1, (value) => SysPm.rap.rbOB1 = value },
                { CHK_OUTPUTB2, (value) => SysPm.rap.rbOB2 = value },
                { CHK_OUTPUTB3, (value) => SysPm.rap.rbOB3 = value },
                { CHK_OUTPUTB4, (value) => SysPm.rap.rbOB4 = value },
                { CHK_OUTPUTB5, (value) => SysPm.rap.rbOB5 = value },
                { CHK_OUTPUTB6, (value) => SysPm.rap.rbOB6 = value },
                { CHK_OUTPUTB7, (value) => SysPm.rap.rbOB7 = value }
            };

            // チェックボックスの更新
            UpdateCheckBoxes();

            // タイマーオブジェクトを作る
            _timer = new DispatcherTimer(DispatcherPriority.Background);

            // 間隔を決める
            _timer.Interval = new TimeSpan(0, 0, 1);

            // タイマーで呼ぶメソッドを設定
            _timer.Tick += new EventHandler((sender1, e1) =>
            {
                // Each tick asks for a read-only refresh, which the throttle in Cyclic_IO_Read may
                // still skip if the previous exchange began less than 1000 ms earlier.
                RefleshIO();
            });

            // Clears the shared output baseline, so until the first status reply arrives the click
            // mask compares against all outputs off.
            for (int i = 0; i < 12; i++)
            {
                b_Outdata[i] = false;
            }

            // Semaphore の初期化
            semaphoreCom = new SemaphoreSlim(1, 1);

        }

        /// <summary>
        /// Any show or hide first stops polling. Polling restarts only when the control is now
        /// visible and the link is open, so a hidden control does not keep a running timer.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing the flag first makes the b_StartedTimer test below always true; the
            // visibility and link checks alone decide the restart.
            b_StartedTimer = false;
            _timer.Stop();

            if (Check_SoftIO_Display() == true && DS60MUComm.Communication.IS_Comm_Opened() && b_StartedTimer == false)
            {
                b_StartedTimer = true;
                _timer.Start();
            }
        }

        /// <summary>
        /// Enables the controls only when SysPm reports a connection and shows whether each trigger
        /// and the run input are active. It then does an immediate read and starts polling if the
        /// control is visible and the link is open, or stops polling if the control is hidden.
        /// </summary>
        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // When not connected, the whole group box is disabled and the trigger and run labels
            // keep their Enabled default from the constructor.
            if (SysPm.bConnected == false)
            {
                // 使用不可
                GBX_ALL.IsEnabled = false;
            }
            else
            {
                // 使用可能
                GBX_ALL.IsEnabled = true;

                // Each label shows the matching active flag from SysPm.rap as Enabled or Disabled;
                // trigger 1 and run below follow the same pattern.
                if (SysPm.rap.wbTrg0Active == true)
                {
                    TXT_TRG0.Text = DS60MUApp.Properties.Resources.Enabled;
                }
                else
                {
                    TXT_TRG0.Text = DS60MUApp.Properties.Resources.Disabled;
                }

                if (SysPm.rap.wbTrg1Active == true)
                {
                    TXT_TRG1.Text = DS60MUApp.Properties.Resources.Enabled;
                }
                else
                {
                    TXT_TRG1.Text = DS60MUApp.Properties.Resources.Disabled;
                }
                if (SysPm.rap.wbRunActive == true)
                {
                    TXT_RUN.Text = DS60MUApp.Properties.Resources.Enabled;
                    // While run is active, output OA0 cannot be toggled from this screen;
                    // otherwise the box is enabled again.
                    CHK_OUTPUTA0.IsEnabled = false;
                }
                else
                {
                    TXT_RUN.Text = DS60MUApp.Properties.Resources.Disabled;
                    CHK_OUTPUTA0.IsEnabled = true;
                }
            }

            // Only visibility is checked here. The link is tested separately before reading, so a
            // visible control with a closed link neither reads nor starts the timer.
            if (Check_SoftIO_Display() == true)
            {
                SysPm.log.WriteLine("E,softI/O Loaded softI/O start");
                if (DS60MUComm.Communication.IS_Comm_Opened())
                {
                    // The read is started without awaiting. If another exchange began under a
                    // second ago it is skipped, and the timer supplies the next one.
                    Cyclic_IO_Read(false);
                    // Avoids starting the timer a second time when IsVisibleChanged has already
                    // started it.
                    if (b_StartedTimer == false)
                    {
                        b_StartedTimer = true;
                        _timer.Start();
                        SysPm.log.WriteLine("D,softI/O Loaded. softI/O start");
                    }
                }
            }
            else
            {
                // Loaded while hidden stops any poll that is still running.
                SysPm.log.WriteLine("E,softI/O Loaded. softI/O stop");
                if (b_StartedTimer == true)
                {
                    b_StartedTimer = false;
                    _timer.Stop();
                    SysPm.log.WriteLine("D,softI/O Loaded. softI/O stop");
                }
            }
        }

        // チェックボックスを更新するメソッド
        private void UpdateCheckBoxes()
        {
            // Seeds every input and output box from the values cached in SysPm.rap. Only the
            // constructor calls this; later updates come from status replies.
            foreach (var binding in checkboxBindings)
            {
                binding.Key.IsChecked = binding.Value();
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Handles a check box click by encoding all output boxes and the changed ones as two
        /// 12-bit values, then sending them as a write that is followed by a status read.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("D,softI/O CheckBox Click");

            // Clicks do nothing unless polling is running, which requires that the control was
            // visible with the link open.
            if (b_StartedTimer == true)
            {
                // Marks a pending user change so an exchange already awaiting the controller will
                // not overwrite the boxes with its reply.
                b_CheckOutput = true;

                // count1 carries one bit per output: A0–A3 in bits 0–3 and B0–B7 in bits 4–11, so
                // it stays within 0–4095. For example, A0 and B1 checked give 1 + 32 = 33.
                int count1 = 0;
                int count2 = 0;
                if (CHK_OUTPUTA0.IsChecked == true)
                {
                    count1 += 1;
                }
                if (CHK_OUTPUTA1.IsChecked == true)
                {
                    count1 += 2;
                }
                if (CHK_OUTPUTA2.IsChecked == true)
                {
                    count1 += 4;
                }
                if (CHK_OUTPUTA3.IsChecked == true)
                {
                    count1 += 8;
                }

                if (CHK_OUTPUTB0.IsChecked == true)
                {
                    count1 += 16;
                }
                if (CHK_OUTPUTB1.IsChecked == true)
                {
                    count1 += 32;
                }
                if (CHK_OUTPUTB2.IsChecked == true)
                {
                    count1 += 64;
                }
                if (CHK_OUTPUTB3.IsChecked == true)
                {
                    count1 += 128;
                }
                if (CHK_OUTPUTB4.IsChecked == true)
                {
                    count1 += 256;
                }
                if (CHK_OUTPUTB5.IsChecked == true)
                {
                    count1 += 512;
                }
                if (CHK_OUTPUTB6.IsChecked == true)
                {
                    count1 += 1024;
                }
                if (CHK_OUTPUTB7.IsChecked == true)
                {
                    count1 += 2048;
                }

                // count2 sets the same bit for each box that differs from b_Outdata. If only A2
                // was just checked and everything was off before, both count1 and count2 are 4.
                if (CHK_OUTPUTA0.IsChecked != b_Outdata[0])
                {
                    count2 += 1;
                }
                if (CHK_OUTPUTA1.IsChecked != b_Outdata[1])
                {
                    count2 += 2;
                }
                if (CHK_OUTPUTA2.IsChecked != b_Outdata[2])
                {
                    count2 += 4;
                }
                if (CHK_OUTPUTA3.IsChecked != b_Outdata[3])
                {
                    count2 += 8;
                }
                if (CHK_OUTPUTB0.IsChecked != b_Outdata[4])
                {
                    count2 += 16;
                }
                if (CHK_OUTPUTB1.IsChecked != b_Outdata[5])
                {
                    count2 += 32;
                }
                if (CHK_OUTPUTB2.IsChecked != b_Outdata[6])
                {
                    count2 += 64;
                }
                if (CHK_OUTPUTB3.IsChecked != b_Outdata[7])
                {
                    count2 += 128;
                }
                if (CHK_OUTPUTB4.IsChecked != b_Outdata[8])
                {
                    count2 += 256;
                }
                if (CHK_OUTPUTB5.IsChecked != b_Outdata[9])
                {
                    count2 += 512;
                }
                if (CHK_OUTPUTB6.IsChecked != b_Outdata[10])
                {
                    count2 += 1024;
                }
                if (CHK_OUTPUTB7.IsChecked != b_Outdata[11])
                {
                    count2 += 2048;
                }

                // X03 gives three zero-padded uppercase hex digits, which exactly covers 12 bits:
                // 33 becomes "021" and 4095 becomes "FFF".
                str_OutIOData = count1.ToString("X03");
                str_MaskIOData = count2.ToString("X03");
                // The throttle below measures time since the previous exchange and never skips a
                // write. Resetting it to MinValue lets the next exchange run at once.
                lastCalledTime = DateTime.MinValue;
                // output_flag true sends the write before the usual status read; the call is not
                // awaited, so the click handler returns at once.
                Cyclic_IO_Read(true);
            }

        }

        /// <summary>
        /// Visibility is the only condition used to decide whether this screen counts as on
        /// display.
        /// </summary>
        private bool Check_SoftIO_Display()
        {
            return (this.IsVisible);
        }

        /// <summary>
        /// Called by each timer tick; passes output_flag false, so only the status query is sent.
        /// </summary>
        private void RefleshIO()
        {
            SysPm.log.WriteLine("D,softI/O Timer Tick");
            Cyclic_IO_Read(false);
        }

        /// <summary>
        /// Runs one exchange with the controller under the semaphore: optionally a write of
        /// str_OutIOData and str_MaskIOData, then a status query whose reply updates the check
        /// boxes and b_Outdata. It returns without sending when the link is closed, the control is
        /// hidden or a read comes too soon.
        /// </summary>
        private async Task Cyclic_IO_Read(bool output_flag)
        {
            // Waits asynchronously, so callers on the UI thread queue behind a running exchange
            // without blocking the dispatcher.
            await semaphoreCom.WaitAsync();
            try
            {
                // Cleared inside the semaphore so that only a click made while this exchange is
                // awaiting the controller can set it again and hold back the parsing below.
                b_CheckOutput = false;

                Encoding enc = Encoding.GetEncoding("shift_jis");
                byte[] bi = new byte[1024];
                int ilen;
                string strSendCom2;
                string strResponse;

                // These checks run after the wait because the link or the visibility may have
                // changed while this call was queued.
                if (DS60MUComm.Communication.IS_Comm_Opened() == false)
                {
                    return;
                }

                // ソフトI/O画面の表示がされていなかったら
                if (Check_SoftIO_Display() == false)
                {
                    // ソフトI/O画面が表示されていないので、処理をスキップ
                    return;
                }

                DateTime now = DateTime.Now;
                TimeSpan elapsedTime = now - lastCalledTime;
                // A read-only exchange that starts within 1000 ms of the previous one is skipped;
                // a write always goes ahead. A negative elapsed time, for example after the system clock is set
                // back, is not treated as too soon, so polling carries on.
                if (output_flag == false && elapsedTime.TotalMilliseconds >= 0 &&  elapsedTime.TotalMilliseconds < 1000)
                {
                    return;
                }
                // Recorded only for exchanges that pass the throttle, so skipped polls do not push
                // the one-second window forward.
                lastCalledTime = now;

                if (output_flag == true)
                {
                    // The frame is fixed text around the two three-digit hex fields and ends with
                    // a carriage return. With value "004" and mask "004" it reads
                    // PCbbbb0SWOP004004ssss followed by the return.
                    strSendCom2 = "PCbbbb0SWOP" + str_OutIOData + str_MaskIOData + "ssss\r";
                    byte[] biSendCommand = enc.GetBytes(strSendCom2);
                    // The character count is passed as the byte count. This matches because every
                    // character in the frame is ASCII and encodes to one byte in Shift-JIS.
                    ilen = strSendCom2.Length;
                    DS60MUComm.Communication.Comm_InternalCommandSet(biSendCommand, ilen);

                    b_ComError = false;
                    // Awaiting here frees the UI thread while the semaphore keeps other exchanges
                    // waiting.
                    strResponse = await Access_Controller_Sub_bin(biSendCommand);

                    // A reply counts as success only when it is longer than 12 characters and
                    // positions 11 and 12 hold "00". The empty string returned for a failed access
                    // fails the length test.
                    if (strResponse.Length > 12)
                    {
                        if (strResponse.Substring(11, 2) != "00")
                        {
                            b_ComError = true;
                        }
                    }
                    else
                    {
                        b_ComError = true;
                    }

                    // Polling may have been stopped while the write awaited its reply; this
                    // restarts it if the control is still shown and the link open.
                    if (Check_SoftIO_Display() == true && DS60MUComm.Communication.IS_Comm_Opened() == true && b_StartedTimer == false)
                    {
                        b_StartedTimer = true;
                        _timer.Start();
                    }
                }

                // The status query follows every exchange that passed the checks above, with or
                // without a write, so the screen shows the controller's state after any write.
                strSendCom2 = "PCbbbb0SSTSDYNAssss\r";
                byte[] biSendCommand2 = enc.GetBytes(strSendCom2);
                ilen = strSendCom2.Length;
                DS60MUComm.Communication.Comm_InternalCommandSet(biSendCommand2, ilen);

                // From here b_ComError tracks the status read alone; the result of any write above
                // is replaced.
                b_ComError = false;

                var stopwatch = new Stopwatch();
                stopwatch.Start();
                strResponse = await Access_Controller_Sub_bin(biSendCommand2);

                if (strResponse.Length > 12)
                {
                    if (strResponse.Substring(11, 2) != "00")
                    {
                        b_ComError = true;
                    }
                }
                else
                {
                    b_ComError = true;
                }

                // 処理時間を測定する
                stopwatch.Stop();
                // Logs only the status read's round trip to the console; the write, if any, is not
                // included in the measured time.
                Console.WriteLine($"実行時間: {stopwatch.ElapsedMilliseconds} ミリ秒");

                // On any error the boxes and b_Outdata keep their previous states.
                if (b_ComError == true)
                {
                    return;
                }

                // At least 14 characters are needed because the payload starts at index 13.
                if (strResponse.Length <= 13)
                {
                    return;
                }

                if (strResponse.Substring(11, 2) != "00")
                {
                    return;
                }

                // The payload is the text between the 13-character header and the last five
                // characters. For a 40-character reply it is characters 13 to 34, 22 characters
                // long.
                string input = strResponse.Substring(13, strResponse.Length - 13 - 5);

                string[] str_IO;
                int strlen = 0;
                string[] str_splitdata;

                // Skipped when a click arrived during this exchange, so the box the user just
                // changed stays as clicked; the click's own exchange or the next poll brings the
                // screen up to date.
                if (b_CheckOutput == false)
                {
                    // Only a comma-separated list is parsed, so a payload holding a single pair
                    // with no comma leaves every box unchanged.
                    if (input.Contains(","))
                    {

                        // The counting loop below yields the same value as str_IO.Length.
                        str_IO = input.Split(',');
                        strlen = 0;
                        foreach (string s in str_IO)
                        {
                            strlen++;
                        }
                        for (int i = 0; i < strlen; i++)
                        {
                            // Items without '=' are ignored. The text before the '=' picks the
                            // signal, and only a value of exactly "1" means on: "I3=1" checks
                            // CHK_INPUT3, while "I3=0" or "I3=" clears it.
                            if (str_IO[i].Contains("="))
                            {
                                str_splitdata = str_IO[i].Split('=');
                                // Input names only update their boxes; names that match neither
                                // switch are skipped without effect.
                                switch (str_splitdata[0])
                                {
                                    case "I0":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // I0有効
                                            CHK_INPUT0.IsChecked = true;
                                        }
                                        else
                                        {
                                            // I0無効
                                            CHK_INPUT0.IsChecked = false;
                                        }
                                        break;
                                    case "I1":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // I1有効
                                            CHK_INPUT1.IsChecked = true;
                                        }
                                        else
                                        {
                                            // I1無効
                                            CHK_INPUT1.IsChecked = false;
                                        }
                                        break;
                                    case "I2":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // I2有効
                                            CHK_INPUT2.IsChecked = true;
                                        }
                                        else
                                        {
                                            // I2無効
                                            CHK_INPUT2.IsChecked = false;
                                        }
                                        break;
                                    case "I3":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // I3有効
                                            CHK_INPUT3.IsChecked = true;
                                        }
                                        else
                                        {
                                            // I3無効
                                            CHK_INPUT3.IsChecked = false;
                                        }
                                        break;
                                    case "I4":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // I4有効
                                            CHK_INPUT4.IsChecked = true;
                                        }
                                        else
                                        {
                                            // I4無効
                                            CHK_INPUT4.IsChecked = false;
                                        }
                                        break;
                                    case "I5":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // I5有効
                                            CHK_INPUT5.IsChecked = true;
                                        }
                                        else
                                        {
                                            // I5無効
                                            CHK_INPUT5.IsChecked = false;
                                        }
                                        break;
                                    case "I6":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // I6有効
                                            CHK_INPUT6.IsChecked = true;
                                        }
                                        else
                                        {
                                            // I6無効
                                            CHK_INPUT6.IsChecked = false;
                                        }
                                        break;
                                    case "I7":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // I7有効
                                            CHK_INPUT7.IsChecked = true;
                                        }
                                        else
                                        {
                                            // I7無効
                                            CHK_INPUT7.IsChecked = false;
                                        }
                                        break;
                                }
                                // Output names also record the state in b_Outdata, using the same
                                // order as the click handler's bits; for example, OB3 is index 7
                                // and bit 128. Setting IsChecked from code raises no Click event,
                                // so these updates do not send a write.
                                switch (str_splitdata[0])
                                {
                                    case "OA0":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // OA0有効
                                            CHK_OUTPUTA0.IsChecked = true;
                                            b_Outdata[0] = true;
                                        }
                                        else
                                        {
                                            // OA0無効
                                            CHK_OUTPUTA0.IsChecked = false;
                                            b_Outdata[0] = false;
                                        }
                                        break;
                                    case "OA1":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // OA1有効
                                            CHK_OUTPUTA1.IsChecked = true;
                                            b_Outdata[1] = true;
                                        }
                                        else
                                        {
                                            // OA1無効
                                            CHK_OUTPUTA1.IsChecked = false;
                                            b_Outdata[1] = false;
                                        }
                                        break;
                                    case "OA2":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // OA2有効
                                            CHK_OUTPUTA2.IsChecked = true;
                                            b_Outdata[2] = true;
                                        }
                                        else
                                        {
                                            // OA2無効
                                            CHK_OUTPUTA2.IsChecked = false;
                                            b_Outdata[2] = false;
                                        }
                                        break;
                                    case "OA3":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // OA3有効
                                            CHK_OUTPUTA3.IsChecked = true;
                                            b_Outdata[3] = true;
                                        }
                                        else
                                        {
                                            // OA3無効
                                            CHK_OUTPUTA3.IsChecked = false;
                                            b_Outdata[3] = false;
                                        }
                                        break;
                                    case "OB0":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // OB0有効
                                            CHK_OUTPUTB0.IsChecked = true;
                                            b_Outdata[4] = true;
                                        }
                                        else
                                        {
                                            // OB0無効
                                            CHK_OUTPUTB0.IsChecked = false;
                                            b_Outdata[4] = false;
                                        }
                                        break;
                                    case "OB1":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // OB1有効
                                            CHK_OUTPUTB1.IsChecked = true;
                                            b_Outdata[5] = true;
                                        }
                                        else
                                        {
                                            // OB1無効
                                            CHK_OUTPUTB1.IsChecked = false;
                                            b_Outdata[5] = false;
                                        }
                                        break;
                                    case "OB2":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // OB2有効
                                            CHK_OUTPUTB2.IsChecked = true;
                                            b_Outdata[6] = true;
                                        }
                                        else
                                        {
                                            // OB2無効
                                            CHK_OUTPUTB2.IsChecked = false;
                                            b_Outdata[6] = false;
                                        }
                                        break;
                                    case "OB3":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // OB3有効
                                            CHK_OUTPUTB3.IsChecked = true;
                                            b_Outdata[7] = true;
                                        }
                                        else
                                        {
                                            // OB3無効
                                            CHK_OUTPUTB3.IsChecked = false;
                                            b_Outdata[7] = false;
                                        }
                                        break;
                                    case "OB4":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // OB4有効
                                            CHK_OUTPUTB4.IsChecked = true;
                                            b_Outdata[8] = true;
                                        }
                                        else
                                        {
                                            // OB4無効
                                            CHK_OUTPUTB4.IsChecked = false;
                                            b_Outdata[8] = false;
                                        }
                                        break;
                                    case "OB5":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // OB5有効
                                            CHK_OUTPUTB5.IsChecked = true;
                                            b_Outdata[9] = true;
                                        }
                                        else
                                        {
                                            // OB5無効
                                            CHK_OUTPUTB5.IsChecked = false;
                                            b_Outdata[9] = false;
                                        }
                                        break;
                                    case "OB6":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // OB6有効
                                            CHK_OUTPUTB6.IsChecked = true;
                                            b_Outdata[10] = true;
                                        }
                                        else
                                        {
                                            // OB6無効
                                            CHK_OUTPUTB6.IsChecked = false;
                                            b_Outdata[10] = false;
                                        }
                                        break;
                                    case "OB7":
                                        if (str_splitdata[1] == "1")
                                        {
                                            // OB7有効
                                            CHK_OUTPUTB7.IsChecked = true;
                                            b_Outdata[11] = true;
                                        }
                                        else
                                        {
                                            // OB7無効
                                            CHK_OUTPUTB7.IsChecked = false;
                                            b_Outdata[11] = false;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                try
                {
                    // Each early return above passes through here, so the slot is freed after
                    // those exits too. Any exception from Release is swallowed so it cannot escape
                    // the finally block.
                    if (semaphoreCom != null) semaphoreCom.Release();
                }
                catch
                {
                    // No action needed; continue execution  
                }
            }
        }

        static async Task<string> Access_Controller_Sub(string str_SendCommand)
        {
            Encoding sjisEnc = Encoding.GetEncoding("shift_jis");
            byte[] biSendCommand = sjisEnc.GetBytes(str_SendCommand);
            byte[] biResponse = await DS60MUComm.Communication.Comm_Access_Contoroller(biSendCommand, 3000, false);

            // バイト配列を文字列にデコードして表示
            string strResponse = sjisEnc.GetString(biResponse);
            return strResponse;
        }

        /// <summary>
        /// Sends the bytes to the controller with a timeout argument of 3000 and decodes the reply
        /// as Shift-JIS. A reply whose first byte is zero sets b_ComError and yields an empty
        /// string, which the caller's length checks treat as a failed exchange.
        /// </summary>
        static async Task<string> Access_Controller_Sub_bin(byte[] SendCommand)
        {
            string str_response = "";
            byte[] biResponse = await DS60MUComm.Communication.Comm_Access_Contoroller(SendCommand, 3000, false);

            if (biResponse[0] == 0)
            {
                b_ComError = true;
            }
            else
            {
                str_response = Encoding.GetEncoding("shift_jis").GetString(biResponse);
            }
            return str_response;
        }

        /// <summary>
        /// Stops polling when the control is unloaded; UserControl_Loaded starts it again when the
        /// control is loaded while visible with the link open.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("D,softI/O Unloaded");
            b_StartedTimer = false;
            _timer.Stop();
        }
    }
}
