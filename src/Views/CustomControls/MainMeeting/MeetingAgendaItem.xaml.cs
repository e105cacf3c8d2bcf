/*
 * A single agenda entry that shows a meeting's name, creator and time range through dependency
 * properties whose change callbacks write straight into named text blocks. MeetingTime and
 * StartTime only store values; the time range is built when MeetingEndTime changes, reading
 * MeetingTime as the start, so MeetingTime must be set first.
 */
using MeetingBar.Models.MeetingModels;
using MeetingBar.ViewModels.MeetingViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MeetingBar.Views.CustomControls.MainMeeting
{
    /// <summary>
    /// 开会：我的日程表
    /// </summary>
    public partial class MeetingAgendaItem : UserControl
    {
        public MeetingAgendaItem()
        {
            InitializeComponent();
           
        }
        public string MeetingName
        {
            get { return (string)GetValue(MeetingNameProperty); }
            set { SetValue(MeetingNameProperty, value); }
        }

        /// <summary>
        /// Each new name is copied into the name text block through ToString.
        /// </summary>
        public static readonly DependencyProperty MeetingNameProperty =
             DependencyProperty.Register("MeetingName", typeof(string), typeof(MeetingAgendaItem),
                  new FrameworkPropertyMetadata((d, e) =>
                  {
                      MeetingAgendaItem v = d as MeetingAgendaItem;
                      v.txtMeetingName.Text = e.NewValue.ToString();
                  })); //设置属性值

        public string MeetingTime
        {
            get { return (string)GetValue(MeetingTimeProperty); }
            set { SetValue(MeetingTimeProperty, value); }
        }

        /// <summary>
        /// Holds the start time read by the MeetingEndTime callback; changing it alone leaves the
        /// displayed range as it was.
        /// </summary>
        public static readonly DependencyProperty MeetingTimeProperty =
             DependencyProperty.Register("MeetingTime", typeof(string), typeof(MeetingAgendaItem),
                   new FrameworkPropertyMetadata((d, e) =>
                   {
                   }));
        public string StartTime
        {
            get { return (string)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        public static readonly DependencyProperty StartTimeProperty =
             DependencyProperty.Register("StartTime", typeof(string), typeof(MeetingAgendaItem),
                    new FrameworkPropertyMetadata((d, e) =>
                    {
                    }));

        public string MeetingEndTime
        {
            get { return (string)GetValue(MeetingEndTimeProperty); }
            set { SetValue(MeetingEndTimeProperty, value); }
        }

        public static readonly DependencyProperty MeetingEndTimeProperty =
             DependencyProperty.Register("MeetingEndTime", typeof(string), typeof(MeetingAgendaItem),
                   new FrameworkPropertyMetadata((d, e) =>
                   {
                       MeetingAgendaItem v = d as MeetingAgendaItem;

                       // If either value fails to parse, the exception is swallowed and the
                       // previous time text stays.
                       try
                       {
                           // Both strings go through DateTime.Parse under the current culture and
                           // are formatted with the short time pattern "t"; under en-US, start
                           // "09:00" and end "10:30" give "9:00 AM-10:30 AM".
                           v.txtMeetingTime.Text = DateTime.Parse(v.MeetingTime).ToString("t") + "-" + DateTime.Parse(e.NewValue.ToString()).ToString("t");
                       }
                       catch
                       {

                       }
                   })); //设置属性值

        public string MeetingCreator
        {
            get { return (string)GetValue(MeetingCreatorProperty); }
            set { SetValue(MeetingCreatorProperty, value); }
        }

        /// <summary>
        /// Each new creator value is copied into the creator text block through ToString.
        /// </summary>
        public static readonly DependencyProperty MeetingCreatorProperty =
             DependencyProperty.Register("MeetingCreator", typeof(string), typeof(MeetingAgendaItem),
                  new FrameworkPropertyMetadata((d, e) =>
                  {
                      MeetingAgendaItem v = d as MeetingAgendaItem;
                      v.txtCreator.Text = e.NewValue.ToString() ;
                  }));


    }
}
