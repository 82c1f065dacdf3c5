/*
 * Shows a device's inputs, outputs and indicator lamps as pairs of a text label and a coloured
 * rectangle, using values held in the shared SysPm.rap object. Values are refreshed by calling
 * Comm_S_Status_STAT and then Comm_S_Status_DYNA, once when the control loads and then repeatedly
 * from a DispatcherTimer tick. Each tick stops the timer, does its work, waits so that the cycle
 * takes roughly one second, and restarts the timer only while the IOLD status tab is still on
 * screen with automatic polling checked. Update_Labels redraws every pair from SysPm.rap, picking
 * a text resource and a fill for each value, and finds each rectangle through controlMappings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using DS60MUApp.Properties;

namespace DS60MUApp.CTL_ShowStatus
{
    // UserControl with INotifyPropertyChanged
    public partial class UserControl_StatusIOLED : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for CurrentState; only that property reads or writes it.
        /// </summary>
        private object currentState;

        // Dictionary to map ContentControl to Rectangle
        private Dictionary<ContentControl, Rectangle> controlMappings;

        /// <summary>
        /// Drives periodic polling. It is stopped at the start of every tick and restarted only at
        /// the end of a tick, so two ticks never overlap even though TimerTick awaits.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer timer;

        /// <summary>
        /// One shared brush for every lit or blinking green lamp, so the shade is the same on every
        /// rectangle.
        /// </summary>
        private Brush greenbrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#54FF19"));

        /// <summary>
        /// Runs InitializeComponent first, because the label and rectangle fields used in the
        /// mapping below are only assigned by it.
        /// </summary>
        public UserControl_StatusIOLED()
        {
            InitializeComponent();

            timer = new System.Windows.Threading.DispatcherTimer();
            // The short 50 ms interval is only the delay before the next tick starts; TimerTick's
            // own Task.Delay sets most of the cycle length.
            timer.Interval = TimeSpan.FromMilliseconds(50);
            timer.Tick += TimerTick;

            // Pairs each of the 28 labels with its rectangle (8 inputs, 8 lamps, 4 A outputs, 8 B
            // outputs). Every update helper indexes this dictionary, so a label added to the
            // layout must also be added here or its update throws KeyNotFoundException.
            controlMappings = new Dictionary<ContentControl, Rectangle>
            {
                { label111, rec111 },
                { label121, rec121 },
                { label131, rec131 },
                { label141, rec141 },
                { label151, rec151 },
                { label161, rec161 },
                { label171, rec171 },
                { label181, rec181 },

                { label211, rec211 },
                { label221, rec221 },
                { label231, rec231 },
                { label241, rec241 },
                { label251, rec251 },
                { label261, rec261 },
                { label271, rec271 },
                { label281, rec281 },

                { label311, rec311 },
                { label321, rec321 },
                { label331, rec331 },
                { label341, rec341 },

                { label411, rec411 },
                { label421, rec421 },
                { label431, rec431 },
                { label441, rec441 },
                { label451, rec451 },
                { label461, rec461 },
                { label471, rec471 },
                { label481, rec481 }
            };
        }

        /// <summary>
        /// Starts polling from outside this control. The first tick comes about 50 ms later, and
        /// each tick after that keeps the loop going itself.
        /// </summary>
        public void StatusIOLD_TickStart()
        {
            timer.Start();
        }

        /// <summary>
        /// One polling cycle, run on the UI thread. It reads status, redraws, waits, then decides
        /// whether to schedule another cycle.
        /// </summary>
        private async void TimerTick(object sender, EventArgs e)
        {
            SysPm.log.WriteLine("D,STATUS IOLD Tick");

            // ★timer を停止
            timer.Stop();

            // During shutdown the timer is left stopped, which ends the polling loop.
            if (MainWindow.bClosing) { return; }

            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Stays false in dummy mode or when the connection is closed. In those cases no query
            // is sent and UI4Connect is skipped, but the labels are still redrawn from whatever
            // SysPm.rap already holds.
            bool b = false;

            if (SysPm.bDmyEnable == false)
            {
                if (DS60MUComm.Communication.IS_Comm_Opened())
                {
                    b = await SysPm.Comm_S_Status_STAT();
                    if (b == true)
                    {
                        // DYNA is requested only after a successful STAT, so b is true only when
                        // both succeed.
                        b = await SysPm.Comm_S_Status_DYNA();
                    }
                }
            }

            Update_Labels();

            if (b == true)
            {
                // Runs only after a cycle in which both queries succeeded.
                SysPm.UI4Connect(false);
            }

            sw.Stop();
            long ms = sw.ElapsedMilliseconds;
            // Pads the cycle to a fixed length: with 200 ms spent querying, 950 − 200 − 60 = 690
            // ms of delay, and adding the 50 ms timer interval gives 200 + 690 + 50 = 940 ms per
            // cycle. When the work itself takes 890 ms or more, ms is zero or negative and no
            // delay happens.
            ms = 950 - ms;
            ms = ms - 60;   // interval を短縮
            SysPm.log.WriteLine($"D, {ms} ms wait");
            if (ms > 0)
            {
                await Task.Delay((int)ms);
            }


            // The timer restarts only when all four checks pass: main menu shown, ShowStatus tab
            // selected, IOLD sub-tab selected and auto-get checked. If any check fails, polling
            // stays stopped until StatusIOLD_TickStart or UserControl_Loaded starts it again.
            if (SysPm.bMainMenu == false) { return; }
            if (SysPm.mainWin.page_MainMenu.TabCTL_MainMenu.SelectedItem != SysPm.mainWin.page_MainMenu.Tab_ShowStatus) { return; }
            if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.StatusTabs.SelectedValue.ToString() != "IOLD") { return; }
            if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.CHK_AutoGetStatus.IsChecked == true) { timer.Start(); }
        }

        // UserControl Browsing Complete event handler
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Returns early until the whole application has finished initialising, or while no
            // status sub-tab is selected.
            if (SysPm.bAllInitEnd == false) { return; }
            if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.StatusTabs.SelectedValue == null) { return; }

            SysPm.log.WriteLine("D,STATUS IOLD Loaded");

            if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.StatusTabs.SelectedValue.ToString() != "IOLD")
            {
                SysPm.log.WriteLine("D,STATUS IOLD not select Tab");
                return;
            }

            // Shows the manual get button and the auto-poll checkbox only once the IOLD tab is
            // confirmed as the active one.
            SysPm.mainWin.page_MainMenu.CTL_ShowStatus.BTN_GetStatus.Visibility = Visibility.Visible;
            SysPm.mainWin.page_MainMenu.CTL_ShowStatus.CHK_AutoGetStatus.Visibility = Visibility.Visible;

            if (SysPm.bDmyEnable == false)
            {
                // DYNA is requested only if STAT succeeds. The results are not kept, and the
                // labels are redrawn either way.
                if (await SysPm.Comm_S_Status_STAT())
                {
                    await SysPm.Comm_S_Status_DYNA();
                }
            }

            Update_Labels();

            // Starts the polling timer only when the control is actually on screen and auto-get is
            // checked.
            if (this.IsVisible)
            {
                if (SysPm.mainWin.page_MainMenu.CTL_ShowStatus.CHK_AutoGetStatus.IsChecked == true)
                {
                    timer.Start();
                }
            }
        }

        // UserControl resource release event handler
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops any future ticks when the control leaves the visual tree.
            timer.Stop();
        }

        // UserControl properties that can be accessed from outside
        public object CurrentState
        {
            get { return currentState; }
            // Every assignment raises PropertyChanged, even when the new value equals the old one.
            set
            {
                currentState = value;
                OnPropertyChanged(nameof(CurrentState));
            }
        }

        // AT0ランプの色を更新・点滅はオフとする
        private void LEDUpdateLabel(ContentControl label, EmAT0 state)
        {
            // Fetches the rectangle paired with this label.
            Rectangle LED = controlMappings[label];

            // Blinking states use the same solid fill as the lit state; only the text differs. A
            // value with no matching case leaves both the text and the fill as they were.
            switch (state)
            {
                case EmAT0.LightONRed:
                    label.Content = Properties.Resources.Lighting;
                    LED.Fill = Brushes.Red;
                    break;
                case EmAT0.LightONOrange:
                    label.Content = Properties.Resources.LightingMicro;
                    LED.Fill = Brushes.Orange;
                    break;
                case EmAT0.LightBlinkOrange:
                    label.Content = Properties.Resources.BlinkingMicro;
                    LED.Fill = Brushes.Orange;
                    break;
                case EmAT0.LightONGreen:
                    label.Content = Properties.Resources.LightingUHF;
                    LED.Fill = greenbrush;
                    break;
                case EmAT0.LightBlinkGreen:
                    label.Content = Properties.Resources.BlinkingUHF;
                    LED.Fill = greenbrush;
                    break;
                case EmAT0.LightOFF:
                    label.Content = Properties.Resources.DisplayOff;
                    LED.Fill = Brushes.Gray;
                    break;
                default:
                    break;
            }
        }

        // AT1ランプの色を更新・点滅はオフとする
        private void LEDUpdateLabel(ContentControl label, EmAT1 state)
        {
            Rectangle LED = controlMappings[label];

            // Applies the same mapping as the EmAT0 overload, case for case.
            switch (state)
            {
                case EmAT1.LightONRed:
                    label.Content = Properties.Resources.Lighting;
                    LED.Fill = Brushes.Red;
                    break;
                case EmAT1.LightONOrange:
                    label.Content = Properties.Resources.LightingMicro;
                    LED.Fill = Brushes.Orange;
                    break;
                case EmAT1.LightBlinkOrange:
                    label.Content = Properties.Resources.BlinkingMicro;
                    LED.Fill = Brushes.Orange;
                    break;
                case EmAT1.LightONGreen:
                    label.Content = Properties.Resources.LightingUHF;
                    LED.Fill = greenbrush;
                    break;
                case EmAT1.LightBlinkGreen:
                    label.Content = Properties.Resources.BlinkingUHF;
                    LED.Fill = greenbrush;
                    break;
                case EmAT1.LightOFF:
                    label.Content = Properties.Resources.DisplayOff;
                    LED.Fill = Brushes.Gray;
                    break;
                default:
                    break;
            }
        }

        // ERランプの色を更新・点滅はオフとする
        private void LEDUpdateLabel(ContentControl label, EmER state)
        {
            Rectangle LED = controlMappings[label];

            // Every active ER state fills the rectangle red, and only the text tells lit, blinking
            // and low power apart.
            switch (state)
            {
                case EmER.LightON:
                    label.Content = Properties.Resources.Lighting;
                    LED.Fill = Brushes.Red;
                    break;
                case EmER.LightBlink:
                    label.Content = Properties.Resources.Blinking;
                    LED.Fill = Brushes.Red;
                    break;
                case EmER.LowPower:
                    label.Content = Properties.Resources.BlinkingLowPower;
                    LED.Fill = Brushes.Red;
                    break;
                case EmER.LightOFF:
                    label.Content = Properties.Resources.DisplayOff;
                    LED.Fill = Brushes.Gray;
                    break;
                default:
                    break;
            }
        }

        // RUNランプの色を更新
        private void LEDUpdateLabel(ContentControl label, EmRUN state)
        {
            Rectangle LED = controlMappings[label];

            // Lit and blinking both use the shared green; off is gray.
            switch (state)
            {
                case EmRUN.LightON:
                    label.Content = Properties.Resources.Lighting;
                    LED.Fill = greenbrush;
                    break;
                case EmRUN.LightBlink:
                    label.Content = Properties.Resources.Blinking;
                    LED.Fill = greenbrush;
                    break;
                case EmRUN.LightOFF:
                    label.Content = Properties.Resources.DisplayOff;
                    LED.Fill = Brushes.Gray;
                    break;
                default:
                    break;
            }
        }

        // ランプの色を更新
        private void LEDUpdateLabel(ContentControl label, bool condition)
        {
            Rectangle LED = controlMappings[label];

            // true gives Lighting text with a green fill; false gives DisplayOff with a gray fill.
            label.Content = condition ? Properties.Resources.Lighting : Properties.Resources.DisplayOff;
            LED.Fill = condition ? greenbrush : Brushes.Gray;
        }

        // _ランプの色を更新
        private void _LEDUpdateLabel(ContentControl label, bool condition)
        {
            Rectangle LED = controlMappings[label];
            // Same as LEDUpdateLabel(bool), except that true shows Blinking text instead of
            // Lighting.
            label.Content = condition ? Properties.Resources.Blinking : Properties.Resources.DisplayOff;
            LED.Fill = condition ? greenbrush : Brushes.Gray;
        }

        // IOランプの色を更新
        private void UpdateLabel(ContentControl label, bool condition)
        {
            Rectangle LED = controlMappings[label];

            // Used for plain inputs and outputs: true gives On text with a white fill, false gives
            // Off with a gray fill.
            label.Content = condition ? Properties.Resources.On : Properties.Resources.Off;
            LED.Fill = condition ? Brushes.White : Brushes.Gray;
        }

        // ラベルの中に点が並んでしまう対応
        private void UpdateLabelBackgrounds(Label LABEL)
        {
            // Only a label whose text currently matches On or Lighting gets trailing spaces and a
            // white background; any other label is left unchanged.
            if (LABEL.Content.ToString() == Properties.Resources.On || LABEL.Content.ToString() == Properties.Resources.Lighting)
            {
                LABEL.Content += "                                       ";
                LABEL.Background = new SolidColorBrush(Colors.White);
            }
        }

        // PropertyChangedEventHandler is called when the property of the UserControl is changed
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes raising the event a no-op when nobody has
            // subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Redraws all 28 label and rectangle pairs from SysPm.rap without talking to the device.
        /// Which LEDUpdateLabel overload runs for each call is chosen at compile time from the
        /// declared type of that SysPm.rap field.
        /// </summary>
        public void Update_Labels()
        {
#pragma warning disable CA1416
            // IOランプの色を更新
            UpdateLabel(label111, SysPm.rap.rbI0);
            // Inputs 0 to 7 go to labels 111 to 181, in order.
            UpdateLabel(label121, SysPm.rap.rbI1);
            UpdateLabel(label131, SysPm.rap.rbI2);
            UpdateLabel(label141, SysPm.rap.rbI3);
            UpdateLabel(label151, SysPm.rap.rbI4);
            UpdateLabel(label161, SysPm.rap.rbI5);
            UpdateLabel(label171, SysPm.rap.rbI6);
            UpdateLabel(label181, SysPm.rap.rbI7);

            // ランプの色を更新
            LEDUpdateLabel(label211, SysPm.rap.rbPWR);
            // The lamp row goes to labels 211 to 281 in the order PWR, RUN, USB, AT0, AT1, SD, RD,
            // ER.
            LEDUpdateLabel(label221, SysPm.rap.rbRUN);
            LEDUpdateLabel(label231, SysPm.rap.rbUSB);
            LEDUpdateLabel(label241, SysPm.rap.rbAT0);
            LEDUpdateLabel(label251, SysPm.rap.rbAT1);

            // SD and RD use the blinking variant, so true shows Blinking text rather than
            // Lighting.
            _LEDUpdateLabel(label261, SysPm.rap.rbSD);
            _LEDUpdateLabel(label271, SysPm.rap.rbRD);

            LEDUpdateLabel(label281, SysPm.rap.rbER);

            // IOランプの色を更新
            UpdateLabel(label311, SysPm.rap.rbOA0);
            // Outputs OA0 to OA3 go to labels 311 to 341.
            UpdateLabel(label321, SysPm.rap.rbOA1);
            UpdateLabel(label331, SysPm.rap.rbOA2);
            UpdateLabel(label341, SysPm.rap.rbOA3);

            // Outputs OB0 to OB7 go to labels 411 to 481.
            UpdateLabel(label411, SysPm.rap.rbOB0);
            UpdateLabel(label421, SysPm.rap.rbOB1);
            UpdateLabel(label431, SysPm.rap.rbOB2);
            UpdateLabel(label441, SysPm.rap.rbOB3);
            UpdateLabel(label451, SysPm.rap.rbOB4);
            UpdateLabel(label461, SysPm.rap.rbOB5);
            UpdateLabel(label471, SysPm.rap.rbOB6);
            UpdateLabel(label481, SysPm.rap.rbOB7);

#pragma warning restore CA1416
        }
    }
}
