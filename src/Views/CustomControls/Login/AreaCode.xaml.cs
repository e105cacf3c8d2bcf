/*
 * Shows a searchable list of area codes for the login form. On Loaded it binds to the shared
 * AreaCodeViewModel and requests the codes, and each keystroke in the search box replaces the
 * list's items with the view model's search result. Clicking an item raises AreaCodeSelected with
 * that item's name and code, then the control hides itself, so the host only has to handle the
 * event.
 */
using MeetingBar.ViewModels.AreaCodeViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MeetingBar.Views.CustomControls.Login
{
    /// <summary>
    /// AreaCode.xaml 的交互逻辑
    /// </summary>
    public partial class AreaCode : UserControl
    {
        AreaCodeViewModel acvm;

        public event EventHandler<AreaCodeEventArgs> AreaCodeSelected;

        public AreaCode()
        {
            InitializeComponent();
            this.Loaded += AreaCode_Loaded;
        }

        /// <summary>
        /// The view model is fetched here and not in the constructor, so acvm stays null until the
        /// control first loads.
        /// </summary>
        private void AreaCode_Loaded(object sender, RoutedEventArgs e)
        {
            acvm = AreaCodeViewModel.Instance;
            this.DataContext = acvm;

            acvm.GetAreaCodeAsync((codes) => 
            {
                if (codes.Count > 0)
                {
                    
                }
            });
        }

        private void txtSearchCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            string name = txtSearchCode.Text.Trim();
            try
            {
                lvAreaCode.ItemsSource = acvm.SearchAreaCode(name);
            }
            catch { }
        }

        /// <summary>
        /// MouseWheel is a bubbling event, so raising it again from the list passes the wheel delta
        /// on to the list's ancestors.
        /// </summary>
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as ListView).RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = UIElement.MouseWheelEvent, Source = sender });
        }

        private void AreaCodeItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing the box fires txtSearchCode_TextChanged, which reloads the list with an
            // empty search.
            txtSearchCode.Text = string.Empty;

            AreaCodeItem areaCodeItem = e.Source as AreaCodeItem;
            if (areaCodeItem != null)
            {
                AreaCodeSelected?.Invoke(this, new AreaCodeEventArgs()
                {
                    AreaName = areaCodeItem.AreaName,
                    Code = areaCodeItem.CodeValue
                });
            }
            this.Visibility = Visibility.Collapsed;
        }
        
    }

    public class AreaCodeEventArgs : EventArgs
    {
        public string AreaName { get; set; }
        public string Code { get; set; }
    }
}
