/*
 * Dialog for entering an ID code as an unsigned 32-bit number in hexadecimal, decimal or octal,
 * with the base chosen in CMB_ConvID; when CMB_IDCodeSel is "0" the ID fields are turned off.
 * Typed and pasted text is screened with the regex for the base. A change of base rewrites the
 * current value in the new base, using str_ConvID_before as the old base. Every text change is
 * checked by parsing, and InputValidation marks the box red and disables OK when the value is
 * empty, zero or cannot be parsed. Handlers for selection and text changes return early while the
 * window is not active.
 */
using System;

using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DS60MUApp.Properties;


namespace DS60MUApp
{
    /// <summary>
    /// WindowsAttributeSettings.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowsAttributeSettings : Window
    {
        /// <summary>
        /// Base of the text now in TXT_IDCode, used to parse that text when the base changes; null
        /// or an unknown value is read as HEX. Each change of base replaces it with the new
        /// selection.
        /// </summary>
        public string str_ConvID_before { get; set; }

        /// <summary>
        /// These patterns are not anchored, so IsMatch is true when the text has at least one digit
        /// of the base anywhere in it.
        /// </summary>
        static readonly Regex regexHEX = new Regex("[0-9a-fA-F]+");
        static readonly Regex regexDEC = new Regex("[0-9]+");
        static readonly Regex regexOCT = new Regex("[0-7]+");

        public WindowsAttributeSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog and passes the result to the
        /// caller.
        /// </summary>
        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void BTN_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Returns true when the text has no digit of the base, which the callers treat as input to
        /// reject; e.g. "G" is rejected for HEX but "1G" is not.
        /// </summary>
        private static bool IsregexHEXTextAllowed(string text)
        {
            return !regexHEX.IsMatch(text);
        }
        private static bool IsregexDECTextAllowed(string text)
        {
            return !regexDEC.IsMatch(text);
        }
        private static bool IsregexOCTTextAllowed(string text)
        {
            return !regexOCT.IsMatch(text);
        }

        private void TextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Pasted strings get the same rule as typed text for the current base. Data that is not
        /// text is always refused, and when no base is selected res stays false, so the text is
        /// accepted.
        /// </summary>
        private void TXT_IDCode_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // コピーペーストで貼り付け時に判定をかける

            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (string)e.DataObject.GetData(typeof(String));
                bool res = false;

                string str_Sel = CMB_ConvID.SelectedValue?.ToString() ?? "";

                switch (str_Sel)
                {
                    case "HEX":
                        {
                            res = IsregexHEXTextAllowed(text);
                            break;
                        }
                    case "DEC":
                        {
                            res = IsregexDECTextAllowed(text);
                            break;
                        }
                    case "OCT":
                        {
                            res = IsregexOCTTextAllowed(text);
                            break;
                        }
                }

                if (res == true)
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
        /// Setting Handled to true drops the typed characters; when no base is selected nothing is
        /// filtered.
        /// </summary>
        private void TXT_IDCode_Input(object sender, TextCompositionEventArgs e)
        {
            string str_in = e.Text;
            bool res = false;

            string str_Sel = CMB_ConvID.SelectedValue?.ToString() ?? ""; 
            switch (str_Sel)
            {
                case "HEX":
                    {
                        res = IsregexHEXTextAllowed(str_in);
                        break;
                    }
                case "DEC":
                    {
                        res = IsregexDECTextAllowed(str_in);
                        break;
                    }
                case "OCT":
                    {
                        res = IsregexOCTTextAllowed(str_in);
                        break;
                    }
            }

            e.Handled = res;
        }

        /// <summary>
        /// Converts the current text from the old base in str_ConvID_before to the newly selected
        /// base, e.g. "FF" in HEX becomes "255" in DEC, and that becomes "377" in OCT.
        /// </summary>
        private void CMB_ConvID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsActive == false) return;

            UInt32 num = 0;

            if (!string.IsNullOrEmpty(TXT_IDCode.Text))
            {
                try
                {
                    switch (str_ConvID_before)
                    {
                        case "HEX":
                        default:
                            num = Convert.ToUInt32(TXT_IDCode.Text, 16);
                            break;
                        case "DEC":
                            num = Convert.ToUInt32(TXT_IDCode.Text);
                            break;
                        case "OCT":
                            num = Convert.ToUInt32(TXT_IDCode.Text, 8);
                            break;
                    }
                }
                catch (OverflowException)
                {
                    // A value too large for UInt32 is clamped, so it becomes FFFFFFFF in
                    // hexadecimal.
                    num = UInt32.MaxValue;
                }
                catch (FormatException)
                {
                    // Text that cannot be parsed gives 0, which leaves the text as it is below.
                    num = 0;
                }
            }

            string str_Sel = CMB_ConvID.SelectedValue?.ToString() ?? "";
            str_ConvID_before = str_Sel;

            // These are the most digits a UInt32 can have in each base: FFFFFFFF has 8, 4294967295
            // has 10 and 37777777777 has 11.
            TXT_IDCode.MaxLength = str_Sel == "DEC" ? 10 : str_Sel == "OCT" ? 11 : 8;

            // A value of 0, from empty, zero or unparsable text, leaves the text unchanged in the
            // new base.
            if (num != 0)
            {
                switch (str_Sel)
                {
                    case "HEX":
                    default:
                        TXT_IDCode.MaxLength = 8;
                        // Widening to Int64 keeps values above Int32.MaxValue positive, so
                        // Convert.ToString gives plain digits and not a two's-complement form.
                        TXT_IDCode.Text = Convert.ToString((Int64)num, 16).ToUpper();
                        return;
                    case "DEC":
                        TXT_IDCode.MaxLength = 10;
                        TXT_IDCode.Text = Convert.ToString((Int64)num, 10);
                        return;
                    case "OCT":
                        TXT_IDCode.MaxLength = 11;
                        TXT_IDCode.Text = Convert.ToString((Int64)num, 8);
                        break;
                }
            }

            return;
        }

        /// <summary>
        /// The box counts as valid only for a value from 1 up in the selected base; empty, zero,
        /// overflowing or malformed text is invalid, and a disabled box is always valid. When no
        /// base is selected the state stays as it was.
        /// </summary>
        private void TXT_IDCode_Change(object sender, TextChangedEventArgs e)
        {
            if ( IsActive == false) return;

            if (TXT_IDCode.IsEnabled == false)
            {
                InputValidation(TXT_IDCode, true);
                return;
            }

            string str_Sel = CMB_ConvID.SelectedValue?.ToString() ?? "";
            if (str_Sel.Length > 0)
            {
                try
                {
                    if (TXT_IDCode.Text == "")
                    {
                        InputValidation(TXT_IDCode, false);
                        return;
                    }

                    UInt32 num = 0;
                    switch (str_Sel)
                    {
                        case "HEX":
                            num = Convert.ToUInt32(TXT_IDCode.Text, 16);
                            break;
                        case "DEC":
                            num = Convert.ToUInt32(TXT_IDCode.Text, 10);
                            break;
                        case "OCT":
                            num = Convert.ToUInt32(TXT_IDCode.Text, 8);
                            break;
                        default:
                            num = 0;
                            break;
                    }

                    if ((num > 0) && (num <= UInt32.MaxValue))
                    {
                        InputValidation(TXT_IDCode, true);
                    }
                    else
                    {
                        InputValidation(TXT_IDCode, false);
                    }
                }
                catch (System.OverflowException)
                {
                    InputValidation(TXT_IDCode, false);
                }
                catch (System.FormatException)
                {
                    InputValidation(TXT_IDCode, false);
                }
            }
        }

        // TextBoxが正解なら枠をデフォルトに戻す、不正解なら枠を赤色に変更して、OKボタンを押下不可にする
        private void InputValidation(System.Windows.Controls.TextBox textBox, bool flg)
        {
            System.String code = "#FF0000";
            System.Windows.Media.Color c = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(code);
            if (flg)
            {
                // ClearValue removes the local brush, so the border goes back to the value from
                // the style or the default.
                textBox.ClearValue(System.Windows.Controls.Control.BorderBrushProperty);
                BTN_OK.IsEnabled = true;
            }
            else
            {
                textBox.BorderBrush = new System.Windows.Media.SolidColorBrush(c);
                BTN_OK.IsEnabled = false;
            }
        }

        /// <summary>
        /// "0" turns off both the base and text fields, and MaxLength is set again for the current
        /// base, or 8 when none is selected. A disabled text box is forced valid so OK stays
        /// usable; otherwise the text is checked again by calling TXT_IDCode_Change directly, which
        /// does not read its arguments.
        /// </summary>
        private void CMB_IDCodeSel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsActive == false) return;

            if (CMB_IDCodeSel.SelectedValue.ToString() == "0")
            {
                CMB_ConvID.IsEnabled = false;
                TXT_IDCode.IsEnabled = false;
            }
            else
            {
                CMB_ConvID.IsEnabled = true;
                TXT_IDCode.IsEnabled = true;
            }

            switch (CMB_ConvID.SelectedValue as String)
            {
                case "HEX":
                default:
                    TXT_IDCode.MaxLength = 8;
                    break;
                case "DEC":
                    TXT_IDCode.MaxLength = 10;
                    break;
                case "OCT":
                    TXT_IDCode.MaxLength = 11;
                    break;
            }


            if (TXT_IDCode.IsEnabled == false)
            {
                InputValidation(TXT_IDCode, true);
                return;
            }

            TXT_IDCode_Change(null,null);
        }

        private void CMB_ConvID_Loaded(object sender, RoutedEventArgs e)
        {
            // Enables the base selector once it has loaded, unless the ID code selection is "0".
            if (CMB_IDCodeSel.SelectedValue.ToString() != "0")
            {
                CMB_ConvID.IsEnabled = true;
            }
        }

        private void TXT_IDCode_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers the paste check here so TXT_IDCode_Pasting also screens text pasted into
            // the box.
            DataObject.AddPastingHandler(TXT_IDCode, TXT_IDCode_Pasting);

            if (CMB_IDCodeSel.SelectedValue.ToString() != "0")
            {
                TXT_IDCode.IsEnabled = true;
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SysPm.InitializeDialogWindow(this);
        }
    }
}
