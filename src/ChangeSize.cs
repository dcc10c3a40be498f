/*
 * Resize task. ResizeImage builds a target Size either from the fixed Width and Height or from the
 * source dimensions scaled by the two percentages, then hands it to ImageProcess.ResizeImage.
 */
using System;
using System.Drawing;

namespace ComImgProc
{
    /// <summary>
    /// 修改大小任务
    /// </summary>
    public class ChangeSize : Task
    {
        /// <summary>
        /// 构造函数，用于初始化一个新修改大小任务的实例
        /// </summary>
        public ChangeSize()
        {
            Name = TaskName.CHANGE_SIZE;
            Type = TaskType.CHANGE_SIZE;
            // Priority is 0 here, while the other task constructors shown use 1.
            Priority = 0;
        }

        /// <summary>
        /// 修改后的宽度
        /// </summary>
        public int Width
        {
            get;
            set;
        }

        /// <summary>
        /// 修改后的高度
        /// </summary>
        public int Height
        {
            get;
            set;
        }

        /// <summary>
        /// 是否按比例进行缩小
        /// </summary>
        private bool isUsePercent;
        /// <summary>
        /// 是否按比例进行缩小
        /// </summary>
        public bool IsUsePercent
        {
            get
            {
                return isUsePercent;
            }
            set
            {
                isUsePercent = value;
            }
        }

        /// <summary>
        /// 宽度缩小的比例[0~1]
        /// </summary>
        public float WidthPercent
        {
            get;
            set;
        }

        /// <summary>
        /// 高度缩小的比例[0~1]
        /// </summary>
        public float HeightPercent
        {
            get;
            set;
        }
        
        /// <summary>
        /// 修改图片大小
        /// </summary>
        /// <param name="srcImage">待修改的图片</param>
        /// <returns>修改后的图片</returns>
        public Image ResizeImage(Image srcImage)
        {
            if (isUsePercent == true)
            { 
               // Convert.ToInt32 rounds to the nearest integer with ties going to even: an 801 px
               // width at 0.5 gives 400.5, which becomes 400. The percentages are not
               // range-checked here.
               return ImageProcess.ResizeImage(srcImage, new Size(Convert.ToInt32(srcImage.Width * WidthPercent),
                    Convert.ToInt32(srcImage.Height * HeightPercent)));
            }
            else
            {               
                // Fixed mode uses Width and Height as set, and both are 0 when never assigned.
                return ImageProcess.ResizeImage(srcImage, new Size(Width,Height));
            }
        }
    }
}
