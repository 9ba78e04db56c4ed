/*
 * A WPF window that edits a list of scheduled tasks, each with a name, a layout and a begin and
 * end date and time. The caller passes tasks and layouts to SetTasks, and clicking a task runs
 * SelectTask through TaskClickHandler, which copies that task's values into the window's bindable
 * properties. The add, save and delete handlers check those properties with IsDataCorrect and then
 * change Tasks or the selected task, while the move handlers reorder Tasks by swapping items. The
 * window is its own data context, so XAML bindings read and write the field-backed properties,
 * whose setters raise PropertyChanged only when the value actually differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.ObjectModel;

using LandaLix.Models;

namespace LandaLix
{
    public partial class SchedulesDialog : Window, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called with no argument, the empty name tells WPF bindings that every property of the
        /// window may have changed.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // INotifyPropertyChanged Members

        public SchedulesDialog() : base()
        {
            InitializeComponent();

            // Begin and end both start at the current date, hour and minute, so a fresh form
            // describes a zero-length task that passes the date and time order checks in
            // IsDataCorrect.
            BeginDate = EndDate = DateTime.Now.Date;
            BeginHours = EndHours = DateTime.Now.Hour;
            BeginMinutes = EndMinutes = DateTime.Now.Minute;

            // Set after the initial values so bindings read them when they attach.
            this.DataContext = this;
        }

        /// <summary>
        /// Must run before selection, validation or any task button, since those read Tasks, which
        /// stays null until here. Both inputs are copied into new collections, and each task gets
        /// SelectTask as its click callback so clicking it in the list selects it in this window.
        /// </summary>
        public void SetTasks(IEnumerable<TaskModel> tasks, IEnumerable<LayoutModel> layouts)
        {
            Layouts = new List<LayoutModel>(layouts);
            Tasks = new ObservableCollection<TaskModel>(tasks);
            foreach (var item in Tasks)
            {
                item.TaskClickHandler = SelectTask;
            }
        }

        /// <summary>
        /// Marks a task selected only when its name matches exactly. With duplicate names the last
        /// match becomes SelectedTask. With no match every task is unselected, yet SelectedTask and
        /// the form fields keep their earlier values.
        /// </summary>
        public void SelectTask(string name)
        {
            foreach (var item in Tasks)
            {
                item.IsSelected = item.TaskName == name;
                if (item.IsSelected)
                {
                    SelectedTask = item;
                    TaskName = SelectedTask.TaskName;
                    LayoutName = SelectedTask.LayoutName;
                    // When no layout has this name, SelectedLayout becomes null and its setter
                    // clears the LayoutName set just above, so the task cannot be saved until a
                    // layout is picked.
                    SelectedLayout = Layouts.Where(p => p.Name == SelectedTask.LayoutName).FirstOrDefault();
                    BeginDate = SelectedTask.BeginTime.Date;
                    BeginHours = SelectedTask.BeginTime.Hour;
                    BeginMinutes = SelectedTask.BeginTime.Minute;
                    EndDate = SelectedTask.EndTime.Date;
                    EndHours = SelectedTask.EndTime.Hour;
                    EndMinutes = SelectedTask.EndTime.Minute;
                }
            }
        }

        public string TaskName
        {
            get => taskName;
            set
            {
                if (taskName != value)
                {
                    taskName = value;
                    NotifyPropertyChanged("TaskName");
                }
            }
        }
        public string LayoutName
        {
            get => layoutName;
            set
            {
                if (layoutName != value)
                {
                    layoutName = value;
                    NotifyPropertyChanged("LayoutName");
                }
            }
        }

        public DateTime BeginDate
        {
            get => beginDate;
            set
            {
                if (beginDate != value)
                {
                    beginDate = value;
                    NotifyPropertyChanged("BeginDate");
                }
            }
        }
        public int BeginHours
        {
            get => beginHours;
            set
            {
                if (beginHours != value)
                {
                    beginHours = value;
                    NotifyPropertyChanged("BeginHours");
                }
            }
        }
        public int BeginMinutes
        {
            get => beginMinutes;
            set
            {
                if (beginMinutes != value)
                {
                    beginMinutes = value;
                    NotifyPropertyChanged("BeginMinutes");
                }
            }
        }
        public DateTime EndDate
        {
            get => endDate;
            set
            {
                if (endDate != value)
                {
                    endDate = value;
                    NotifyPropertyChanged("EndDate");
                }
            }
        }
        public int EndHours
        {
            get => endHours;
            set
            {
                if (endHours != value)
                {
                    endHours = value;
                    NotifyPropertyChanged("EndHours");
                }
            }
        }
        public int EndMinutes
        {
            get => endMinutes;
            set
            {
                if (endMinutes != value)
                {
                    endMinutes = value;
                    NotifyPropertyChanged("EndMinutes");
                }
            }
        }

        public List<LayoutModel> Layouts
        {
            get => layouts;
            set
            {
                if (layouts != value)
                {
                    layouts = value;
                    NotifyPropertyChanged("Layouts");
                }
            }
        }
        /// <summary>
        /// Keeps LayoutName in step with the chosen layout; a null choice gives an empty name,
        /// which IsDataCorrect rejects with "Layout is not selected".
        /// </summary>
        public LayoutModel SelectedLayout
        {
            get => selectedLayout;
            set
            {
                if (selectedLayout != value)
                {
                    selectedLayout = value;
                    NotifyPropertyChanged("SelectedLayout");

                    if (SelectedLayout != null)
                    {
                        LayoutName = SelectedLayout.Name;
                    }
                    else
                    {
                        LayoutName = String.Empty;
                    }
                }
            }
        }
        public ObservableCollection<TaskModel> Tasks
        {
            get => tasks;
            set
            {
                if (tasks != value)
                {
                    tasks = value;
                    NotifyPropertyChanged("Tasks");
                }
            }
        }
        /// <summary>
        /// The task shown in the form, set by SelectTask and cleared by delete. While it is null,
        /// the save, delete and move buttons do nothing.
        /// </summary>
        public TaskModel SelectedTask { get; private set; }

        /// <summary>
        /// Becomes true only through OK; closing the window any other way leaves it false for the
        /// caller to read.
        /// </summary>
        public bool ModalResult { get; private set; } = false;

        /// <summary>
        /// Checks run in order and stop at the first failure, which is shown in a warning box. With
        /// save set, the selected task is left out of the duplicate-name check so an edited task
        /// can keep its own name.
        /// </summary>
        private bool IsDataCorrect(bool save = false)
        {
            if (String.IsNullOrEmpty(TaskName))
            {
                MessageBox.Show("Task name can not be empty!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                TaskNameBox.Focus();
                return false;
            }

            // For example, editing task "A" and keeping the name "A" passes when save is true, but
            // adding another "A" fails.
            if (Tasks.Where(p => p.TaskName == TaskName && (!save || p != SelectedTask)).Count() > 0)
            {
                MessageBox.Show("This name already exists!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                TaskNameBox.Focus();
                TaskNameBox.SelectAll();
                return false;
            }

            if (String.IsNullOrEmpty(LayoutName))
            {
                MessageBox.Show("Layout is not selected!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Hours and minutes are read from the box text, not from BeginHours, BeginMinutes,
            // EndHours and EndMinutes; this check rejects non-numbers and times outside a day.
            int hours = -1, minutes = -1, endHours = -1, endMinutes = -1;
            if (!Int32.TryParse(BeginHoursBox.Text, out hours) || hours < 0 || hours > 23)
            {
                MessageBox.Show("Start hours are empty or incorrect", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (!Int32.TryParse(BeginMinutesBox.Text, out minutes) || minutes < 0 || minutes > 59)
            {
                MessageBox.Show("Start minutes are empty or incorrect", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (!Int32.TryParse(EndHoursBox.Text, out endHours) || endHours < 0 || endHours > 23)
            {
                MessageBox.Show("End hours are empty or incorrect", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            if (!Int32.TryParse(EndMinutesBox.Text, out endMinutes) || endMinutes < 0 || endMinutes > 59)
            {
                MessageBox.Show("End minutes are empty or incorrect", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (EndDate < BeginDate)
            {
                MessageBox.Show("End date can not be less than begin date", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // A task runs each day of its dates from its begin time to its end time.
            if (endHours * 60 + endMinutes < hours * 60 + minutes)
            {
                // Reached, for example, with begin 10:00 and end 09:30: 9*60+30 = 570 is less than
                // 10*60 = 600. This fails even when EndDate is later than BeginDate, because dates
                // and times of day are checked separately.
                MessageBox.Show("End time can not be less than begin time", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Validates without the save flag, so the name must differ from every existing task, then
        /// adds the task at the end of the list.
        /// </summary>
        public void OnAddTaskClick(object sender, RoutedEventArgs e)
        {
            if (!IsDataCorrect())
            {
                return;
            }

            // Each DateTime takes the year, month and day from the date property and the hour and
            // minute from the time properties, with seconds always zero.
            var task = new TaskModel(TaskName, layoutName,
                new DateTime(BeginDate.Year, BeginDate.Month, BeginDate.Day, BeginHours, BeginMinutes, 0),
                new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, EndHours, EndMinutes, 0));

            task.TaskClickHandler = SelectTask;

            Tasks.Add(task);

            // The name was just checked to be unique, so this selects the new task and highlights
            // it.
            SelectTask(TaskName);
        }
        /// <summary>
        /// Asks for confirmation before validating, then overwrites the selected task's fields in
        /// place, so Tasks itself is not replaced or reordered.
        /// </summary>
        public void OnSaveTaskClick(object sender, RoutedEventArgs e)
        {
            if (SelectedTask != null && MessageBox.Show("Do you really want to change settings of selected task?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                if (!IsDataCorrect(true))
                {
                    return;
                }

                SelectedTask.TaskName = TaskName;
                SelectedTask.LayoutName = LayoutName;
                SelectedTask.BeginTime = new DateTime(BeginDate.Year, BeginDate.Month, BeginDate.Day, BeginHours, BeginMinutes, 0);
                SelectedTask.EndTime = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, EndHours, EndMinutes, 0);
            }
        }
        /// <summary>
        /// Only the name and the four time fields are reset; dates and layout keep their last
        /// values for the next task.
        /// </summary>
        public void OnDeleteTaskClick(object sender, RoutedEventArgs e)
        {
            if (SelectedTask != null && MessageBox.Show("Do you really want to delete selected task?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                Tasks.Remove(SelectedTask);
                SelectedTask = null;
                TaskName = String.Empty;
                BeginHours = BeginMinutes = EndHours = EndMinutes = 0;
            }
        }

        /// <summary>
        /// Swaps with the first task instead of shifting the rest: with A, B, C, D and C selected,
        /// the order becomes C, B, A, D. IndexOf is called again on the next line before anything
        /// moves, so it still finds the selected task.
        /// </summary>
        public void OnFirstTaskClick(object sender, RoutedEventArgs e)
        {
            if (SelectedTask != null)
            {
                var task = Tasks[Tasks.IndexOf(SelectedTask)];
                Tasks[Tasks.IndexOf(SelectedTask)] = Tasks.First();
                Tasks[0] = task;
            }
        }
        /// <summary>
        /// Swaps with the previous task; the first task stays where it is.
        /// </summary>
        public void OnUpTaskClick(object sender, RoutedEventArgs e)
        {
            if (SelectedTask != null)
            {
                var idx = Tasks.IndexOf(SelectedTask);
                if (idx > 0)
                {
                    var task = Tasks[idx];
                    Tasks[idx] = Tasks[idx - 1];
                    Tasks[idx - 1] = task;
                }
            }
        }
        /// <summary>
        /// Swaps with the next task; the last task stays where it is.
        /// </summary>
        public void OnDownTaskClick(object sender, RoutedEventArgs e)
        {
            if (SelectedTask != null)
            {
                var idx = Tasks.IndexOf(SelectedTask);
                if (idx < Tasks.Count - 1)
                {
                    var task = Tasks[idx];
                    Tasks[idx] = Tasks[idx + 1];
                    Tasks[idx + 1] = task;
                }
            }
        }
        /// <summary>
        /// Like the move to first, this is a single swap: with A, B, C, D and B selected, the order
        /// becomes A, D, C, B.
        /// </summary>
        public void OnLastTaskClick(object sender, RoutedEventArgs e)
        {
            if (SelectedTask != null)
            {
                var task = Tasks[Tasks.IndexOf(SelectedTask)];
                Tasks[Tasks.IndexOf(SelectedTask)] = Tasks.Last();
                Tasks[Tasks.Count - 1] = task;
            }
        }

        /// <summary>
        /// Passes a click on a task's list element on to the TaskModel bound to it. The sender must
        /// be a FrameworkElement whose DataContext is a TaskModel, or the cast yields null and the
        /// call throws.
        /// </summary>
        public void OnTaskMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((sender as FrameworkElement).DataContext as TaskModel).OnMouseLeftButtonDown(sender, e);
        }

        public void OnOkClick(object sender, RoutedEventArgs e)
        {
            ModalResult = true;
            Close();
        }

        /// <summary>
        /// Lets the user drag the window by pressing the left button on it.
        /// </summary>
        public void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Backing fields for the notifying properties above; set them through the properties so
        /// bindings see the change.
        /// </summary>
        String taskName;
        String layoutName;
        DateTime beginDate;
        int beginHours;
        int beginMinutes;
        DateTime endDate;
        int endHours;
        int endMinutes;
        List<LayoutModel> layouts;
        LayoutModel selectedLayout;
        ObservableCollection<TaskModel> tasks;
    }

    /// <summary>
    /// A one-way converter that shows a DateTime as text; it formats with ToString in the current
    /// thread culture and ignores the culture parameter.
    /// </summary>
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a DateTime: null or another type makes the cast throw.
            return ((DateTime)value).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported, so bind with this converter only in one-way
            // bindings.
            throw new NotSupportedException();
        }
    }
}
