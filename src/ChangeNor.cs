/*
 * Inverts an image's colours into a negative as a task with priority 1. The work is done entirely
 * by ImageProcess.SetInvertUnsafe, and the task keeps no state of its own.
 */
using System;
using System.Drawing;

namespace ComImgProc
{
    /// <summary>
    /// 更改反相/底片任务
    /// </summary>
    public class ChangeNor : Task
    {
        public ChangeNor()
        {
            this.Name = TaskName.CHANGE_NOR;
            this.Type = TaskType.CHANGE_NOR;
            this.Priority = 1;//图像处理优先级比较高
        }

        /// <summary>
        /// 转换为负片
        /// </summary>
        /// <param name="srcImage">原始图片</param>
        /// <returns>转换后的图片</returns>
        public Image SetNor(Image srcImage)
        {
            // The converted image comes straight from ImageProcess.SetInvertUnsafe, with no checks
            // or changes made here.
            return ImageProcess.SetInvertUnsafe(srcImage);
        }
    }
}
