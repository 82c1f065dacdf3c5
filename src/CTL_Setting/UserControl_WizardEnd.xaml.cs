/*
 * A wizard end page that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace DS60MUApp.CTL_Setting
{
    /// <summary>
    /// UserControl_WizardEnd.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl_WizardEnd : UserControl
    {
        public UserControl_WizardEnd()
        {
            InitializeComponent();
        }
    }
}
