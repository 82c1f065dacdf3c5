/*
 * Limits the numeric text boxes on the IPv4 connection panel to the digits 0-9 and to values no
 * higher than 255. Typing and pasting are screened before they reach the box. Both handlers also
 * store the box's text as it was before the accepted input arrives. When the new text goes over
 * 255, the TextChanged handler puts that stored text back. Text that still holds non-digits is cut
 * down to its digits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace DS60MUApp
{
    namespace CTL_ConnectMenu
    {
        /// <summary>
        /// UserControl_ConnectIPV4.xaml の相互作用ロジック
        /// </summary>
        public partial class UserControl_ConnectIPV4 : System.Windows.Controls.UserControl
        {
            public UserControl_ConnectIPV4()
            {
                InitializeComponent();
            }
            /////////////////////////////////////////// イベントの処理
            private static readonly Regex regex09 = new Regex("[^0-9]+");
            /// <summary>
            /// Returns true when the text contains no non-digit character. An empty string also
            /// passes, because the pattern finds nothing to match.
            /// </summary>
            private static bool IsNumTextAllowed(string text)
            {
                return !regex09.IsMatch(text);
            }

            /// <summary>
            /// Static, so one value is shared by every box and every instance using these handlers.
            /// It holds the text from before the last accepted keystroke or paste, because preview
            /// and paste events fire before the box changes.
            /// </summary>
            private static string mtxt;

            // 数字0-9のみ入力可能
            private void NumPreviewTextInput(object sender, TextCompositionEventArgs e)
            {
                var result = IsNumTextAllowed(e.Text);

                if (result)
                {
                    //正しく入力できたとき、現在のテキストに保存しておく
                    mtxt = ((TextBox)sender).Text;
                }

                // Setting Handled to true drops the typed characters; false lets them through.
                e.Handled = !result;    // 変換の中止
                                        // Trueで無効（値は入力されない）、Falseで有効（値は入力される）
            }

            // 数字0-9のみコピー＆ペーストを受け付ける
            private void NumTextBoxPasting(object sender, DataObjectPastingEventArgs e)
            {
                // Only string data is checked; anything else is rejected by the else branch.
                if (e.DataObject.GetDataPresent(typeof(string)))
                {
                    string text = (string)e.DataObject.GetData(typeof(string));
                    if (!IsNumTextAllowed(text))
                    {
                        e.CancelCommand();
                    }
                    else
                    {
                        //正しく入力できたとき、現在のテキストに保存しておく
                        mtxt = ((TextBox)sender).Text;
                    }
                }
                else
                {
                    e.CancelCommand();
                }
            }

            // 0-255に制限する
            private void TXT_Station_TextChanged(object sender, TextChangedEventArgs e)
            {
                TextBox tb = (TextBox)sender;
                if (tb.Text == null)
                {
                    tb.Text = "";
                }

                var text = tb.Text;
                if (!IsNumTextAllowed(text))
                {
                    // Strips non-digits, e.g. "1a2" becomes "12". Assigning Text raises
                    // TextChanged again, and that second pass checks the range on the cleaned
                    // text.
                    tb.Text = regex09.Replace(text, "");
                    tb.CaretIndex = tb.Text.Length;
                    return;
                }
                // An empty box skips the range check, so the user can clear the field.
                if (text.Length > 0)
                {
                    // Non-digits such as a space are removed above, so Parse sees a non-empty digit
                    // string here.
                    if (int.Parse(text) > 255)
                    {
                        // E.g. with "25" shown, typing "6" gives "256". The value is over 255, so
                        // "25" is put back and the caret goes to position 2.
                        tb.Text = mtxt;     //ひとつ前のテキストに戻す
                        tb.CaretIndex = 2;  //文字数があっているので TextMaxLength があれば無くてもいい
                    }
                }
            }
        }
    }
}
