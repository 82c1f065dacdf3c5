/*
 * Dialog that edits the time-range filter held in SysPm.rap. The constructor and the checkbox
 * handlers fill the date pickers and hour combos through SetTimeRange, which falls back to fixed
 * defaults when either bound is null. When the checkbox is checked, OK combines each date with its
 * selected hour, rejects an incomplete or reversed range, stores the range and clamps it into
 * lstartDateTime and lendDateTime. When the checkbox is unchecked, OK clears all four values.
 * DialogResult tells the caller whether OK or Cancel closed the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DS60MUApp
{
    /// <summary>
    /// WindowsLogFilter.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowsLogFilter : Window
    {
        // カレンダーのデフォルト時刻
        private DateTime defaultStartDateTime = new DateTime
                                                (
                                                  year: 2000,
                                                  month: 1,
                                                  day: 1,
                                                  hour: 0,
                                                  minute: 0,
                                                  second: 0
                                                );
        private DateTime defaultEndDateTime = new DateTime
                                              (
                                                year: 2099,
                                                month: 1,
                                                day: 1,
                                                hour: 17,
                                                minute: 0,
                                                second: 0
                                              );



        public WindowsLogFilter()
        {
            this.InitializeComponent();
            // Loads the currently stored range; if either end is null, the defaults are shown
            // instead.
            var temp = SysPm.rap;
            SetTimeRange(temp.startDateTime, temp.endDateTime);
        }

        /// <summary>
        /// Fills both pickers and both combos. Both bounds must be non-null to be used; otherwise
        /// both fall back to the defaults. Each combo index is set to an hour, so the combo items
        /// must list the hours in order starting from 0.
        /// </summary>
        public void SetTimeRange(DateTime? startDate, DateTime? endDate)
        {
            // 開始日時と終了日時が両方有効な値か確認
            if (startDate != null && endDate != null)
            {
                // DatePickerにDateTimeプロパティの日付部分（yyyy/mm/dd）を設定
                StartDatePicker.SelectedDate = startDate.Value.Date;
                // The end date is also taken from the rounded value, so it stays consistent with
                // the hour index set from the same rounding below.
                EndDatePicker.SelectedDate = UserControl_Log.CeilHour(endDate.Value).Date;

                // コンボボックスにDateTimeプロパティの時刻部分を設定
                StartTimeComboBox.SelectedIndex = startDate.Value.Hour;
                // The end is rounded up to the next whole hour, as UserControl_Log shows it, so a
                // stored 16:00 comes back as 16:00, 14:20 as 15:00 and 23:20 as 0:00 of the next day.
                var temp = UserControl_Log.CeilHour(endDate.Value);
                EndTimeComboBox.SelectedIndex = temp.Hour;
            }
            else
            {
                // 初期値としてデフォルト日時から日付と時刻を取得して設定
                StartDatePicker.SelectedDate = defaultStartDateTime;
                EndDatePicker.SelectedDate = defaultEndDateTime;
                StartTimeComboBox.SelectedIndex = defaultStartDateTime.Hour;
                // With the defaults, the start combo selects index 0 and the end combo selects
                // index 17.
                EndTimeComboBox.SelectedIndex = defaultEndDateTime.Hour;
            }
        }

        /*========================================================================*/
        /*  カレンダーの選択変更時の処理                                          */
        /*========================================================================*/
        private void Data_Picker_SelectedDateChanged
                        (
                            object sender,
                            System.Windows.Controls.SelectionChangedEventArgs e
                        )
        {
        }

        /*========================================================================*/
        /*  キー操作の制限を行う                                                  */
        /*========================================================================*/
        private void CustomCalendar_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // キー入力はすべてキャンセル
            e.Handled = true;
        }

        /*========================================================================*/
        /* OKボタン押下処理                                                       */
        /*========================================================================*/
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            //************************************************
            // 時刻を指定して絞込み
            //************************************************
            // コンボボックスの値取得
            DateTime? sd = StartDatePicker.SelectedDate;
            DateTime? ed = EndDatePicker.SelectedDate;
            // An unselected start combo yields an empty string, which TimeSpan.TryParse rejects,
            // so the input warning below is shown.
            string st = (StartTimeComboBox.SelectedItem as ComboBoxItem)?.Content as string ?? "";
            string et = (EndTimeComboBox.SelectedItem as ComboBoxItem).Content as string ?? "";

            // IsChecked is a nullable bool, so only an explicit true applies a range; false or
            // indeterminate goes to the branch that clears it.
            if (checkBoxSetTime.IsChecked == true)
            {
                if (sd != null && ed != null &&
                    TimeSpan.TryParse(st, out TimeSpan sts) &&
                    TimeSpan.TryParse(et, out TimeSpan ets))
                {
                    // Only the date part of each picker is kept, and the combo time is added to
                    // it. For example, if the combo text reads 15:00, TryParse yields 15 hours and
                    // the result is that day at 15:00.
                    DateTime start = sd.Value.Date + sts;
                    DateTime end = ed.Value.Date + ets;

                    // The values are written to SysPm.rap only after this check, so an invalid
                    // range is never stored while the dialog remains open.
                    if (start >= end)
                    {
                        MessageBox.Show("開始は終了より前に設定してください。", "");
                        return;
                    }
                    SysPm.rap.startDateTime = start;
                    SysPm.rap.endDateTime = end;
                }
                else
                {
                    MessageBox.Show("日付と時刻の両方を正しく選択してください。", "入力不備", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Clamps the stored range into the limits held in lstartDateTime and lendDateTime.
                // With a start limit of 08:00 and an entered start of 06:00, the start becomes
                // 08:00. A null limit makes the lifted comparison false, so that side stays as
                // entered.
                if (SysPm.rap.startDateTime < SysPm.rap.lstartDateTime)
                {
                    SysPm.rap.startDateTime = SysPm.rap.lstartDateTime;
                }
                if (SysPm.rap.endDateTime > SysPm.rap.lendDateTime)
                {
                    SysPm.rap.endDateTime = SysPm.rap.lendDateTime;
                }
            }
            else
            {
                // Turning the filter off clears the limits as well as the range, so a later
                // Checked reload finds null limits and shows the defaults.
                SysPm.rap.startDateTime = null;
                SysPm.rap.endDateTime = null;
                SysPm.rap.lstartDateTime = null;
                SysPm.rap.lendDateTime = null;
            }

            // 処理成功でダイアログを閉じるのに必須
            DialogResult = true;
        }

        /*========================================================================*/
        /* Cancelボタン押下処理                                                   */
        /*========================================================================*/
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // キャンセルでダイアログを閉じるのに必須
            DialogResult = false;
        }

        /*========================================================================*/
        /*  日時の指定チェック操作                                                */
        /*========================================================================*/
        public void checkBoxSetTime_Checked(object sender, RoutedEventArgs e)
        {
            StartDatePicker.IsEnabled = true;
            StartTimeComboBox.IsEnabled = true;
            EndDatePicker.IsEnabled = true;
            EndTimeComboBox.IsEnabled = true;
            // Reloads from the limits rather than from the stored range, so checking the box shows
            // the full allowed span. If either limit is null, the defaults appear.
            SetTimeRange(SysPm.rap.lstartDateTime, SysPm.rap.lendDateTime);
        }

        public void checkBoxSetTime_Unchecked(object sender, RoutedEventArgs e)
        {
            StartDatePicker.IsEnabled = false;
            StartTimeComboBox.IsEnabled = false;
            EndDatePicker.IsEnabled = false;
            EndTimeComboBox.IsEnabled = false;
            // Resets the now-disabled controls to the default span. Both defaults are non-null, so
            // this takes the first branch of SetTimeRange.
            SetTimeRange(defaultStartDateTime, defaultEndDateTime);
        }
    }
}
