using System;
using System.Windows;
using System.Reflection;

namespace DS60MUApp
{
    namespace CTL_Others
    {
        /// <summary>
        /// UserControl_SoftVersion.xaml の相互作用ロジック
        /// </summary>
        public partial class UserControl_SoftVersion : System.Windows.Controls.UserControl
        {
            public UserControl_SoftVersion()
            {
                InitializeComponent();

                Version version = this.GetType().Assembly.GetName().Version;
                // Shown as is when the assembly carries no version.
                string strVersion = "0.0.0.000";
                if (version != null)
                {
                    //aa.bb.cc.ddd
                    strVersion = version.ToString(4); //aa.bb.cc.ddd
                    string[] vers = strVersion.Split('.');
                    //aa
                    int ver1 = int.Parse(vers[0]); //大きい可能性があるので int にする
                    strVersion = ver1.ToString();
                    //bb.cc.ddd とするため "D1"
                    ver1 = int.Parse(vers[1]);
                    strVersion += ".";
                    strVersion += ver1.ToString("D1");
                    //cc.ddd とするため "D1"
                    ver1 = int.Parse(vers[2]);
                    strVersion += ".";
                    strVersion += ver1.ToString("D1");
                    //ddd とするため "D3"
                    ver1 = int.Parse(vers[3]);
                    strVersion += ".";
                    strVersion += ver1.ToString("D3");
                    strVersion += DS60MUApp.SysPm.strVerTags;
                }

                string strCopyRight = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;

                CopyRight1.Text = DS60MUApp.Properties.Resources.DS60MU;

                CopyRight2.Text = DS60MUApp.Properties.Resources.Version + "　" + strVersion;

                CopyRight3.Text = strCopyRight + DS60MUApp.Properties.Resources.CopyrightNoticeALL;
            }

            private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
            {
                // Handled is set to true to mark the navigation request as dealt with here.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
        }
    }
}
