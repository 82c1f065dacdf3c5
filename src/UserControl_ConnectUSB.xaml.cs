/*
 * Builds the USB connection panel from its XAML markup and adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;

namespace DS60MUApp
{
    namespace CTL_ConnectMenu
    {
        /// <summary>
        /// UserControl_ConnectUSB.xaml の相互作用ロジック
        /// </summary>
        public partial class UserControl_ConnectUSB : System.Windows.Controls.UserControl
        {
            public UserControl_ConnectUSB()
            {
                InitializeComponent();
            }

        }
    }
}
