/*
 * Binding model for two banks, each with a search-time count. Each setter stores the count and
 * raises PropertyChanged for the derived flags, which are computed from the fields on every read.
 * A positive count enables the bank's buttons, disables its write button and switches which of its
 * two images is visible.
 */
using System.ComponentModel;
using System.Windows;

namespace DS60MUApp.CTL_Setting
{
    public class ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// バンクの検索時間
        /// </summary>
        private int searchTimes0 = 0;

        /// <summary>
        /// バンクの検索時間
        /// </summary>
        private int searchTimes1 = 0;

        public int SearchTimes0
        {
            get { return searchTimes0; }
            // The derived getters hold no state of their own, so they are announced here; without
            // these events, bound controls would keep stale values.
            set { searchTimes0 = value; OnPropertyChanged("searchTimes0"); OnPropertyChanged("IsButtonsWrite0Enabled"); OnPropertyChanged("IsButtons0Enabled"); OnPropertyChanged("IsImage0Visible"); OnPropertyChanged("IsImage1Visible"); }
        }

        public int SearchTimes1
        {
            get { return searchTimes1; }
            set { searchTimes1 = value; OnPropertyChanged("searchTimes1"); OnPropertyChanged("IsButtonsWrite1Enabled"); OnPropertyChanged("IsButtons1Enabled"); OnPropertyChanged("IsImage2Visible"); OnPropertyChanged("IsImage3Visible"); }
        }

        /// <summary>
        /// A count of zero or below counts as none. For example, SearchTimes0 = 3 makes this true,
        /// so Image0 is Collapsed, Image1 is Visible and IsButtonsWrite0Enabled is false.
        /// </summary>
        public bool IsButtons0Enabled => searchTimes0 > 0;

        public bool IsButtons1Enabled => searchTimes1 > 0;

        public Visibility IsImage0Visible => IsButtons0Enabled ? Visibility.Collapsed : Visibility.Visible;
        public Visibility IsImage1Visible => IsButtons0Enabled ? Visibility.Visible : Visibility.Collapsed;
        public Visibility IsImage2Visible => IsButtons1Enabled ? Visibility.Collapsed : Visibility.Visible;
        public Visibility IsImage3Visible => IsButtons1Enabled ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The write button is enabled exactly when the other buttons of the same bank are
        /// disabled.
        /// </summary>
        public bool IsButtonsWrite0Enabled => !IsButtons0Enabled;
        public bool IsButtonsWrite1Enabled => !IsButtons1Enabled;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
