/*
 * Settings panel for the RS422 link, working on the shared SysPm state. On load it turns list
 * items tagged 300 to 4800 off or on, depending on the active interface and an antenna selection.
 * Read pulls device settings into SysPm.ap and the UI. Write pushes UI values to the device. After
 * each succeeds, SysPm.ap is copied into SysPm.bkap.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp.CTL_Setting
{
	/// <summary>
	/// UserControl_RS422.xaml の相互作用ロジック
	/// </summary>
	public partial class UserControl_RS422 : UserControl
	{
		public UserControl_RS422()
		{
			InitializeComponent();

			// Read and Write are hidden unless the panel is shown from the main menu.
			if (SysPm.bMainMenu == false)
			{
				buttonRead.Visibility = Visibility.Collapsed;
				buttonWrite.Visibility = Visibility.Collapsed;
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// On RS422 the five low items are disabled, and this branch never re-enables them.
			if (SysPm.NowIF == EmConnect.RS422)
			{
				foreach (ComboBoxItem cbi in comboBox5.Items)
				{
					string tag = (string)cbi.Tag;
					if (tag == "300" || tag == "600" || tag == "1200" || tag == "2400" || tag == "4800")
					{
						cbi.IsEnabled = false;
					}
				}
			}
			else
			{
				UserControl_StandardSettings usAntBase;
				if (SysPm.bMainMenu == true)
				{
					usAntBase = SysPm.mainWin.page_MainMenu.CTL_AntennaSettings.CTL_AntennaSetting1;
				}
				else
				{
					usAntBase = SysPm.mainWin.page_ConnectMenu.CTL_InitialSetting.WizardAntBase;
				}

				// If the antenna selection is "AntennaScan", the items keep whatever state they
				// already had.
				if (usAntBase.CMB_21.SelectedValue.ToString() != "AntennaScan")
				{
					foreach (ComboBoxItem cbi in comboBox5.Items)
					{
						string tag = (string)cbi.Tag;
						if (tag == "300" || tag == "600" || tag == "1200" || tag == "2400" || tag == "4800")
						{
							cbi.IsEnabled = true;
						}
					}
				}
			}
		}

		private async void buttonRead_Click(object sender, RoutedEventArgs e)
		{
			SysPm.log.WriteLine("E,The read button was pressed to retrieve the RS422 settings from the device.");
			// A result longer than one element counts as a successful read.
			if ((await SysPm.ReadSettingFromDevice(true, EmRDC.ALL, "")).Length > 1)
			{                                                   // [DS-60MU] 読込
				// The flag is raised only for the duration of the UI refresh.
				UserControl_StandardSettings.SetLoadingChangeFlag(true);
				SysPm.Pm2UI_Main();
				UserControl_StandardSettings.SetLoadingChangeFlag(false);
				SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);		// [PCtool] 再取得
			}
		}

		private async void buttonWrite_Click(object sender, RoutedEventArgs e)
		{
			SysPm.log.WriteLine("E,The RS422 settings were written to the device after pressing the write button.");
			// The UI values must be copied into SysPm first, or the write sends stale parameters.
			SysPm.UI2pm_MainRS422();
			// A return value of 0 counts as success; on failure bkap is left unchanged.
			if (await SysPm.WriteSettingToDevice(true, EmWRC.RS422, "", "") == 0)
			{                                                   // [DS-60MU] 書込
				SysPm.PmDeepCopy(SysPm.ap, ref SysPm.bkap);		// [PCtool] 再取得
			}
		}
	}
}
