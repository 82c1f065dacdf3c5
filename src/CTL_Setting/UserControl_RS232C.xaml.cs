/*
 * RS232C settings panel whose read and write buttons appear only when opened from the main menu.
 * Read fetches every setting and redraws the whole UI from SysPm's parameters. Write copies only
 * the RS232C fields from the UI into SysPm before sending them. Both refresh bkap from ap on
 * success.
 */
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp.CTL_Setting
{
	/// <summary>
	/// UserControl_RS232C.xaml の相互作用ロジック
	/// </summary>
	public partial class UserControl_RS232C : UserControl
	{
		public UserControl_RS232C()
		{
			InitializeComponent();

			if (SysPm.bMainMenu == false)
			{
				buttonRead.Visibility = Visibility.Collapsed;
				buttonWrite.Visibility = Visibility.Collapsed;
			}
		}

		private async void buttonRead_Click(object sender, RoutedEventArgs e)
		{
			SysPm.log.WriteLine("E,The read button was pressed to retrieve the RS232C settings from the device.");
			// A reply with more than one element counts as a successful read.
			if ((await SysPm.ReadSettingFromDevice(true, EmRDC.ALL, "")).Length > 1)
			{                                                   // [DS-60MU] 読込
				// The standard-settings loading flag stays raised for exactly the duration of
				// Pm2UI_Main, which fills the UI from parameters.
				UserControl_StandardSettings.SetLoadingChangeFlag(true);
				SysPm.Pm2UI_Main();
				UserControl_StandardSettings.SetLoadingChangeFlag(false);
				SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);		// [PCtool] 再取得
			}
		}

		private async void buttonWrite_Click(object sender, RoutedEventArgs e)
		{
			SysPm.log.WriteLine("E,The RS232C settings were written to the device after pressing the write button.");
			SysPm.UI2pm_MainRS232C();
			if (await SysPm.WriteSettingToDevice(true, EmWRC.RS232C, "", "") == 0)
			{                                                   // [DS-60MU] 書込
				SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);		// [PCtool] 再取得
			}
		}
	}
}
