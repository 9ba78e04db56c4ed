/*
 * Holds a task's name, its layout name and its begin and end times. The parameterless constructor
 * leaves the strings null and both times at DateTime.MinValue.
 */
using System;

namespace LandaLix
{
    public class TaskData
    {
        public string Name { get; set; }
        public string LayoutName { get; set; }

        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }

        //------------------------------

        public TaskData()
        {

        }

        public TaskData(string name, string layoutName, DateTime beginTime, DateTime endTime)
        {
            this.Name = name;
            this.LayoutName = layoutName;
            this.BeginTime = beginTime;
            this.EndTime = endTime;
        }
    }
}
