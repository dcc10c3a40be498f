/*
 * Overlays a second image onto each processed image, either at an absolute point or at one of nine
 * anchor points plus an offset. The batch loop calls AddImage with the current image and uses the
 * return value as the next image in its chain. A null return, from any exception or from an
 * unmatched PositionType, therefore hands null to the following step. DestImage supplies the
 * overlay and DestWidth and DestHeight its drawn size. XPosition and YPosition are either the
 * absolute origin or the offset added to the anchor.
 */
using System;
using System.Drawing;

namespace ComImgProc
{
    /// <summary>
    /// 增加图片裁剪大小任务
    /// </summary>
    public class Clip : Task
    {
        /// <summary>
        /// 构造函数，用于初始化一个新图片水印的实例
        /// </summary>
        public Clip()
        {
            // Clip reports itself with the image-watermark name and type, so the batch loop treats
            // it as an ADD_IMAGE task and casts it to Clip.
            Name = TaskName.ADD_IMAGE;
            Type = TaskType.ADD_IMAGE;
            Priority = 1;
        }

        /// <summary>
        /// 裁剪后的x坐标
        /// </summary>
        private float xPosition;
        /// <summary>
        /// 裁剪后的x坐标
        /// </summary>
        public float XPosition
        {
            get
            {
                return xPosition;
            }
            set
            {
                xPosition = value;
            }
        }

        /// <summary>
        /// 裁剪后的y坐标
        /// </summary>
        private float yPosition;
        /// <summary>
        /// 裁剪后的y坐标
        /// </summary>
        public float YPosition
        {
            get
            {
                return yPosition;
            }
            set
            {
                yPosition = value;
            }
        }
        /// <summary>
        /// 裁剪后的新宽度
        /// </summary>
        private float destWidth;
        /// <summary>
        /// 裁剪后的新宽度
        /// </summary>
        public float DestWidth
        {
            get
            {
                return destWidth;
            }
            set
            {
                destWidth = value;
            }
        }
        /// <summary>
        /// 裁剪后的新高度
        /// </summary>
        private float destHeight;
        /// <summary>
        /// 裁剪后的新高度
        /// </summary>
        public float DestHeight
        {
            get
            {
                return destHeight;
            }
            set
            {
                destHeight = value;
            }
        }
        /// <summary>
        /// 用于定位点的左边距
        /// </summary>
        private float left;
        /// <summary>
        /// 用于定位点的上边距
        /// </summary>
        private float top;
        /// <summary>
        /// 用于定位点的右边距
        /// </summary>
        private float right;
        /// <summary>
        /// 用于定位点的下边距
        /// </summary>
        private float bottom;
        /// <summary>
        /// 定位点的类型
        /// </summary>
        private PositionType posType;
        /// <summary>
        /// 相对定位的方式
        /// </summary>
        private NinePosition relativePos = NinePosition.CENTER;
        /// <summary>
        /// 源图像
        /// </summary>
        private Image destImage;
        /// <summary>
        /// 水印图片的路径
        /// </summary>
        private string destImagePath = "";

        /// <summary>
        /// 裁剪后的定位点的类型
        /// </summary>
        public PositionType PosType
        {
            get
            {
                return posType;
            }
            set
            {
                posType = value;
            }
        }
        /// <summary>
        /// 相对定位的方式
        /// </summary>
        public NinePosition RelativePos
        {
            get
            {
                // Defaults to CENTER through the field initializer, so a RELATIVE placement
                // without an explicit choice is centred.
                return relativePos;
            }
            set
            {
                relativePos = value;
            }
        }
        /// <summary>
        /// 裁剪后的源图像
        /// </summary>
        public Image DestImage
        {
            get
            {
                // This image is passed to ImageProcess.InsertImage as the overlay; the image being
                // marked arrives as the AddImage argument.
                return destImage;
            }
            set
            {
                destImage = value;
            }
        }
        /// <summary>
        /// 裁剪后的水印图片的路径
        /// </summary>
        public string DestImagePath
        {
            get
            {
                return destImagePath;
            }
            set
            {
                destImagePath = value;
            }
        }

        /// <summary>
        /// 裁剪图片
        /// </summary>
        /// <param name="srcImage">待插入的图片</param>
        /// <returns>返回插入图片后的图片，出错则返回NULL</returns>
        public Image AddImage(Image srcImage)
        {
            // Stays null when posType matches neither case, and that null is returned.
            Image desImg = null;
            try
            {
                switch (posType)
                {
                    case PositionType.ABSOLUTE:
                        // ABSOLUTE places the overlay's top-left corner at (XPosition, YPosition)
                        // in source pixels, sized DestWidth by DestHeight.
                        desImg = ImageProcess.InsertImage(srcImage, destImage, xPosition, yPosition, destWidth, destHeight);
                        break;
                    case PositionType.RELATIVE:
                        // Anchor origin. A relativePos outside the nine cases leaves it at (0, 0),
                        // the same as TOP_LEFT.
                        float startPosX = 0F;
                        float startPosY = 0F;
                        switch (relativePos)
                        {
                            case NinePosition.TOP_LEFT:
                                startPosX = 0;
                                startPosY = 0;
                                break;
                            case NinePosition.TOP_MIDDLE:
                                // Horizontal centring: with an 800 px wide source and DestWidth
                                // 200, startPosX = (800 - 200) / 2 = 300.
                                startPosX = (srcImage.Width - destWidth) / 2F;
                                startPosY = 0;
                                break;
                            case NinePosition.TOP_RIGHT:
                                // Right-aligned: the overlay's right edge meets the source's right
                                // edge. An overlay wider than the source gives a negative start.
                                startPosX = srcImage.Width - destWidth;
                                startPosY = 0;
                                break;
                            case NinePosition.MIDDLE_LEFT:
                                startPosX = 0;
                                startPosY = (srcImage.Height - destHeight) / 2F;
                                break;
                            case NinePosition.CENTER:
                                // Both axes are centred: an 800x600 source with a 200x100 overlay
                                // gives (300, 250).
                                startPosX = (srcImage.Width - destWidth) / 2F;
                                startPosY = (srcImage.Height - destHeight) / 2F;
                                break;
                            case NinePosition.MIDDLE_RIGHT:
                                startPosX = srcImage.Width - destWidth;
                                startPosY = (srcImage.Height - destHeight) / 2F;
                                break;
                            case NinePosition.BOTTOM_LEFT:
                                startPosX = 0;
                                startPosY = srcImage.Height - destHeight;
                                break;
                            case NinePosition.BOTTOM_MIDDLE:
                                startPosX = (srcImage.Width - destWidth) / 2F;
                                startPosY = srcImage.Height - destHeight;
                                break;
                            case NinePosition.BOTTOM_RIGHT:
                                // An 800x600 source with a 200x100 overlay gives the anchor (600,
                                // 500).
                                startPosX = srcImage.Width - destWidth;
                                startPosY = srcImage.Height - destHeight;
                                break;
                        }
                        // Here the position values are an offset from the anchor. BOTTOM_RIGHT
                        // with XPosition = YPosition = -10 on the example above draws at (590,
                        // 490), leaving a 10 px margin.
                        desImg = ImageProcess.InsertImage(srcImage, destImage, startPosX + xPosition, startPosY + yPosition, destWidth, destHeight);
                        break;
                }
            }
            catch (Exception)
            {
                // Any exception from drawing or from reading the source size becomes a null return
                // instead of propagating.
                desImg = null;
            }
            return desImg;
        }
    }
}
