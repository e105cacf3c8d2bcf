/*
 * Shows a draggable scene-style window that is kept as one shared instance. Instance creates the
 * window lazily under a lock. The Closing handler clears Instance so the next access builds a new
 * window, because a closed WPF window cannot be shown again. On load the window adds its state
 * control and binds to a SceneStyleViewModel, whose styles are requested without awaiting.
 */
namespace MeetingBar.Views.Windows
{
    using System.Net.WebSockets;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using MeetingBar.Models.MeetingModels;
    using MeetingBar.Universals;
    using MeetingBar.ViewModels.MeetingViewModels;
    using Microsoft.Win32;
    using Newtonsoft.Json;

    /// <summary>
    /// ExperienceScenes.xaml 的交互逻辑
    /// </summary>
    public partial class ExperienceScenes : Window
    {
        static object _lock = new object();
        internal static ExperienceScenes Instance
        {
            get
            {
                // The check is repeated inside the lock because another thread may have created
                // the window while this one waited.
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new ExperienceScenes();
                        }
                    }
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        static ExperienceScenes instance;

        public ExperienceScenes()
        {
            this.InitializeComponent();
            this.Loaded += ExperienceScenes_Loaded;
            this.Closing += ExperienceScenes_Closing;
        }

        private void ExperienceScenes_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // After this, the next Instance access builds a fresh window instead of returning the
            // closed one.
            Instance = null;
        }

        private void ExperienceScenes_Loaded(object sender, RoutedEventArgs e)
        {
            var ws = new CustomControls.WinState();
            ws.Window = this;
            ws.IsExit = false;
            ws.CanResize = false;
            gridState.Children.Add(ws);
            var sceneStyleVM = new SceneStyleViewModel();
            this.DataContext = sceneStyleVM;
            // Not awaited, so the load handler returns before the styles arrive.
            sceneStyleVM.GetSceneStylesAsync();
        }

        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var listView = sender as ListView;
            // Raises the wheel again as a bubbling MouseWheel event from the ListView, so the
            // ListView and its ancestors receive the scroll as well.
            listView.RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = MouseWheelEvent, Source = sender });
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // 设置此窗口可以通过鼠标左键拖动
                DragMove();
            }
            catch { }
        }
    }
}
