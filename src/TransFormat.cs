/*
 * Format-conversion task that carries the target format name, an icon size choice and a JPEG
 * quality, and passes them to ImageProcess.TransImageFormat. The batch processor also reads
 * FileFormat directly to choose the output extension, and calls the Image-returning overload
 * inside its task chain. The other overload writes to a file and reports success as a bool. Before
 * each call, the icon size string is turned into a square pixel size.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
namespace ComImgProc
{
    /// <summary>
    /// 转换格式任务
    /// </summary>
    public class TransFormat : Task
    {
        /// <summary>
        /// 用于设置jpg压缩质量的对象
        /// </summary>
        private ImageCodecInfo jpgCodec = ImageProcess.GetEncoder(ImageFormat.Jpeg);
        /// <summary>
        /// Defaults to 100. It is passed to TransImageFormat together with the JPEG encoder looked
        /// up once when the task is constructed.
        /// </summary>
        private int jpgQuality = 100;
        /// <summary>
        /// 构造函数，用于初始化一个新转换格式任务的实例
        /// </summary>
        public TransFormat()
        {
            Name = TaskName.CHANGE_FILE_TYPE;
            Type = TaskType.CHANGE_FILE_TYPE;
            Priority = 1;
        }

        public string FileFormat
        {
            get;
            set;
        }

        /// <summary>
        /// Compared against the exact strings 16*16, 32*32, 48*48, 64*64 and 128*128; any other
        /// text, including null, maps to a 0 by 0 size.
        /// </summary>
        public string IcoSize
        {
            get;
            set;
        }

        /// <summary>
        /// jpg图片的压缩质量。范围为0~100，数字越大，质量越高
        /// </summary>
        public int JpgQuality
        {
            get
            {
                return jpgQuality;
            }
            set
            {
                // Stored as given, with no clamping to the 0 to 100 range here.
                jpgQuality = value;
            }
        }
        /// <summary>
        /// 转换图片格式
        /// </summary>
        /// <param name="srcImg">待转换的图片</param>
        /// <param name="destFile">目标文件</param>
        /// <returns>是否转换完成</returns>
        public bool FormatImage(Image srcImg, string destFile)
        {
            Size imagesize = new Size();
            // For example, 32*32 gives Width = Height = 32. The match is exact, so a value with
            // extra spaces falls through to default.
            switch (IcoSize)
            {
                case "16*16":
                    imagesize.Width = 16;
                    imagesize.Height = 16;
                    break;
                case "32*32":
                    imagesize.Width = 32;
                    imagesize.Height = 32;
                    break;
                case "48*48":
                    imagesize.Width = 48;
                    imagesize.Height = 48;
                    break;
                case "64*64":
                    imagesize.Width = 64;
                    imagesize.Height = 64;
                    break;
                case "128*128":
                    imagesize.Width = 128;
                    imagesize.Height = 128;
                    break;
                default:
                    imagesize.Width = 0;
                    imagesize.Height = 0;
                    break;
            }
            // Writes to destFile directly and reports the outcome; the JPEG encoder and quality
            // are not passed on this path.
            return ImageProcess.TransImageFormat(srcImg, destFile, FileFormat, imagesize.Width,imagesize.Height);
        }
        /// <summary>
        /// 转换图片格式
        /// </summary>
        public Image FormatImage(Image srcImg)
        {
            Size imagesize = new Size();
            switch (IcoSize)
            {
                case "16*16":
                    imagesize.Width = 16;
                    imagesize.Height = 16;
                    break;
                case "32*32":
                    imagesize.Width = 32;
                    imagesize.Height = 32;
                    break;
                case "48*48":
                    imagesize.Width = 48;
                    imagesize.Height = 48;
                    break;
                case "64*64":
                    imagesize.Width = 64;
                    imagesize.Height = 64;
                    break;
                case "128*128":
                    imagesize.Width = 128;
                    imagesize.Height = 128;
                    break;
                default:
                    imagesize.Width = 0;
                    imagesize.Height = 0;
                    break;
            }
            // Returns the converted image for the next task and, unlike the file overload, passes
            // the JPEG encoder and quality.
            return ImageProcess.TransImageFormat(srcImg, FileFormat, imagesize.Width, imagesize.Height, jpgCodec, jpgQuality);
        }
    }
}
