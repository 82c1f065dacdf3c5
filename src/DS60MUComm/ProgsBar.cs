/*
 * Shows a borderless progress window, centred on the main window, with two text lines, a bar and a
 * cancel button. The calling code creates it, sets the text with SetLabel, advances the bar with
 * UpdateLabel, and polls the static GetCancelClicked and GetProgWinIsEnabled to learn whether the
 * user cancelled or the window went away. Both flags are static, so every instance shares them,
 * and constructing a new window resets them for all callers.
 */
using DS60MUApp;
using System;
using System.Diagnostics.Tracing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DS60MUComm
{
    public class ProgsBar : Window
    {
        ProgressBar Pg_Status = new ProgressBar();  //プログレスバー
        Label l_Comment1 = new Label();          //コメント
        Label l_Comment2 = new Label();          //コメント
        Button b_Cancel = new Button();            //中止ボタン
        /// <summary>
        /// Shared by all instances; only the cancel button sets it, and only the constructor clears
        /// it.
        /// </summary>
        private static bool bCancelButtonClick = false;      //中止ボタン押下
        private static bool bProgWinIsEnabled = false;       //プログレスバーウィンドウは生きてるか

        //コンストラクタ
        public ProgsBar()
        {
            StackPanel sp = new StackPanel { Orientation = Orientation.Vertical };    //ウィンドウ

            //プログレスバー
            Pg_Status.Margin = new Thickness(0, 5, 0, 0);
            // UpdateLabel maps any now/max pair onto this fixed 0 to 1000 scale.
            Pg_Status.Maximum = 1000;
            Pg_Status.Value = 0;
            Pg_Status.Width = 550;
            Pg_Status.Height = 30;

            l_Comment1.Content = "";
            l_Comment1.Margin = new Thickness(10, 0, 0, 0);
            l_Comment1.FontSize = 16;

            l_Comment2.Content = "";
            l_Comment2.Margin = new Thickness(10, 0, 0, 0);
            l_Comment2.FontSize = 16;

            // 中止ボタン
            b_Cancel.Content = DS60MUApp.Properties.Resources.CancelKatakana;      //中止ボタン
            b_Cancel.Margin = new Thickness(10, 10, 0, 0);
            b_Cancel.FontSize = 16;
            b_Cancel.Width = 100;
            b_Cancel.Height = 40;
            b_Cancel.Click += B_Cancel_Click;               // 中止ボタンにセット
            sp.Children.Add(l_Comment1);
            sp.Children.Add(l_Comment2);
            sp.Children.Add(Pg_Status);
            sp.Children.Add(b_Cancel);

            this.Content = sp;
            this.Height = 170;
            this.Width = 600;
            this.WindowStyle = WindowStyle.None;
            this.Topmost = false;
            this.Owner = SysPm.mainWin;
            this.ShowInTaskbar = false;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The window cannot keep another size: each size change snaps it back to 600 by 170.
            this.SizeChanged += ProgsBar_SizeChenged;
            bCancelButtonClick = false;
            bProgWinIsEnabled = true;
            this.Closing += ProgsBar_Closeing;
        }

        // ウィンドウサイズが変わったところの処理
        private void ProgsBar_SizeChenged(object sender, EventArgs e)
        {
            this.Height = 170;
            this.Width = 600;
        }

        // キャンセルボタンクリック処理
        private void B_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel hides the window rather than closing it, so the Closing handler does not run
            // here and this handler clears the live flag itself.
            this.Visibility = Visibility.Hidden;
            bCancelButtonClick = true;
            bProgWinIsEnabled = false;
        }

        private void ProgsBar_Closeing(object sender, EventArgs e)
        {
            bProgWinIsEnabled = false;
        }

        static public bool GetCancelClicked()
        {
            return bCancelButtonClick;
        }

        static public bool GetProgWinIsEnabled()
        {
            return bProgWinIsEnabled;
        }

        // プログレスバーの表示を更新
        public void UpdateLabel(int now, int max)
        {
            // Integer arithmetic truncates: now 3 of max 8 gives 3000 / 8 = 375; a max of zero
            // throws DivideByZeroException.
            Pg_Status.Value = now * 1000 / max;
        }

        //　上段部分のコメント
        public void SetLabel(string l1, string l2, string cancel = null)
        {
            // A null cancel text restores the default resource caption, so a caption set by an
            // earlier call does not carry over.
            if(cancel == null)
            {
                b_Cancel.Content = DS60MUApp.Properties.Resources.CancelKatakana;      //中止ボタン
            }
            else
            {
                b_Cancel.Content = cancel;
            }
            l_Comment1.Content = l1;
            l_Comment2.Content = l2;
        }
    }
}
