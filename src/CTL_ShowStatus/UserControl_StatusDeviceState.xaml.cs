/*
 * Shows the host link settings held in SysPm.rap (RS-232C and RS-422 line settings, station
 * number, IPv4 and IPv6 addresses, ports, password state, byte timeout, trigger and run flags) as
 * localized label text, and can refresh them from the device. When the control loads with
 * initialization finished and the HOST sub-tab selected, it shows the manual and auto refresh
 * controls, queries STAT and then DYNA unless dummy mode is on, and fills the labels. If auto
 * refresh is checked and the control is visible, it starts a timer. Each tick repeats the query
 * and the label update, then pads the cycle with a delay. It restarts the timer only while the
 * main menu, the status tab, the HOST sub-tab and the auto checkbox are all still active.
 * Unloading stops the timer.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp.CTL_ShowStatus
{
    /// <summary>
    /// UserControl_StatusDeviceState.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_StatusDeviceState : UserControl
    {
        /// <summary>
        /// Used one-shot: TimerTick stops it on entry and starts it again only at the end, so a
        /// slow device query never overlaps the next tick. A DispatcherTimer raises Tick on the UI
        /// thread, which is why the handler can write labels directly.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer timer;

        public UserControl_StatusDeviceState()
        {
            InitializeComponent();

            timer = new System.Windows.Threading.DispatcherTimer();
            // This 50 ms is only the gap between a restart at the end of one tick and the next
            // tick; the delay inside TimerTick sets most of the real period.
            timer.Interval = TimeSpan.FromMilliseconds(50.0);
            timer.Tick += new EventHandler(this.TimerTick);
        }

        /// <summary>
        /// Starts polling from outside this control without checking the tab or the auto checkbox;
        /// TimerTick checks them only after its first pass.
        /// </summary>
        public void StatusHOST_TickStart()
        {
            timer.Start();
        }

        async private void TimerTick(object sender, EventArgs e)
        {
            SysPm.log.WriteLine("D,STATUS HOST Tick");

            // Stopped before any await, because otherwise the timer would keep firing while the
            // queries are pending and start overlapping requests.
            timer.Stop();

            // Returning here leaves the timer stopped, so polling ends for good once the main
            // window is closing.
            if (MainWindow.bClosing == true)
            {
                return;
            }

            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Stays false when dummy mode is on or the link is closed, so UI4Connect is skipped
            // and the labels show whatever SysPm.rap already holds.
            bool ret = false;

            // dummy devices busy check, and reconnect check
            if (SysPm.bDmyEnable == false
                && DS60MUComm.Communication.IS_Comm_Opened())
            {
                ret = await SysPm.Comm_S_Status_STAT();
                if (ret == true)
                {
                    // DYNA is queried only after STAT succeeds, and ret ends up true only when
                    // both succeed.
                    ret = await SysPm.Comm_S_Status_DYNA();
                }
            }

            // Runs whether or not the queries succeeded, so after a failure the labels show the
            // previous values.
            Update_Labels();

            if (ret == true)
            {
                // Called only after a full successful STAT plus DYNA exchange.
                SysPm.UI4Connect(false);
            }

            sw.Stop();
            long waitms = sw.ElapsedMilliseconds;
            // The wait is 890 ms minus the work time. For example, a 300 ms query gives 590 ms of
            // wait; with the 50 ms timer interval, the next tick comes about 940 ms after this one
            // began. If the query takes 890 ms or more, waitms is zero or negative and no delay is
            // added.
            waitms = 950 - waitms;
            waitms -= 60;

            SysPm.log.WriteLine($"D, {waitms} ms wait");

            if (waitms > 0)
            {
                await Task.Delay((int)waitms);
            }

            // These checks come after the delay because the user may have left the page meanwhile.
            // Each early return leaves the timer stopped, so polling stays off until Loaded or
            // StatusHOST_TickStart starts it again.
            if (SysPm.bMainMenu == false)
            {
                return;
            }

            if (SysPm.mainWin.page_MainMenu.TabCTL_MainMenu.SelectedItem != SysPm.mainWin.page_MainMenu.Tab_ShowStatus)
            {
                return;
            }

            if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.StatusTabs.SelectedValue.ToString() != "HOST")
            {
                return;
            }

            // Unchecking auto refresh takes effect here: the current tick completes and no new one
            // is scheduled.
            if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.CHK_AutoGetStatus.IsChecked == true)
            {
                timer.Start();
            }
        }

        /// <summary>
        /// Does nothing before all initialization has finished or while no sub-tab is selected,
        /// because the status tabs and device data are not ready yet.
        /// </summary>
        async public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (SysPm.bAllInitEnd == false
                || SysPm.mainWin.page_MainMenu.CTL_ShowStatus.StatusTabs.SelectedValue == null)
            {
                return;
            }

            SysPm.log.WriteLine("D,STATUS HOST Loaded");

            if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.StatusTabs.SelectedValue.ToString() != "HOST")
            {
                SysPm.log.WriteLine("D,STATUS HOST not select Tab");
                return;
            }

            // The manual button and the auto checkbox are made visible only when the HOST sub-tab
            // is the one loading.
            SysPm.mainWin.page_MainMenu.CTL_ShowStatus.BTN_GetStatus.Visibility = Visibility.Visible;
            SysPm.mainWin.page_MainMenu.CTL_ShowStatus.CHK_AutoGetStatus.Visibility = Visibility.Visible;

            // dummy devices busy check, and reconnect check
            if (SysPm.bDmyEnable == false)
            {
                // Unlike the tick, this path does not check whether the link is open. The result
                // of DYNA is not used and UI4Connect is not called here.
                if (await SysPm.Comm_S_Status_STAT() == true)
                {
                    await SysPm.Comm_S_Status_DYNA();
                }
            }

            Update_Labels();

            // A control loaded while hidden does not start polling even if auto refresh is
            // checked.
            if (this.IsVisible == true)
            {
                if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.CHK_AutoGetStatus.IsChecked == true)
                {
                    timer.Start();
                }
            }
        }

        public void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // A tick that is already waiting on its queries or delay still runs its final checks
            // and can start the timer again.
            timer.Stop();
        }

        /// <summary>
        /// Steup display values
        /// </summary>
        public void Update_Labels()
        {
            // Each setting is mapped to a localized resource string. A value with no matching case
            // leaves its label's previous text unchanged, so the mappings must be extended when
            // new enum members are added.
            EmDataBits d1 = SysPm.rap.wDataBits232c;

            switch (d1)
            {
                case EmDataBits.DataBits7:
                    this.label51.Text = Properties.Resources.DataBits7;
                    break;
                case EmDataBits.DataBits8:
                    this.label51.Text = Properties.Resources.DataBits8;
                    break;
            }

            Parity p1 = SysPm.rap.wParity232c;

            switch (p1)
            {
                case Parity.None:
                    this.label52.Text = Properties.Resources.NoParity;
                    break;
                case Parity.Even:
                    this.label52.Text = Properties.Resources.EvenParity;
                    break;
                case Parity.Odd:
                    this.label52.Text = Properties.Resources.OddParity;
                    break;
            }

            StopBits s1 = SysPm.rap.wStopBits232c;

            switch (s1)
            {
                case StopBits.One:
                    this.label53.Text = Properties.Resources.DataLength1Bit;
                    break;
                case StopBits.Two:
                    this.label53.Text = Properties.Resources.DataLength2Bits;
                    break;
            }

            // Covers 300 through 921600 bps. Any other EmBaudRate value leaves label54 as it was.
            switch (SysPm.rap.wBaudRate232c)
            {
                case EmBaudRate.BaudRate300:
                    this.label54.Text = Properties.Resources.BaudRate300bps;
                    break;
                case EmBaudRate.BaudRate600:
                    this.label54.Text = Properties.Resources.BaudRate600bps;
                    break;
                case EmBaudRate.BaudRate1200:
                    this.label54.Text = Properties.Resources.BaudRate1200bps;
                    break;
                case EmBaudRate.BaudRate2400:
                    this.label54.Text = Properties.Resources.BaudRate2400bps;
                    break;
                case EmBaudRate.BaudRate4800:
                    this.label54.Text = Properties.Resources.BaudRate4800bps;
                    break;
                case EmBaudRate.BaudRate9600:
                    this.label54.Text = Properties.Resources.BaudRate9600bps;
                    break;
                case EmBaudRate.BaudRate19200:
                    this.label54.Text = Properties.Resources.BaudRate19200bps;
                    break;
                case EmBaudRate.BaudRate38400:
                    this.label54.Text = Properties.Resources.BaudRate38400bps;
                    break;
                case EmBaudRate.BaudRate57600:
                    this.label54.Text = Properties.Resources.BaudRate57600bps;
                    break;
                case EmBaudRate.BaudRate115200:
                    this.label54.Text = Properties.Resources.BaudRate115200bps;
                    break;
                case EmBaudRate.BaudRate230400:
                    this.label54.Text = Properties.Resources.BaudRate230400bps;
                    break;
                case EmBaudRate.BaudRate460800:
                    this.label54.Text = Properties.Resources.BaudRate460800bps;
                    break;
                case EmBaudRate.BaudRate921600:
                    this.label54.Text = Properties.Resources.BaudRate921600bps;
                    break;
            }

            // Only None and RequestToSend are mapped. XOnXOff or RequestToSendXOnXOff would leave
            // label55 unchanged.
            Handshake h1 = SysPm.rap.wHandshake232c;

            switch (h1)
            {
                case Handshake.None:
                    this.label55.Text = Properties.Resources.Nothing;
                    break;
                case Handshake.RequestToSend:
                    this.label55.Text = Properties.Resources.Hardware;
                    break;
            }

            // The RS-232C locals are reused for the RS-422 settings, which use the same string
            // mappings but different labels.
            d1 = SysPm.rap.wDataBits422;
            
            switch (d1)
            {
                case EmDataBits.DataBits7:
                    this.label56.Text = Properties.Resources.DataBits7;
                    break;
                case EmDataBits.DataBits8:
                    this.label56.Text = Properties.Resources.DataBits8;
                    break;
            }

            p1 = SysPm.rap.wParity422;
            
            switch (p1)
            {
                case Parity.None:
                    this.label57.Text = Properties.Resources.NoParity;
                    break;
                case Parity.Even:
                    this.label57.Text = Properties.Resources.EvenParity;
                    break;
                case Parity.Odd:
                    this.label57.Text = Properties.Resources.OddParity;
                    break;
            }

            s1 = SysPm.rap.wStopBits422;
            
            switch (s1)
            {
                case StopBits.One:
                    this.label58.Text = Properties.Resources.DataLength1Bit;
                    break;
                case StopBits.Two:
                    this.label58.Text = Properties.Resources.DataLength2Bits;
                    break;
            }

            // The station number is shown in uppercase hexadecimal, for example 26 becomes "1A".
            this.label59.Text = SysPm.rap.wStationNo.ToString("X");

            switch (SysPm.rap.wBaudRate422)
            {
                case EmBaudRate.BaudRate300:
                    this.label510.Text = Properties.Resources.BaudRate300bps;
                    break;
                case EmBaudRate.BaudRate600:
                    this.label510.Text = Properties.Resources.BaudRate600bps;
                    break;
                case EmBaudRate.BaudRate1200:
                    this.label510.Text = Properties.Resources.BaudRate1200bps;
                    break;
                case EmBaudRate.BaudRate2400:
                    this.label510.Text = Properties.Resources.BaudRate2400bps;
                    break;
                case EmBaudRate.BaudRate4800:
                    this.label510.Text = Properties.Resources.BaudRate4800bps;
                    break;
                case EmBaudRate.BaudRate9600:
                    this.label510.Text = Properties.Resources.BaudRate9600bps;
                    break;
                case EmBaudRate.BaudRate19200:
                    this.label510.Text = Properties.Resources.BaudRate19200bps;
                    break;
                case EmBaudRate.BaudRate38400:
                    this.label510.Text = Properties.Resources.BaudRate38400bps;
                    break;
                case EmBaudRate.BaudRate57600:
                    this.label510.Text = Properties.Resources.BaudRate57600bps;
                    break;
                case EmBaudRate.BaudRate115200:
                    this.label510.Text = Properties.Resources.BaudRate115200bps;
                    break;
                case EmBaudRate.BaudRate230400:
                    this.label510.Text = Properties.Resources.BaudRate230400bps;
                    break;
                case EmBaudRate.BaudRate460800:
                    this.label510.Text = Properties.Resources.BaudRate460800bps;
                    break;
                case EmBaudRate.BaudRate921600:
                    this.label510.Text = Properties.Resources.BaudRate921600bps;
                    break;
            }

            switch (SysPm.rap.wWires422)
            {
                case Em422Wires.TwoWire:
                    this.label511.Text = Properties.Resources.TwoWire;
                    break;
                case Em422Wires.FourWire:
                    this.label511.Text = Properties.Resources.FourWire;
                    break;
            }

            switch (SysPm.rap.wTR422)
            {
                case EmTerminationResistance.NotTerminated:
                    this.label512.Text = Properties.Resources.Nothing;
                    break;
                case EmTerminationResistance.Terminated:
                    this.label512.Text = Properties.Resources.Available;
                    break;
            }

            if (SysPm.rap.wbIPv4Enable == true)
            {
                label513.Text = Properties.Resources.Enabled;
            }
            else
            {
                label513.Text = Properties.Resources.Disabled;
            }

            // The IPv4 address, subnet and gateway strings are shown as stored, without
            // formatting.
            this.label514.Text = SysPm.rap.wIPv4Address;
            this.label515.Text = SysPm.rap.wIPv4Subnet;
            this.label516.Text = SysPm.rap.wIPv4DefaultGateWay;

            if (SysPm.rap.wbIPv6Enable == true)
            {
                label517.Text = Properties.Resources.Enabled;
            }
            else
            {
                label517.Text = Properties.Resources.Disabled;
            }

            if (SysPm.rap.wbIPv6RAEnable == true)
            {
                label518.Text = Properties.Resources.Enabled;
            }
            else
            {
                label518.Text = Properties.Resources.Disabled;
            }

            this.label519.Text = SysPm.rap.wIPv6Address;
            // The IPv6 prefix length is shown in decimal, for example 64 becomes "64".
            this.label520.Text = Convert.ToString(SysPm.rap.wIPv6PrefixLength);
            this.label521.Text = SysPm.rap.wIPv6DefaultGateway;

            if (SysPm.rap.wbIPPort2020 == true)
            {
                label522.Text = Properties.Resources.Enabled;
            }
            else
            {
                label522.Text = Properties.Resources.Disabled;
            }

            if (SysPm.rap.wbIPPort2021 == true)
            {
                label523.Text = Properties.Resources.Enabled;
            }
            else
            {
                label523.Text = Properties.Resources.Disabled;
            }

            // With the password enabled, the state reads completed only when riPWLength equals 1;
            // any other value reads incomplete. With the password disabled, it always reads
            // completed.
            if (SysPm.rap.wbPasswordEnabled == true)
            {
                if (SysPm.rap.riPWLength == 1)
                {
                    label524.Text = Properties.Resources.PasswordCompleted;
                }
                else
                {
                    label524.Text = Properties.Resources.PasswordIncomplete;
                }
            }
            else
            {
                label524.Text = Properties.Resources.PasswordCompleted;
            }

            // A timeout of zero means the feature is off; any non-zero value, for example 5, shows
            // Enabled.
            if (SysPm.rap.wCommandByteTimeout == 0)
            {
                label525.Text = Properties.Resources.Disabled;
            }
            else
            {
                label525.Text = Properties.Resources.Enabled;
            }

            // The two trigger flags and the run flag each map directly from the boolean to Enabled
            // or Disabled.
            if (SysPm.rap.wbTrg0Active == true)
            {
                label526.Text = Properties.Resources.Enabled;
            }
            else
            {
                label526.Text = Properties.Resources.Disabled;
            }

            if (SysPm.rap.wbTrg1Active == true)
            {
                label527.Text = Properties.Resources.Enabled;
            }
            else
            {
                label527.Text = Properties.Resources.Disabled;
            }

            if (SysPm.rap.wbRunActive == true)
            {
                label528.Text = Properties.Resources.Enabled;
            }
            else
            {
                label528.Text = Properties.Resources.Disabled;
            }
        }
    }
}
