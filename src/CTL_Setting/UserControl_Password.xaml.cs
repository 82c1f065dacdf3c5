/*
 * Password settings panel. The user turns the device password on or off and types the new password
 * twice, masked or visible. The PasswordBoxes and the plain TextBoxes mirror each other, so
 * PasswordWrite always reads the current text from pwBox1 and pwBox2. PasswordWrite checks the
 * input, sends an EmWRC.PASS write through SysPm, and refreshes the backup copy bkap only when
 * that write succeeds.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp.CTL_Setting
{
	/// <summary>
	/// UserControl_Password.xaml の相互作用ロジック
	/// </summary>
	public partial class UserControl_Password : UserControl
	{
		public UserControl_Password()
		{
			InitializeComponent();

			// Outside the main menu there is no write button, so writing happens only through a
			// call to the public PasswordWrite.
			if (SysPm.bMainMenu == false)
			{
				buttonWrite.Visibility = Visibility.Collapsed;
			}
		}

		// 表示切替（パスワードを表示する）
		private void checkBox_Changed(object sender, RoutedEventArgs e)
		{
			bool bShow = (checkBox.IsChecked == true);
			pwBox1.Visibility = pwBox2.Visibility = bShow ? Visibility.Hidden : Visibility.Visible;
			textBox1.Visibility = textBox2.Visibility = bShow ? Visibility.Visible : Visibility.Hidden;
		}

		private void pwBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			// Each copy is guarded by an inequality test. The change event it raises in the other
			// handler then finds the texts equal and stops, so the two handlers never bounce back
			// and forth.
			if (textBox1.Text != pwBox1.Password) textBox1.Text = pwBox1.Password;
			if (textBox2.Text != pwBox2.Password) textBox2.Text = pwBox2.Password;
		}

		private void textBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (pwBox1.Password != textBox1.Text) pwBox1.Password = textBox1.Text;
			if (pwBox2.Password != textBox2.Text) pwBox2.Password = textBox2.Text;
		}

		private async void buttonWrite_Click(object sender, RoutedEventArgs e)
		{
			SysPm.log.WriteLine("E,The Password settings were written to the device after pressing the write button.");
			await PasswordWrite(true);
		}

		/// <summary>
		/// 画面の設定でパスワードを書き込む（bMsg=false: 確認・完了メッセージなし）
		/// </summary>
		/// <returns>0:成功, それ以外：失敗</returns>
		public async Task<int> PasswordWrite(bool bMsg)
		{
			SysPm.ap.wbPasswordEnabled = (comboBoxPWEnable.SelectedValue.ToString() == "Enabled");
			// The match and length checks apply only when enabling. When disabling, pwBox1's
			// content is sent unchecked.
			if (SysPm.ap.wbPasswordEnabled == true)
			{
				// 新パスワードと新パスワードの確認が一致しない場合
				if (pwBox1.Password != pwBox2.Password)
				{
					cMessageBox.Show(Properties.Resources.PasswordMismatch, Properties.Resources.Error, MessageBoxButton.OK);
					return (int)EmReturn.ERR;
				}
				// パスワード文字数（4文字以上）
				if (pwBox1.Password.Length < 4)
				{
					cMessageBox.Show(Properties.Resources.PasswordLengthRequirement, Properties.Resources.Error, MessageBoxButton.OK);
					return (int)EmReturn.ERR;
				}
			}
			// A result of 0 is success. Only then is SysPm.ap copied into SysPm.bkap; a failed or
			// rejected write leaves bkap untouched.
			int ret = await SysPm.WriteSettingToDevice(bMsg, EmWRC.PASS, pwBox1.Password, "");
			if (ret == 0)
			{                                                   // [DS-60MU] 書込
				SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);		// [PCtool] 再取得
			}
			return ret;
		}
	}
}
