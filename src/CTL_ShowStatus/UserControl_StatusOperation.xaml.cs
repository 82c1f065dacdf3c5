/*
 * Shows the antenna ("ANTN") status page. It copies the fields of SysPm.rap into text labels and
 * refreshes them from the device with two status requests made one after the other. On load, once
 * initialization has finished and the ANTN tab is selected, it shows the shared Get Status button
 * and auto-get checkbox, fetches once and fills the labels. It then starts the timer if the
 * control is visible and auto-get is checked. Each tick stops the timer, fetches again, redraws,
 * waits out the rest of the cycle, and re-arms the timer only if the same tab, the ANTN page and
 * auto-get are all still selected.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DS60MUApp.CTL_ShowStatus;

/// <summary>
/// UserControl_StatusOperation.xaml の相互作用ロジック
/// </summary>
public partial class UserControl_StatusOperation : UserControl
{
    /// <summary>
    /// Used as a one-shot timer: TimerTick stops it first thing, so the interval is only the delay
    /// between Start and the next refresh, not the polling period.
    /// </summary>
    private readonly DispatcherTimer timer;

    public UserControl_StatusOperation()
    {
        InitializeComponent();
        timer = new DispatcherTimer();
        // The real polling period comes from the wait computed in TimerTick; this 50 ms is added
        // after that wait before the next tick fires.
        timer.Interval = TimeSpan.FromMilliseconds(50);   // 50msec
        timer.Tick += TimerTick;
    }
    /// <summary>
    /// Starts polling without checking the tab or checkbox; those conditions are checked at the end
    /// of each tick instead.
    /// </summary>
    public void StatusANTN_TickStart()
    {
        timer.Start();
    }
    /// <summary>
    /// One refresh cycle on the UI thread: fetch, redraw, pad the cycle with a delay, then decide
    /// whether to re-arm. The awaits yield, so the UI stays responsive during communication and
    /// waiting.
    /// </summary>
    private async void TimerTick(object? sender, EventArgs e)
    {
        SysPm.log.WriteLine("D,STATUS ANTN Tick");
        // Stopping before any await keeps the 50 ms timer from firing new ticks while this one is
        // still communicating or waiting, which would overlap requests.
        timer.Stop();
        // During shutdown the handler returns with the timer already stopped, so polling ends
        // here.
        if (MainWindow.bClosing) return;

        // Measures the time spent on communication and label updates so the wait below can
        // subtract it.
        Stopwatch sw = new Stopwatch();
        sw.Start();
        bool bRT = false;
        // In dummy mode or with the port closed, no request is sent: bRT stays false, the labels
        // are redrawn from the current SysPm.rap values, and UI4Connect is not called.
        if ((!SysPm.bDmyEnable) && (DS60MUComm.Communication.IS_Comm_Opened()))
        {
            bRT = await SysPm.Comm_S_Status_STAT();
            // DYNA is requested only after STAT succeeds, so bRT ends true only when both succeed.
            if (bRT) bRT = await SysPm.Comm_S_Status_DYNA();
        }
        Update_Labels();
        // Called with false only after both requests in this cycle succeeded.
        if (bRT) SysPm.UI4Connect(false);
        sw.Stop();
        long t = sw.ElapsedMilliseconds;
        // Example: 300 ms elapsed gives 950 - 300 = 650, then 650 - 60 = 590 ms of waiting, so
        // work plus wait comes to 890 ms. If 890 ms or more has elapsed, t is zero or negative and
        // no delay is made.
        t = 950 - t;    // スリープ時間
        t = t - 60;
        SysPm.log.WriteLine($"D, {t} ms wait");
        // The cast cannot overflow, because t is at most 890 at this point.
        if (t > 0) await Task.Delay((int)t);    // t: msec

        // 時間待ち中に現在のタブが変わっていれば何もしない
        if (!SysPm.bMainMenu)                                               return;
        // These checks run after the wait because the user may have left the main menu or switched
        // tabs meanwhile; any failed check returns with the timer stopped, ending polling.
        if (SysPm.mainWin.page_MainMenu.TabCTL_MainMenu.SelectedItem != SysPm.mainWin.page_MainMenu.Tab_ShowStatus)
                                                                            return;
        // The status page must still show the ANTN sub-tab; otherwise polling stops until Loaded
        // or StatusANTN_TickStart starts it again.
        if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.StatusTabs.SelectedValue.ToString() != "ANTN") return;

        // Auto Check
        if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.CHK_AutoGetStatus.IsChecked == true)
        {
            // Re-arming is the only way the cycle continues, so unchecking auto-get stops polling
            // once the current cycle finishes.
            timer.Start();
        }
    }
    /// <summary>
    /// Runs the initial fetch and display, but only after initialization is complete and while the
    /// ANTN sub-tab is the selected one.
    /// </summary>
    public async void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Before initialization has finished, nothing is shown or fetched.
        if (SysPm.bAllInitEnd == false) return;

        // No sub-tab is selected yet; returning here avoids calling ToString on a null value
        // below.
        if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.StatusTabs.SelectedValue == null)
        {
            return;
        }
        SysPm.log.WriteLine("D,STATUS ANTN Loaded");
        // The control can be loaded while a different status sub-tab is selected; in that case the
        // shared button and checkbox are left as they are and no request is made.
        if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.StatusTabs.SelectedValue.ToString() != "ANTN")
        {
            SysPm.log.WriteLine("D,STATUS ANTN not select Tab");
            return;
        }

        // Get Status ボタン
        SysPm.mainWin.page_MainMenu.CTL_ShowStatus.BTN_GetStatus.Visibility = Visibility.Visible;

        // 自動取得のチェックボックス
        SysPm.mainWin.page_MainMenu.CTL_ShowStatus.CHK_AutoGetStatus.Visibility = Visibility.Visible;

        // initial get status
        if (!SysPm.bDmyEnable)
        {
            // This first fetch does not check whether the port is open and does not call
            // UI4Connect, unlike TimerTick.
            bool b;
            b = await SysPm.Comm_S_Status_STAT();
            // DYNA again depends on STAT succeeding, but its own result is not used.
            if (b) await SysPm.Comm_S_Status_DYNA();
        }
        // Labels are drawn even if the fetch failed or was skipped, showing whatever SysPm.rap
        // currently holds.
        Update_Labels();

        // 表示が見えている時だけ定時受信を開始
        if (this.IsVisible == true)
        {
            // Polling starts only when the control is visible and auto-get is checked; otherwise
            // only StatusANTN_TickStart can start it later.
            if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.CHK_AutoGetStatus.IsChecked == true)
            {
                timer.Start();
            }
        }
    }
    /// <summary>
    /// Stopping here cancels only a pending tick; a tick already running its awaits still reaches
    /// its own checks at the end.
    /// </summary>
    public void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        timer.Stop();
    }

    /// <summary>
    /// Maps each setting in SysPm.rap to a localized resource string and writes it into a label. A
    /// value that matches no case leaves that label's previous text unchanged. Labels 53–56 belong
    /// to antenna 0 and 57–510 to antenna 1. Labels 511–512 hold the shared command and response
    /// methods, 513–517 and 518–522 the serial settings of antennas 0 and 1, and 523–526 the
    /// addresses.
    /// </summary>
    public void Update_Labels()
    {
        EmOpeMode            modemd;
        EmCMPTIF             cmpIF;
        EmAntenna            ant; 
        EmAntMode            ant_modemd;
        EmAntUHFDirectCommDedicatedIF  antModem0;
        EmComMeth            comMeth;
        EmResponseMethod     respMeth;
        EmDataBits           dataBits;
        // Parity and stop bits use the System.IO.Ports enums; Mark and Space parity and
        // OnePointFive or None stop bits have no case here.
        System.IO.Ports.Parity          parity;
        System.IO.Ports.StopBits        stopBits;
        EmBaudRate           baudRate;

        modemd = SysPm.rap.wOpeMode;
        switch (modemd) 
        {
          case EmOpeMode.CompatibilityMode:
            label51.Text = Properties.Resources.CompatibilityMode;
            break;
          case EmOpeMode.StandardMode:
            label51.Text = Properties.Resources.StandardMode;
            break;
        }

        cmpIF = SysPm.rap.wCMPTIF;
        switch (cmpIF) 
        {
          case EmCMPTIF.RS232C:
            label52.Text = Properties.Resources .RS232C;
            break;
          case EmCMPTIF.RS422:
            label52.Text = Properties.Resources.RS422;
            break;
        }

        // ant is reused for antenna 1 below, so each switch must read its own field first.
        ant = SysPm.rap.wAnt0;
        switch (ant) 
        {
          case EmAntenna.NotConnected:
            label53.Text = Properties.Resources.NotConnected;
            break;
          case EmAntenna.RFIDReaderUHF:
            label53.Text = Properties.Resources.RFIDReaderUHF;
            break;
          case EmAntenna.RFIDAntennaMicroWave:
            label53.Text = Properties.Resources.RFIDAntennaMicroWave;
            break;
        }

        // The external power flag is a bool, so one of the two texts is always written.
        if (SysPm.rap.wbExtPwAnt0)
            label54.Text = Properties.Resources.PowerAvailable;
        else
            label54.Text = Properties.Resources.PowerNotAvailable;

        ant_modemd = SysPm.rap.wAnt0Mode;
        switch (ant_modemd)
        {
          case EmAntMode.MicrowaveCommunication:
            label55.Text = Properties.Resources.MicrowaveCommunication;
            break;
          case EmAntMode.UHFConversionCommunication:
            label55.Text = Properties.Resources.UHFConversionCommunication;
            break;
          case EmAntMode.UHFDirectCommunication:
            label55.Text = Properties.Resources.UHFDirectCommunication;
            break;
          case EmAntMode.MicrowaveUHFCombinedCommunication:
            label55.Text = Properties.Resources.MicrowaveUHFCombinedCommunication;
            break;
        }

        antModem0 = SysPm.rap.wAnt0UHFDCommDIF;
        switch (antModem0) 
        {
          case EmAntUHFDirectCommDedicatedIF.RS232C:
            label56.Text = Properties.Resources.RS232C;
            break;
          case EmAntUHFDirectCommDedicatedIF.RS422:
            label56.Text = Properties.Resources.RS422;
            break;
          case EmAntUHFDirectCommDedicatedIF.EthernetPort0:
            label56.Text = Properties.Resources.EthernetPort0;
            break;
          case EmAntUHFDirectCommDedicatedIF.EthernetPort1:
            label56.Text = Properties.Resources.EthernetPort1;
            break;
        }

        // Same mapping as for antenna 0, written to the antenna 1 labels.
        ant = SysPm.rap.wAnt1;
        switch (ant) 
        {
          case EmAntenna.NotConnected:
            label57.Text = Properties.Resources.NotConnected;
            break;
          case EmAntenna.RFIDReaderUHF:
            label57.Text = Properties.Resources.RFIDReaderUHF;
            break;
          case EmAntenna.RFIDAntennaMicroWave:
            label57.Text = Properties.Resources.RFIDAntennaMicroWave;
            break;
        }
        if (SysPm.rap.wbExtPwAnt1)
            label58.Text = Properties.Resources.PowerAvailable;
        else
            label58.Text = Properties.Resources.PowerNotAvailable;

        ant_modemd = SysPm.rap.wAnt1Mode;
        switch (ant_modemd)
        {
          case EmAntMode.MicrowaveCommunication:
            label59.Text = Properties.Resources.MicrowaveCommunication;
            break;
          case EmAntMode.UHFConversionCommunication:
            label59.Text = Properties.Resources.UHFConversionCommunication;
            break;
          case EmAntMode.UHFDirectCommunication:
            label59.Text = Properties.Resources.UHFDirectCommunication;
            break;
          case EmAntMode.MicrowaveUHFCombinedCommunication:
            label59.Text = Properties.Resources.MicrowaveUHFCombinedCommunication;
            break;
        }

        // antModem0 is reused here to hold the antenna 1 interface.
        antModem0 = SysPm.rap.wAnt1UHFDCommDIF;
        switch (antModem0) 
        {
          case EmAntUHFDirectCommDedicatedIF.RS232C:
            label510.Text = Properties.Resources.RS232C;
            break;
          case EmAntUHFDirectCommDedicatedIF.RS422:
            label510.Text = Properties.Resources.RS422;
            break;
          case EmAntUHFDirectCommDedicatedIF.EthernetPort0:
            label510.Text = Properties.Resources.EthernetPort0;
            break;
          case EmAntUHFDirectCommDedicatedIF.EthernetPort1:
            label510.Text = Properties.Resources.EthernetPort1;
            break;
        }

        // The communication method applies to both antennas, so it gets a single label.
        comMeth = SysPm.rap.wComMeth;
        switch (comMeth)
        {
          case EmComMeth.OnDemandExecutionMethod:
            label511.Text = Properties.Resources.OnDemandExecutionMethod;
            break;
          case EmComMeth.AntennaScan:
            label511.Text = Properties.Resources.AntennaScan;
            break;
          case EmComMeth.CommandResidence:
            label511.Text = Properties.Resources.CommandResidence;
            break;
          case EmComMeth.CommandRegistration:
            label511.Text = Properties.Resources.CommandRegistration;
            break;
        }
        respMeth = SysPm.rap.wRespMeth;
        switch (respMeth) 
        {
          case EmResponseMethod.AutoResponseMethod:
            label512.Text = Properties.Resources.AutoResponseMethod;
            break;
          case EmResponseMethod.ResponseRequestMethod:
            label512.Text = Properties.Resources.ResponseRequestMethod;
            break;
        }

        dataBits = SysPm.rap.wDataBitsAnt0;
        switch (dataBits)
        {
          case EmDataBits.DataBits7:
            label513.Text = Properties.Resources.DataBits7;
            break;
          case EmDataBits.DataBits8:
            label513.Text = Properties.Resources.DataBits8;
            break;
        }
        parity = SysPm.rap.wParityAnt0;
        switch (parity) 
        {
          case System.IO.Ports.Parity.None:
            label514.Text = Properties.Resources.Nothing;
            break;
          case System.IO.Ports.Parity.Odd:
            label514.Text = Properties.Resources.OddParity;
            break;
          case System.IO.Ports.Parity.Even:
            label514.Text = Properties.Resources.EvenParity;
            break;
        }
        stopBits = SysPm.rap.wStopBitsAnt0;
        switch (stopBits)
        {
          case System.IO.Ports.StopBits.One:
            label515.Text = Properties.Resources.DataLength1Bit;
            break;
          case System.IO.Ports.StopBits.Two:
            label515.Text = Properties.Resources.DataLength2Bits;
            break;
        }

        // The station number is shown as plain decimal text, not through a resource string.
        label516.Text = Convert.ToString(SysPm.rap.wStationAnt0);

        // Every supported rate has its own resource string; a value outside the listed cases
        // leaves the old text in place.
        baudRate = SysPm.rap.wBaudRateAnt0;
        switch (baudRate) 
        {
          case EmBaudRate.BaudRate300:
            label517.Text = Properties.Resources.BaudRate300bps;
            break;
          case EmBaudRate.BaudRate600:
            label517.Text = Properties.Resources.BaudRate600bps;
            break;
          case EmBaudRate.BaudRate1200:
            label517.Text = Properties.Resources.BaudRate1200bps;
            break;
          case EmBaudRate.BaudRate2400:
            label517.Text = Properties.Resources.BaudRate2400bps;
            break;
          case EmBaudRate.BaudRate4800:
            label517.Text = Properties.Resources.BaudRate4800bps;
            break;
          case EmBaudRate.BaudRate9600:
            label517.Text = Properties.Resources.BaudRate9600bps;
            break;
          case EmBaudRate.BaudRate19200:
            label517.Text = Properties.Resources.BaudRate19200bps;
            break;
          case EmBaudRate.BaudRate38400:
            label517.Text = Properties.Resources.BaudRate38400bps;
            break;
          case EmBaudRate.BaudRate57600:
            label517.Text = Properties.Resources.BaudRate57600bps;
            break;
          case EmBaudRate.BaudRate115200:
            label517.Text = Properties.Resources.BaudRate115200bps;
            break;
          case EmBaudRate.BaudRate230400:
            label517.Text = Properties.Resources.BaudRate230400bps;
            break;
          case EmBaudRate.BaudRate460800:
            label517.Text = Properties.Resources.BaudRate460800bps;
            break;
          case EmBaudRate.BaudRate921600:
            label517.Text = Properties.Resources.BaudRate921600bps;
            break;
        }

        // Serial settings for antenna 1 follow the same mapping as antenna 0.
        dataBits = SysPm.rap.wDataBitsAnt1;
        switch (dataBits)
        {
          case EmDataBits.DataBits7:
            label518.Text = Properties.Resources.DataBits7;
            break;
          case EmDataBits.DataBits8:
            label518.Text = Properties.Resources.DataBits8;
            break;
        }

        parity = SysPm.rap.wParityAnt1;
        switch (parity) 
        {
          case System.IO.Ports.Parity.None:
            label519.Text = Properties.Resources.Nothing;
            break;
          case System.IO.Ports.Parity.Odd:
            label519.Text = Properties.Resources.OddParity;
            break;
          case System.IO.Ports.Parity.Even:
            label519.Text = Properties.Resources.EvenParity;
            break;
        }
        stopBits = SysPm.rap.wStopBitsAnt1;
        switch (stopBits)
        {
          case System.IO.Ports.StopBits.One:
            label520.Text = Properties.Resources.DataLength1Bit;
            break;
          case System.IO.Ports.StopBits.Two:
            label520.Text = Properties.Resources.DataLength2Bits;
            break;
        }

        label521.Text = Convert.ToString(SysPm.rap.wStationAnt1);

        baudRate = SysPm.rap.wBaudRateAnt1;
        switch (baudRate) 
        {
          case EmBaudRate.BaudRate300:
            label522.Text = Properties.Resources.BaudRate300bps;
            break;
          case EmBaudRate.BaudRate600:
            label522.Text = Properties.Resources.BaudRate600bps;
            break;
          case EmBaudRate.BaudRate1200:
            label522.Text = Properties.Resources.BaudRate1200bps;
            break;
          case EmBaudRate.BaudRate2400:
            label522.Text = Properties.Resources.BaudRate2400bps;
            break;
          case EmBaudRate.BaudRate4800:
            label522.Text = Properties.Resources.BaudRate4800bps;
            break;
          case EmBaudRate.BaudRate9600:
            label522.Text = Properties.Resources.BaudRate9600bps;
            break;
          case EmBaudRate.BaudRate19200:
            label522.Text = Properties.Resources.BaudRate19200bps;
            break;
          case EmBaudRate.BaudRate38400:
            label522.Text = Properties.Resources.BaudRate38400bps;
            break;
          case EmBaudRate.BaudRate57600:
            label522.Text = Properties.Resources.BaudRate57600bps;
            break;
          case EmBaudRate.BaudRate115200:
            label522.Text = Properties.Resources.BaudRate115200bps;
            break;
          case EmBaudRate.BaudRate230400:
            label522.Text = Properties.Resources.BaudRate230400bps;
            break;
          case EmBaudRate.BaudRate460800:
            label522.Text = Properties.Resources.BaudRate460800bps;
            break;
          case EmBaudRate.BaudRate921600:
            label522.Text = Properties.Resources.BaudRate921600bps;
            break;
        }

        // Address
        label523.Text = $"0x{SysPm.rap.wAnt0Addr:X2}";
        // `*` binds tighter than `&`, so the magnitude is taken first and then masked. Example:
        // -16 gives 16 & 0xFFFF = 0x10, shown as "-0x0010". A magnitude above 0xFFFF shows only
        // its low 16 bits.
        if (SysPm.rap.wAnt0OffAddr < 0)
        {
            label524.Text = "-" + $"0x{SysPm.rap.wAnt0OffAddr * -1 & 0xFFFF:X4}";
        }
        else
        {
            // A non-negative offset such as 0x1234 is shown as "0x1234"; X4 pads smaller values to
            // four digits.
            label524.Text = $"0x{SysPm.rap.wAnt0OffAddr & 0xFFFF:X4}";
        }
        // X2 sets a minimum width of two, so 5 is shown as "0x05"; larger values use more digits.
        label525.Text = $"0x{SysPm.rap.wAnt1Addr:X2}";
        // Antenna 1's offset uses the same sign and mask rule as antenna 0's.
        if (SysPm.rap.wAnt1OffAddr < 0)
        {
            label526.Text = "-" + $"0x{SysPm.rap.wAnt1OffAddr * -1 & 0xFFFF:X4}";
        }
        else
        {
            label526.Text = $"0x{SysPm.rap.wAnt1OffAddr & 0xFFFF:X4}";
        }
     }
}
