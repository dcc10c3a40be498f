/*
 * Chinese display strings for each task kind. TaskName holds the labels each task constructor
 * assigns to Name, and TaskToolTip holds longer descriptions under the same constant names.
 */
namespace ComImgProc
{
    public class TaskName
    {
        public const string CHANGE_FILE_NAME = "修改文件名";
        public const string CHANGE_FILE_TYPE = "转换格式";
        public const string CHANGE_SIZE = "修改大小";
        public const string ADD_TEXT = "添加文字水印";
        public const string ADD_IMAGE = "添加图片水印";
        public const string ROTATE_FLIP = "旋转/翻转";
        public const string CHANGE_GRAY = "灰度/去色";
        public const string CHANGE_NOR = "反相/底片效果";
    }

    /// <summary>
    /// All eight constants here pair one for one with the TaskName constants of the same name.
    /// </summary>
    public class TaskToolTip
    {
        public const string CHANGE_FILE_NAME = "修改图片的文件名";
        public const string CHANGE_FILE_TYPE = "转换图片的存储格式，JPG格式可压缩大小";
        public const string CHANGE_SIZE = "修改图片的尺寸，像素为单位";
        public const string ADD_TEXT = "在图片指定位置添加文字水印";
        public const string ADD_IMAGE = "在图片指定位置添加图像水印";
        public const string ROTATE_FLIP = "旋转或翻转图片";
        public const string CHANGE_GRAY = "将图片灰度化";
        public const string CHANGE_NOR = "将图片反相，类似底片效果";
    }
}
