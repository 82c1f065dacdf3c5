/*
 * Sets the device clock from year, month, day, hour, minute and second combo boxes. Each
 * SelectedIndex maps straight to a value: year is index plus 2000, month and day are index plus 1,
 * and hour, minute and second equal the index. RBTN_2 (sync) sends the PC's time at the moment of
 * writing, and RBTN_1 (manual) sends the combo values. set_weekdayname checks the chosen date,
 * shows its weekday, and enables or disables Write and the wizard's Next button to match. Read
 * loads the clock from the device status, and DateTimeWrite encodes the time as a 14-digit string.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using DS60MUApp.Properties;

namespace DS60MUApp.CTL_Setting
{
    /// <summary>
    /// UserControl_Dates.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_Dates : UserControl
    {
        /// <summary>
        /// ワイザードからの呼び出しフラグ
        /// </summary>
        public bool IsWizard { get; set; } = false;

        /// <summary>
        /// 初期化済みフラグ
        /// </summary>
        private bool b_initOK = false;

        public UserControl_Dates()
        {
            InitializeComponent();

            // Outside the main menu, the Read and Write buttons are hidden.
            if (!SysPm.bMainMenu)
            {
                buttonRead.Visibility = Visibility.Hidden; //非表示
                buttonWrite.Visibility = Visibility.Hidden;
            }

            // 年コンボボックスを準備する。
            comboBoxY.Items.Clear();
            // The years run from 2000 to 2099, so the index is the year minus 2000; for example,
            // 2025 is index 25.
            for (int i = 2000; i < 2000 + 100; i++)
            {
                comboBoxY.Items.Add($"{i}");
            }
            comboBoxY.SelectedIndex = DateTime.Today.Year - 2000;

            // 月コンボボックスを準備する。
            comboBoxM.Items.Clear();
            for (int i = 1; i <= 12; i++)
            {
                comboBoxM.Items.Add($"{i}");
            }
            comboBoxM.SelectedIndex = DateTime.Today.Month - 1;

            // 日コンボボックスを準備する。
            comboBoxD.Items.Clear();
            // Every month offers days 1 to 31, so dates that do not exist, such as February 30,
            // can be picked. set_weekdayname catches those dates.
            for (int i = 1; i <= 31; i++)
            {
                comboBoxD.Items.Add($"{i}");
            }
            comboBoxD.SelectedIndex = DateTime.Today.Day - 1;

            // This is set after the three date combos are filled, so set_weekdayname ignores the
            // SelectionChanged events fired while they were built.
            b_initOK = true;  // ここから有効

            set_weekdayname();

            // -----------------

            // 時コンボボックスを準備する。
            comboBoxH.Items.Clear();
            for (int i = 0; i <= 23; i++)
            {
                comboBoxH.Items.Add($"{i}");
            }
            comboBoxH.SelectedIndex = DateTime.Now.Hour;

            // 分コンボボックスを準備する。
            comboBoxm.Items.Clear();
            for (int i = 0; i <= 59; i++)
            {
                comboBoxm.Items.Add($"{i}");
            }
            comboBoxm.SelectedIndex = DateTime.Now.Minute;

            // 秒コンボボックスを準備する。
            comboBoxS.Items.Clear();
            for (int i = 0; i <= 59; i++)
            {
                comboBoxS.Items.Add($"{i}");
            }
            comboBoxS.SelectedIndex = DateTime.Now.Second;

        }

        /// <summary>
        /// Sync 選択状態になった時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can fire while InitializeComponent is still building the tree, before the
            // group boxes exist.
            if ((groupBox1 is null) || (groupBox2 is null)) return;

            // 今日の日付をセットする。
            comboBoxY.SelectedIndex = DateTime.Today.Year - 2000;
            comboBoxM.SelectedIndex = DateTime.Today.Month - 1;
            comboBoxD.SelectedIndex = DateTime.Today.Day - 1;

            set_weekdayname();  // 曜日名をセットする。

            groupBox1.IsEnabled = false;    // Date グループボックス
            groupBox2.IsEnabled = false;    // Time グループボックス
            groupBox1.Visibility = Visibility.Hidden;    // Date グループボックス
            groupBox2.Visibility = Visibility.Hidden;    // Time グループボックス
            // Sync mode can never hold an invalid date, so the wizard's Next button is enabled
            // again.
            if (!SysPm.bMainMenu && SysPm.mainWin.page_ConnectMenu is not null)
                SysPm.mainWin.page_ConnectMenu.CTL_InitialSetting.BTN_Next.IsEnabled = true;
            buttonWrite.IsEnabled = true;
        }

        /// <summary>
        /// Switching to manual fills all six combos with the current moment and shows the Date and
        /// Time groups for editing.
        /// </summary>
        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((groupBox1 is null) || (groupBox2 is null)) return;

            // 今日の日付をセットする。
            comboBoxY.SelectedIndex = DateTime.Today.Year - 2000;
            comboBoxM.SelectedIndex = DateTime.Today.Month - 1;
            comboBoxD.SelectedIndex = DateTime.Today.Day - 1;

            // 時刻をセットする。
            comboBoxH.SelectedIndex = DateTime.Now.Hour;
            comboBoxm.SelectedIndex = DateTime.Now.Minute;
            comboBoxS.SelectedIndex = DateTime.Now.Second;

            groupBox1.IsEnabled = true;    // Date グループボックス
            groupBox2.IsEnabled = true;    // Time グループボックス
            groupBox1.Visibility = Visibility.Visible;    // Date グループボックス
            groupBox2.Visibility = Visibility.Visible;    // Time グループボックス

            set_weekdayname();  // 曜日名をセットする。
        }

        /// <summary>
        /// 年月日から 曜日の名前を取得して表示する。
        /// 日付が不正の場合は "無効な日付です" 、
        /// </summary>
        private void set_weekdayname()
        {
            if (!b_initOK) return;  // 初期化未終了

            if ((comboBoxD is null) || (comboBoxM is null) || (comboBoxY is null) || (textBlockd is null)) return;

            // An index of -1 occurs while a combo is cleared or has no selection, and no date can
            // be formed from it.
            if ((comboBoxD.SelectedIndex < 0) || (comboBoxM.SelectedIndex < 0) || (comboBoxY.SelectedIndex < 0)) return;

            // The order follows DayOfWeek, where Sunday is 0, so the array can be indexed by
            // (int)dt.DayOfWeek.
            string[] Weekday = [
                    Properties.Resources.Sunday, 
                    Properties.Resources.Monday,
                    Properties.Resources.Tuesday, 
                    Properties.Resources.Wednesday,
                    Properties.Resources.Thursday,
                    Properties.Resources.Friday,
                    Properties.Resources.Saturday
            ];

            DateTime dt = DateTime.Today;
            try
            {
                // The constructor throws for a day that does not exist in that month. For example,
                // indexes 123, 1 and 28 give 2123-02-29 in principle, and 2023-02-29 throws.
                dt = new DateTime(
                    comboBoxY.SelectedIndex + 2000,
                    comboBoxM.SelectedIndex + 1,
                    comboBoxD.SelectedIndex + 1
                );
            }
            catch (Exception)
            {
                textBlockd.Text = "無効な日付です";

                // The buttons are locked only in manual mode, because sync mode never uses the
                // combo date.
                if (RBTN_1.IsChecked == true)
                {
                    if (!SysPm.bMainMenu && SysPm.mainWin.page_ConnectMenu is not null)
                        SysPm.mainWin.page_ConnectMenu.CTL_InitialSetting.BTN_Next.IsEnabled = false;
                    buttonWrite.IsEnabled = false;
                }
                return;
            }
            // Once the date is valid, the buttons that the catch branch may have disabled are
            // enabled again.
            if (!SysPm.bMainMenu && SysPm.mainWin.page_ConnectMenu is not null)
                SysPm.mainWin.page_ConnectMenu.CTL_InitialSetting.BTN_Next.IsEnabled = true;

            buttonWrite.IsEnabled = true;
            textBlockd.Text = Weekday[(int)dt.DayOfWeek];
            return;
        }

        private void comboBoxD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            set_weekdayname();  // 曜日名をセットする。
        }

        private void comboBoxM_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            set_weekdayname();  // 曜日名をセットする。
        }

        private void comboBoxY_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            set_weekdayname();  // 曜日名をセットする。
        }

        private async void buttonRead_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,The read button was pressed to retrieve the DateTime from the device.");

            // 時計はステータス(NT)で読む。書式は決まっていないので不変カルチャで解釈する。
            if (!await SysPm.Comm_S_Status_DYNA() ||
                !DateTime.TryParse(SysPm.rap.rbNT, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out DateTime dt))
            {
                cMessageBox.Show(Properties.Resources.UnableToRead, Properties.Resources.Error);
                return;
            }

            // 手動設定にする。RBTN_2 の checkBox_Unchecked が欄を現在時刻にするので、その後でセットする。
            RBTN_1.IsChecked = true;
            comboBoxY.SelectedIndex = dt.Year - 2000;
            comboBoxM.SelectedIndex = dt.Month - 1;
            comboBoxD.SelectedIndex = dt.Day - 1;
            comboBoxH.SelectedIndex = dt.Hour;
            comboBoxm.SelectedIndex = dt.Minute;
            comboBoxS.SelectedIndex = dt.Second;
            // This recomputes the weekday once all three date indexes hold the device values.
            set_weekdayname();  // 曜日名をセットする。

            cMessageBox.Show(Properties.Resources.ReadFromDeviceCompleted);
        }
        private async void buttonWrite_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,The DateTime settings were written to the device after pressing the write button.");

            await DateTimeWrite ( false );
        }

        /// <summary>
        /// Returns 0 on success and 1 when the device write fails; in the wizard, the caller relies
        /// on this result.
        /// </summary>
        public async Task<int> DateTimeWrite( bool bMsg )
        {
            string s = "";
            if (RBTN_2.IsChecked == true)
            {
                DateTime dt = DateTime.Now;

                // Format: yyMMdd, then the weekday as two digits with Sunday as 00, then 24-hour
                // HHmmss. For example, Tuesday 2024-03-05 14:07:09 becomes "24030502140709".
                s += dt.ToString("yyMMdd");
                s += ((int)dt.DayOfWeek).ToString("D02");
                s += dt.ToString("HHmmss");
            }
            else
            {
                // The combos must form a real date, because the DateTime constructor throws
                // otherwise. In manual mode, set_weekdayname disables Write for such dates.
                DateTime dt = new DateTime(
                                comboBoxY.SelectedIndex + 2000,
                                comboBoxM.SelectedIndex + 1,
                                comboBoxD.SelectedIndex + 1,
                                comboBoxH.SelectedIndex,
                                comboBoxm.SelectedIndex,
                                comboBoxS.SelectedIndex
                            );

                s += dt.ToString("yyMMdd");
                s += ((int)dt.DayOfWeek).ToString("D02");
                s += dt.ToString("HHmmss");
            }

            // Any nonzero result from Com_DateTimeWrite is treated as a failed write.
            if (await SysPm.Com_DateTimeWrite(s) != 0)
            {
                cMessageBox.Show(Properties.Resources.UnableToWrite, Properties.Resources.Error);
                return 1;
            }
            // In the wizard only the success message is suppressed, and errors are still shown.
            if (!IsWizard)
            {
                cMessageBox.Show(Properties.Resources.WriteToDeviceCompletedNoReboot);
            }
            return 0;
        }

        /// <summary>
        /// In sync mode, the time combos are refreshed to now because their constructor values can
        /// be stale by the time the control appears. The weekday is then recomputed with every
        /// named element in place.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (RBTN_2.IsChecked == true)
            {
                comboBoxH.SelectedIndex = DateTime.Now.Hour;
                comboBoxm.SelectedIndex = DateTime.Now.Minute;
                comboBoxS.SelectedIndex = DateTime.Now.Second;
            }
            set_weekdayname();  // 曜日名をセットする。

        }
    }
}
