/*
 * Displays one area code entry. Setting CodeValue or AreaName through their dependency properties
 * runs a change callback that writes the value into the matching text block, so bindings in a list
 * template fill the item without any other wiring.
 */
using System.Windows;
using System.Windows.Controls;


namespace MeetingBar.Views.CustomControls.Login
{
    /// <summary>
    /// AreaCodeItem.xaml 的交互逻辑
    /// </summary>
    public partial class AreaCodeItem : UserControl
    {
        public static readonly DependencyProperty CodeValueProperty =
           DependencyProperty.Register("CodeValue",
               typeof(string),
               typeof(AreaCodeItem),
               new FrameworkPropertyMetadata((d, e) =>
               {
                   AreaCodeItem areaCodeItem = d as AreaCodeItem;
                   // The callback runs only when the value changes and calls ToString on the new
                   // value, so a null value is not expected; a code of 86 shows as +86.
                   areaCodeItem.txtAreaCode.Text = "+" + e.NewValue.ToString();
               }));

        public string CodeValue
        {
            get { return this.GetValue(CodeValueProperty) as string; }
            set { this.SetValue(CodeValueProperty, value); }
        }

        public static readonly DependencyProperty AreaNameProperty =
           DependencyProperty.Register("AreaName",
               typeof(string),
               typeof(AreaCodeItem),
               new FrameworkPropertyMetadata((d, e) =>
               {
                   AreaCodeItem areaCodeItem = d as AreaCodeItem;
                   areaCodeItem.txtAreaName.Text = e.NewValue.ToString();
               }));

        public string AreaName
        {
            get { return this.GetValue(AreaNameProperty) as string; }
            set { this.SetValue(AreaNameProperty, value); }
        }

        public AreaCodeItem()
        {
            InitializeComponent();
        }
    }
}
