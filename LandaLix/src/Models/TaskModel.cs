/*
 * Holds one scheduled task's name, layout name and begin and end times as bindable properties. A
 * left click passes the task's name to TaskClickHandler, if one is set.
 */
using System;
using System.Windows.Input;

namespace LandaLix.Models
{
    // scheduled task: applies its layout from its begin time
    public class TaskModel : BaseViewModel
    {
        private string taskName;
        private string layoutName;
        private DateTime beginTime;
        private DateTime endTime;
        private bool isSelected;

        /// <summary>
        /// This is a plain public field, not an event, so it holds a single handler, and assigning
        /// it replaces the previous one; null means clicks do nothing.
        /// </summary>
        public MenuItemClickDelegate TaskClickHandler;

        // name of the task
        public string TaskName
        {
            get { return taskName; }
            set
            {
                // Comparing first means assigning the same value raises no PropertyChanged, so
                // bindings are not refreshed for nothing; each notifying property here follows
                // this pattern.
                if (taskName != value)
                {
                    taskName = value;
                    NotifyPropertyChanged("TaskName");
                }
            }
        }

        // name of the layout the task applies
        public string LayoutName
        {
            get { return layoutName; }
            set
            {
                if (layoutName != value)
                {
                    layoutName = value;
                    NotifyPropertyChanged("LayoutName");
                }
            }
        }

        public DateTime BeginTime
        {
            get { return beginTime; }
            set
            {
                // DateTime equality compares ticks only, so a value that differs just in Kind
                // counts as unchanged and is not stored.
                if (beginTime != value)
                {
                    beginTime = value;
                    NotifyPropertyChanged("BeginTime");
                }
            }
        }

        public DateTime EndTime
        {
            get { return endTime; }
            set
            {
                if (endTime != value)
                {
                    endTime = value;
                    NotifyPropertyChanged("EndTime");
                }
            }
        }

        // flag indicating whether this task is selected
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        // flag indicating whether the scheduler has already applied this task
        public bool IsRunning { get; set; }

        // constructor
        public TaskModel(string name, string layoutName, DateTime beginTime, DateTime endTime)
        {
            // The values go through the setters, so each one raises its change notification from
            // the constructor; nothing checks that EndTime is after BeginTime.
            TaskName = name;
            LayoutName = layoutName;
            BeginTime = beginTime;
            EndTime = endTime;
        }

        // mouse click handler
        public void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The handler receives only the name, not this object, so any lookup of the task is
            // done by name.
            if (TaskClickHandler != null)
                TaskClickHandler(TaskName);
        }
    }
}
