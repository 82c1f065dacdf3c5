/*
 * Limits what can be typed or pasted into the IPv6 address box to hex digits and colons. It checks
 * characters only and does not check that the text forms a valid address.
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
        /// UserControl_ConnectIPV6.xaml の相互作用ロジック
        /// </summary>
        public partial class UserControl_ConnectIPV6 : System.Windows.Controls.UserControl
        {
            public UserControl_ConnectIPV6()
            {
                InitializeComponent();
            }
            /////////////////////////////////////////// イベントの処理
            private static readonly Regex regexIPv6 = new Regex("[^0-9a-fA-F:]+");
            /// <summary>
            /// True when every character is 0-9, a-f, A-F or ':'. An empty string also passes.
            /// </summary>
            private static bool IsIPv6TextAllowed(string text)
            {
                return !regexIPv6.IsMatch(text);
            }

            // IPv6入力制限
            private void IPv6PreviewTextInput(object sender, TextCompositionEventArgs e)
            {
                // Handled becomes true, blocking the input, as soon as any typed character falls
                // outside the allowed set.
                e.Handled = regexIPv6.IsMatch(e.Text);  // 変換の中止
                                                        // Trueで無効（値は入力されない）、Falseで有効（値は入力される）
            }

            // IPv6コピー＆ペースト入力制限
            private void IPv6TextBoxPasting(object sender, DataObjectPastingEventArgs e)
            {
                // A paste that is not string data is cancelled outright.
                if (e.DataObject.GetDataPresent(typeof(string)))
                {
                    string text = (string)e.DataObject.GetData(typeof(string));
                    if (!IsIPv6TextAllowed(text))
                    {
                        e.CancelCommand();
                    }
                }
                else
                {
                    e.CancelCommand();
                }
            }
        }
    }
}
