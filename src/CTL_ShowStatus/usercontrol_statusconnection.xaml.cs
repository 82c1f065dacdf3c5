/*
 * Shows the device's condition and connection status in a WPF user control and polls it on a
 * DispatcherTimer while the "COND" status sub-tab is shown. On load it does one query (STAT, then
 * DYNA through SysPm), refreshes the labels and starts the timer if auto-get is checked. Each tick
 * stops the timer, repeats the query, pads the cycle to a fixed length and restarts the timer only
 * if the page, tab and checkbox still call for it. Update_Labels renders the values cached in
 * SysPm and SysPm.rap, and Unloaded stops polling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;

using System.Windows.Threading;

namespace DS60MUApp.CTL_ShowStatus
{
    /// <summary>
    /// UserControl_StatusConnection.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_StatusConnection : UserControl
    {
        /// <summary>
        /// The timer is restarted by hand after each tick, so the 50 ms interval is only the gap
        /// between a restart and the next tick, not the polling period.
        /// </summary>
        private readonly DispatcherTimer timer;
        public UserControl_StatusConnection()
        {
            this.InitializeComponent();

            // DispatherTimerの初期化と設定
            this.timer = new DispatcherTimer();
            this.timer.Interval = TimeSpan.FromMilliseconds(50);     // Timerの速度を50msに設定
            this.timer.Tick += this.TimerTick;              // タイマーが発火したら、TimerTick を実行
        }
        /// <summary>
        /// DispatcherTimer の開始
        /// </summary>
        public void StatusCOND_TickStart()
        {
            this.timer.Start();
        }
        /// <summary>
        /// DispatcherTimer が発火したら、ステータスを取得して表示を更新する処理
        /// </summary>
        /// <param name="sender">an object</param>
        /// <param name="e">e object</param>
        private async void TimerTick(object sender, EventArgs e)
        {
            SysPm.log.WriteLine("D,STATUS COND Tick");
            // Stopping first keeps a second tick from firing while this async handler awaits the
            // device; the timer runs again only through the restart at the end.
            this.timer.Stop();
            // During shutdown the handler returns without restarting the timer, so polling ends.
            if (MainWindow.bClosing == true)
            {
                return;
            }

            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            bool bRes = false;
            // In dummy mode or with the link closed, no query is sent and bRes stays false, but
            // the labels are still refreshed from the cached values.
            if (!SysPm.bDmyEnable && DS60MUComm.Communication.IS_Comm_Opened())
            {
                // DYNA is requested only when STAT succeeded, so bRes ends true only if both
                // succeed.
                bRes = await SysPm.Comm_S_Status_STAT();
                if (bRes)
                {
                    bRes = await SysPm.Comm_S_Status_DYNA();
                }
            }

            this.Update_Labels();

            // UI4Connect(false) is called only after a fully successful poll.
            if (bRes)
                SysPm.UI4Connect(false);

            sw.Stop();
            long lngt = sw.ElapsedMilliseconds;
            // Pads work plus wait to about 890 ms: 200 ms elapsed gives 950 - 200 - 60 = 690 ms of
            // delay, and with the 50 ms interval a cycle takes about 940 ms. At 890 ms or more
            // elapsed, lngt is not positive and no delay is added.
            lngt = 950 - lngt;
            lngt -= 60;

            SysPm.log.WriteLine(string.Format("D, {0} ms wait", lngt));

            if (lngt > 0)
                await Task.Delay((int)lngt);

            // Tab 画面の切り替えに経ってるときは、Start しない
            if (SysPm.bMainMenu == false)
                return;

            // These checks run after the delay, so they see the screen as it is then; leaving the
            // main menu, the status tab or the COND sub-tab, or unchecking auto-get, ends polling.
            if (SysPm.mainWin.page_MainMenu.TabCTL_MainMenu.SelectedItem
                != SysPm.mainWin.page_MainMenu.Tab_ShowStatus)
                return;

            if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.StatusTabs.SelectedValue.ToString()
                != "COND")
                return;

            if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.CHK_AutoGetStatus.IsChecked == true)
                this.timer.Start();
        }

        /// <summary>
        /// Does nothing before initialisation ends, when no status sub-tab is selected, or when a
        /// sub-tab other than COND is selected.
        /// </summary>
        public async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (SysPm.bAllInitEnd == false)
                return;

            if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.StatusTabs.SelectedValue == null)
                return;

            SysPm.log.WriteLine("D,STATUS COND Loaded");

            if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.StatusTabs.SelectedValue.ToString()
                != "COND")
            {
                SysPm.log.WriteLine("D,STATUS COND not select Tab");
                return;
            }

            // The manual get button and the auto-get checkbox are made visible when the COND
            // sub-tab loads.
            SysPm.mainWin.page_MainMenu.CTL_ShowStatus.BTN_GetStatus.Visibility
                = Visibility.Visible;
            SysPm.mainWin.page_MainMenu.CTL_ShowStatus.CHK_AutoGetStatus.Visibility
                = Visibility.Visible;

            // Unlike the tick, this query does not check IS_Comm_Opened and does not call
            // UI4Connect.
            if (!SysPm.bDmyEnable)
            {
                bool bRes = await SysPm.Comm_S_Status_STAT();
                if (bRes)
                {
                    await SysPm.Comm_S_Status_DYNA();
                }
            }

            this.Update_Labels();

            // The timer starts only when the control is visible and auto-get is checked.
            if (this.IsVisible)
            {
                if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.CHK_AutoGetStatus.IsChecked
                    == true)
                    this.timer.Start();
            }
        }
        public void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping here ends the polling loop when the control leaves the tree.
            this.timer.Stop();
        }

        /// <summary>
        /// Writes the cached status to the labels: while disconnected it blanks the status labels
        /// and the cached strings, otherwise it maps each status value to a resource string.
        /// </summary>
        public void Update_Labels()
        {
            if (SysPm.bConnected == false)
            {
                this.label31.Text = "";
                this.label32.Text = "";
                this.label33.Text = "";
                this.label34.Text = "";
                this.label35.Text = "";
                this.label36.Text = "";

                // Clearing the cached strings makes the send and receive labels below show only
                // their prefixes and the remaining info labels show empty text.
                SysPm.rap.rb232S = "";
                SysPm.rap.rb422S = "";
                SysPm.rap.rbET0S = "";
                SysPm.rap.rbET1S = "";
                SysPm.rap.rbAT0S = "";
                SysPm.rap.rbAT1S = "";
                SysPm.rap.rb232R = "";
                SysPm.rap.rb422R = "";
                SysPm.rap.rbET0R = "";
                SysPm.rap.rbET1R = "";
                SysPm.rap.rbAT0R = "";
                SysPm.rap.rbAT1R = "";
                SysPm.rap.rbNT = "";
                SysPm.rap.rbUT = "";
                SysPm.rap.rbVER = "";
                SysPm.rap.rbMAC = "";
                SysPm.rap.rbSER = "";
            }
            else
            {
                // When rbOS is false, the label shows the device's error info text instead of
                // "normal".
                if (SysPm.rap.rbOS)
                    this.label31.Text = DS60MUApp.Properties.Resources.Normal;
                else
                    this.label31.Text = SysPm.rap.rbErrorInfo;

                // These switches have no default, so a value not listed leaves the label's
                // previous text in place.
                switch (SysPm.rap.rbBAT)
                {
                    case EmBAT.Normal: this.label32.Text = DS60MUApp.Properties.Resources.Normal; break;
                    case EmBAT.Low: this.label32.Text = DS60MUApp.Properties.Resources.PSLow; break;
                }

                switch (SysPm.rap.rbPS)
                {
                    case EmPS.PS_24V: this.label33.Text = DS60MUApp.Properties.Resources.PowerSupply24V; break;
                    case EmPS.PS_USB: this.label33.Text = DS60MUApp.Properties.Resources.PowerSupplyUSB; break;
                }

                // The antenna connector states are read from fields on SysPm itself, not from
                // SysPm.rap.
                switch (SysPm.rbANTCN0_Sts)
                {
                    case EmANTCN.MicroWave: this.label34.Text = DS60MUApp.Properties.Resources.RFIDAntennaMicroWave; break;
                    case EmANTCN.UHF: this.label34.Text = DS60MUApp.Properties.Resources.RFIDReaderUHF; break;
                    case EmANTCN.NoConnection: this.label34.Text = DS60MUApp.Properties.Resources.PowerNotAvailable; break;

                }
                switch (SysPm.rbANTCN1_Sts)
                {
                    case EmANTCN.MicroWave: this.label35.Text = DS60MUApp.Properties.Resources.RFIDAntennaMicroWave; break;
                    case EmANTCN.UHF: this.label35.Text = DS60MUApp.Properties.Resources.RFIDReaderUHF; break;
                    case EmANTCN.NoConnection: this.label35.Text = DS60MUApp.Properties.Resources.PowerNotAvailable; break;

                }

                switch (SysPm.rap.rbETHL)
                {
                    case EmETHL.LinkUp: this.label36.Text = DS60MUApp.Properties.Resources.LinkUp; break;
                    case EmETHL.LinkDown: this.label36.Text = DS60MUApp.Properties.Resources.LinkDown; break;
                }
            }   // else部分
            // The send and receive counters and the remaining info labels are written in both
            // branches, from whatever the cached strings hold.
            this.label37.Text = "送信：" + SysPm.rap.rb232S;
            this.label38.Text = "送信：" + SysPm.rap.rb422S;
            this.label39.Text = "送信：" + SysPm.rap.rbET0S;
            this.label310.Text = "送信：" + SysPm.rap.rbET1S;
            this.label311.Text = "送信：" + SysPm.rap.rbAT0S;
            this.label312.Text = "送信：" + SysPm.rap.rbAT1S;

            this.label47.Text = "受信：" + SysPm.rap.rb232R;
            this.label48.Text = "受信：" + SysPm.rap.rb422R;
            this.label49.Text = "受信：" + SysPm.rap.rbET0R;
            this.label410.Text = "受信：" + SysPm.rap.rbET1R;
            this.label411.Text = "受信：" + SysPm.rap.rbAT0R;
            this.label412.Text = "受信：" + SysPm.rap.rbAT1R;

            this.label313.Text = SysPm.rap.rbNT;
            this.label314.Text = SysPm.rap.rbUT;
            this.label315.Text = SysPm.rap.rbVER;
            this.label316.Text = SysPm.rap.rbMAC;
            this.label317.Text = SysPm.rap.rbSER;
        }
    }
}
