/*
 * Selects the software version tab when disconnected. Otherwise, if the control is visible, it
 * requests STAT status and, only when that succeeds, DYNA status.
 */
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp
{
    public partial class UserControl_Others : UserControl
    {
        public UserControl_Others()
        {
            InitializeComponent();
        }

        public async void TabCTL_Others_Loaded(object sender, RoutedEventArgs e)
        {
            if (!SysPm.bConnected)
            {
                TabCTL_Others.SelectedItem = Tab_SoftVersion;
                return;
            }
            // A hidden control skips both status requests.
            if(this.IsVisible == false) return;

            var Ret = await SysPm.Comm_S_Status_STAT();
            if (Ret == true)
            {
                await SysPm.Comm_S_Status_DYNA();
            }
        }
    }
}
