/*
 * Provides a WPF settings panel that limits two text boxes to hexadecimal input and checks each
 * parsed value against a limit chosen by its paired sign combo box. The result shows as red
 * borders and as the Write button's enabled state. Read pulls all settings from the device through
 * SysPm and pushes them into the controls. Write copies the controls into SysPm parameters and
 * sends the COMPATI group. Both buttons then deep-copy SysPm.ap into SysPm.bkap. Each box's
 * validation result is kept in a field, so a change to either box re-evaluates the pair together.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;

namespace DS60MUApp.CTL_Setting
{
    /// <summary>
    /// Micro UHF compatible antenna settings
    /// </summary>
    public partial class UserControl_MicroUHFCompatible : UserControl
    {
        /// <summary>
        /// Matches any run of characters outside 0-9, a-f and A-F, so a match means the text is not
        /// pure hex.
        /// </summary>
        private static readonly Regex regexHex = new Regex("[^0-9a-fA-F]+");
        /// <summary>
        /// Last validation result for textBox0; it starts true, so the box counts as valid until
        /// its text is first checked.
        /// </summary>
        private bool TextBox0Validation = true;

        /// <summary>
        /// Last validation result for textBox1, with the same starting rule as textBox0.
        /// </summary>
        private bool TextBox1Validation = true;
        public UserControl_MicroUHFCompatible()
        {
            InitializeComponent();
            
            // Both group boxes start disabled, and nothing in this class enables them.
            groupBox1.IsEnabled = false;
            groupBox2.IsEnabled = false;
            
        }

        /// <summary>
        /// Availbale text
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static bool IsHexTextAllowed(string text)
        {

            // An empty string has no match, so it counts as allowed.
            return !regexHex.IsMatch(text);
        }



        /// <summary>
        /// TextInput TextBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HexPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled drops the typed text when it holds any non-hex character, so it
            // never reaches the box.
            e.Handled = regexHex.IsMatch(e.Text);
        }

        /// <summary>
        /// Pasting TextBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HexTextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            // A paste that carries no string data is cancelled outright.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                // The whole pasted string must be hex; one bad character rejects the entire paste.
                if (!IsHexTextAllowed(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// BtRead_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void buttonRead_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,The read button was pressed to retrieve the MicroUHFCompati settings from the device.");
            string res = await SysPm.ReadSettingFromDevice(true, EmRDC.ALL, "");
            // A result of length 0 or 1 counts as a failed read, and the controls are left
            // unchanged.
            if (res.Length <= 1)
            {
                return;
            }

            // The loading flag is raised only while Pm2UI_Main copies parameters into the
            // controls, then lowered.
            UserControl_StandardSettings.SetLoadingChangeFlag(true);
            SysPm.Pm2UI_Main();
            UserControl_StandardSettings.SetLoadingChangeFlag(false);

            // Undo以外のボタンを押下した場合、元に戻すパラメータを更新していく。
            SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);

        }


        /// <summary>
        /// BtWrite_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void buttonWrite_Click(object sender, RoutedEventArgs e)
        {
            SysPm.log.WriteLine("E,The MicroUHFCompati settings were written to the device after pressing the write button.");
            // Controls are copied into the parameters before writing, so the device receives what
            // is on screen.
            SysPm.UI2pm_AntCompati();
            await SysPm.WriteSettingToDevice(true, EmWRC.COMPATI, "", "");

            // Undo以外のボタンを押下した場合、元に戻すパラメータを更新していく。
            SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);
        }

        /// <summary>
        /// TextBox0_TextChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox0_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value;
            
            string tb0 = textBox0.Text;
            try
            {
                // Parses as base 16, for example "1D7E" gives 7550, which passes with a "-" sign,
                // and "13" gives 19, which fails with any other sign since the limit there is 18.
                // Text that cannot be parsed, or a sign combo with no selection, throws and lands
                // in the catch as invalid.
                value = Convert.ToInt32(tb0, 16);
                if (comboBoxANT0OffsetSign.SelectedValue.ToString() == "-")
                {
                    if(value > 7550)
                    {
                        TextBox0Validation = false;
                    }
                    else
                    {
                        TextBox0Validation = true;
                    }
                }
                else
                {
                    if(value > 18)
                    {
                        TextBox0Validation = false;
                    }
                    else
                    {
                        TextBox0Validation = true;
                    }
                }
                
            }
            catch (Exception)
            {
                TextBox0Validation = false;
            }

            // Both flags are passed so the Write button reflects the pair, not just this box.
            InputValidation(TextBox0Validation, TextBox1Validation);
        }

        /// <summary>
        /// TextBox1_TextChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            int value;
            
            string tb1 = textBox1.Text;
            try
            {
                // Same rule as textBox0, but checked against comboBoxANT1OffsetSign.
                value = Convert.ToInt32(tb1, 16);
                if (comboBoxANT1OffsetSign.SelectedValue.ToString() == "-")
                {
                    if(value > 7550)
                    {
                        TextBox1Validation = false;
                    }
                    else
                    {
                        TextBox1Validation = true;
                    }
                }
                else
                {
                    if(value > 18)
                    {
                        TextBox1Validation = false;
                    }
                    else
                    {
                        TextBox1Validation = true;
                    }
                }
                
                
            }
            catch (Exception)
            {
                TextBox1Validation = false;
            }

            InputValidation(TextBox0Validation, TextBox1Validation);
        }

        /// <summary>
        /// InputValid
        /// </summary>
        /// <param name="flg"></param>
        /// <param name="flg2"></param>
        private void InputValidation(bool flg, bool flg2)
        {   
            System.Windows.Media.Color color;
            // Red, used for the border of an invalid box.
            color = (Color)ColorConverter.ConvertFromString("#FF0000");

            // When not connected nothing is updated, and the borders and Write button keep their
            // earlier state.
            if (SysPm.bConnected)
            {
                try
                {
                    // TextBoxの Validation Control(赤枠)
                    if (flg) { textBox0.ClearValue(BorderBrushProperty); }
                    else { textBox0.BorderBrush = new SolidColorBrush(color); }
                    // ClearValue drops the local red brush, so the box falls back to its styled
                    // border.
                    if (flg2) { textBox1.ClearValue(BorderBrushProperty); }
                    else { textBox1.BorderBrush = new SolidColorBrush(color); }

                    // Writeボタンの制御
                    if (flg & flg2)
                    {
                        // ボタン有効化
                        buttonWrite.IsEnabled = true;
                    }
                    else
                    {
                        // ボタン無効化
                        buttonWrite.IsEnabled = false;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// The limit depends on the sign, so a sign change re-runs the text check; null event args
        /// are fine because the handler ignores them.
        /// </summary>
        private void comboBoxANT1OffsetSign_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SysPm.bConnected)
            {
                textBox1_TextChanged(textBox1, null);
            }
        }

        /// <summary>
        /// Re-checks textBox0 against the newly chosen sign, only while connected.
        /// </summary>
        private void comboBoxANT0OffsetSign_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SysPm.bConnected)
            {
                textBox0_TextChanged(textBox0, null);
            }
        }
    }
}
