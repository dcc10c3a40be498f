/*
 * Grayscale task: the constructor sets its name, type and priority 1, and SetGray passes each
 * image straight to ImageProcess.SetGrayscaleUnsafe.
 */
using System;
using System.Drawing;

namespace ComImgProc
{
    public class ChangeGray : Task
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ChangeGray()
        {
            Name = TaskName.CHANGE_GRAY;
            Type = TaskType.CHANGE_GRAY;
            Priority = 1;
        }
        /// <summary>
        /// 实现图片的灰度化
        /// </summary>
        public Image SetGray(Image srcImage)
        {
            return ImageProcess.SetGrayscaleUnsafe(srcImage);
        }
    }
}
