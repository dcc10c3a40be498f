using System;

namespace ComImgProc
{
    /// <summary>
    /// 任务基类，按优先级从小到大排序
    /// </summary>
    public abstract class Task : IComparable<Task>
    {
        /// <summary>
        /// 任务名称，显示给用户
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 任务类型
        /// </summary>
        public TaskType Type
        {
            get;
            set;
        }

        /// <summary>
        /// 优先级，0排在1之前
        /// </summary>
        public int Priority
        {
            get;
            set;
        }

        /// <summary>
        /// Orders tasks by Priority, lowest first.
        /// </summary>
        public int CompareTo(Task other)
        {
            return Priority.CompareTo(other.Priority);
        }
    }
}
