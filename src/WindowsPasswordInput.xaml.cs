/*
 * Password entry dialog with a masked PasswordBox and a plain TextBox mirror that swap places,
 * switched by two eye icons. Each box's change handler caps input at 32 characters and copies it
 * to the other box. The hidden box's handler returns early, so the copy does not bounce back.
 * bEyeDoing is raised when a pointer presses an eye icon and lowered when it leaves, so focus lost
 * to that press does not reset the view to masked. OK and Cancel only set DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DS60MUApp
{
    /// <summary>
    /// WindowsPasswordInput.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowsPasswordInput : Window
    {
        /// <summary>
        /// True while a mouse or touch press is on an eye icon. Both LostFocus handlers check it
        /// before reverting to the masked view.
        /// </summary>
        private bool bEyeDoing = false;
        public WindowsPasswordInput()
        {
            this.InitializeComponent();
        }

        private void pwBox1_PasswordChanged
                      (
                        object sender,
                        RoutedEventArgs e
                      )
        {
            // While the text box is shown, textBox1_TextChanged writes Password and raises this
            // event; returning here stops the echo back into textBox1.
            if( pwBox1.Visibility == Visibility.Hidden )
            {
                return;
            }
            string strTemp;
            int    iLenFixed;

            strTemp = pwBox1.Password;
            iLenFixed = 32;
            // For example, pasting 40 characters keeps the first 32. Assigning Password raises
            // this handler again, which then finds 32 characters and only copies them.
            if( iLenFixed < strTemp.Length )
            {
                pwBox1.Password = strTemp.Substring(
                                                     0, 
                                                     iLenFixed);
            }
            // Keeps the plain mirror current, so revealing shows the same text.
            textBox1.Text = pwBox1.Password;
        }

        private void textBox1_TextChanged
                        (
                          object sender,
                          TextChangedEventArgs e
                        )
        {
            // pwBox1 is the visible box while it is being edited, and this text box is hidden
            // then, so its echo stops here.
            if (textBox1.Visibility == Visibility.Hidden)
            {
                return;
            }
            string strTemp;
            int    iLenFixed;

            strTemp = textBox1.Text;
            iLenFixed = 32;
            if (iLenFixed < strTemp.Length)
            {
                textBox1.Text = strTemp.Substring(
                                                   0,
                                                   iLenFixed);
            }
            // Assigning Password raises pwBox1_PasswordChanged, which returns at once because
            // pwBox1 is hidden while the text box is shown.
            pwBox1.Password = textBox1.Text;
        }

        private void pwBox1_GotFocus
                        (
                          object sender,
                          RoutedEventArgs e
                        )
        {
            // The reveal icon is offered only after the password box gets focus.
            imageEye1.Visibility = Visibility.Visible;
        }

        private void pwBox1_LostFocus
                        (
                          object sender,
                          RoutedEventArgs e
                        )
        {
            // When focus leaves because an eye icon was pressed, the flag keeps the current view.
            // Otherwise both icons hide and the masked box comes back.
            if( bEyeDoing == false )
            {
                imageEye1.Visibility = Visibility.Hidden;
                imageEyeClose1.Visibility = Visibility.Hidden;
                textBox1.Visibility = Visibility.Hidden;
                pwBox1.Visibility = Visibility.Visible;
            }
        }

        private void textBox1_LostFocus
                        (
                          object sender,
                          RoutedEventArgs e
                        )
        {
            // Same reset as pwBox1_LostFocus, for focus leaving the revealed text box.
            if (bEyeDoing == false)
            {
                imageEye1.Visibility = Visibility.Hidden;
                imageEyeClose1.Visibility = Visibility.Hidden;
                textBox1.Visibility = Visibility.Hidden;
                pwBox1.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Returns to the masked box. imageEye1 stays hidden until pwBox1_GotFocus shows it again.
        /// </summary>
        private void imageEyeClose1_MouseOrTouchUp()
        {
            textBox1.Visibility = Visibility.Hidden;
            pwBox1.Visibility = Visibility.Visible;
            imageEyeClose1.Visibility = Visibility.Hidden;
        }


        private void imageEye1_MouseOrTouchUp()
        {
            pwBox1.Visibility = Visibility.Hidden;
            textBox1.Visibility = Visibility.Visible;
            // Puts the caret at the end so typing continues after the revealed text.
            textBox1.Select(textBox1.Text.Length, 0);
            // Moving focus here makes pwBox1 lose focus. bEyeDoing, set by the earlier press,
            // keeps that handler from undoing this switch.
            textBox1.Focus();
            imageEye1.Visibility = Visibility.Hidden;
            imageEyeClose1.Visibility = Visibility.Visible;
        }

        private void imageEye1_MouseUp
                (
                  object sender,
                  MouseButtonEventArgs e
                )
        {
            imageEye1_MouseOrTouchUp();
        }

        private void imageEye1_TouchUp
                        (
                          object sender,
                          TouchEventArgs e
                        )
        {
            imageEye1_MouseOrTouchUp();
        }
        private void imageEyeClose1_TouchUp
                       (
                         object sender,
                         TouchEventArgs e
                       )
        {
            imageEyeClose1_MouseOrTouchUp();
        }
        private void imageEyeClose1_MouseUp
                (
                  object sender,
                  MouseButtonEventArgs e
                )
        {
            imageEyeClose1_MouseOrTouchUp();
        }
        private void imageEye1_TouchDown
                        (
                            object sender,
                            TouchEventArgs e
                        )
        {
            // Set on the press, before the focus change the click causes, so the LostFocus
            // handlers keep the view.
            bEyeDoing = true;
        }

        private void imageEye1_MouseDown
                        (
                            object sender,
                            MouseButtonEventArgs e
                        )
        {
            bEyeDoing = true;
        }

        private void imageEye1_MouseLeave
                        (
                            object sender,
                            MouseEventArgs e
                        )
        {
            // Leaving the icon ends the press, so a later focus loss reverts to the masked view
            // again.
            bEyeDoing = false;
        }

        private void imageEye1_TouchLeave
                        (
                            object sender,
                            TouchEventArgs e
                        )
        {
            bEyeDoing = false;
        }
        private void imageEyeClose1_TouchDown
                       (
                           object sender,
                           TouchEventArgs e
                       )
        {
            bEyeDoing = true;
        }

        private void imageEyeClose1_MouseDown
                        (
                            object sender,
                            MouseButtonEventArgs e
                        )
        {
            // Same guard as for imageEye1, so pressing the close icon while the text box has focus
            // does not trigger the LostFocus reset.
            bEyeDoing = true;
        }

        private void imageEyeClose1_TouchLeave
                        (
                            object sender,
                            TouchEventArgs e
                        )
        {
            bEyeDoing = false;
        }

        private void imageEyeClose1_MouseLeave
                        (
                            object sender,
                            MouseEventArgs e
                        )
        {
            bEyeDoing = false;
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        private void BTN_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /*========================================================================*/
        /*  ウィンドウのレイアウトが完了したときの処理                            */
        /*========================================================================*/
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            pwBox1.Focus();          // パスワード入力欄にカーソルを当てる
        }
    }
}
