/*
 * Adds a text watermark to an image, using the font, colour and position settings held in the
 * properties; the drawing itself is done by ImageProcess.InsertText. The text is either fixed, or
 * numbered when IsAddSuffix is set. In that case each AddText call takes the next value from
 * GetNextNewName, whose counter carries over between calls until ResetUsedCount sets it back to
 * zero. Placement is either absolute, where X/Y are used as given, or relative, where the text is
 * measured first, one of nine anchor points is computed and X/Y are added as an offset. Any
 * exception gives null instead of being thrown.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace ComImgProc
{
    /// <summary>
    /// 添加文字任务
    /// </summary>
    public class InsertText : Task
    {
        public InsertText()
        {
            this.Name = TaskName.ADD_TEXT;
            this.Type = TaskType.ADD_TEXT;
            this.Priority = 1;
        }
        private string text = "";//要添加的文字
        private bool isAddSuffix;
        /// <summary>
        /// Number of suffixes handed out so far; added to firstNum to form the next number, and
        /// cleared only by ResetUsedCount.
        /// </summary>
        private int usedCount;
        private int firstNum;
        /// <summary>
        /// Minimum digit count, used as the "d" format width, so 1 means no zero padding and 3
        /// turns 7 into "007".
        /// </summary>
        private int bitNum = 1;
        private AutoTailType autoTail;
        private float xPosition;
        private float yPosition;
        private string fontName = "Times New Roman";
        private float fontSize = 10f;
        /// <summary>
        /// Empty means regular; otherwise it is matched without regard to case against bold,
        /// italic, underline or strikeout.
        /// </summary>
        private string fontStyle = "";
        private Color colorBegin = Color.FromKnownColor(KnownColor.Black);//渐变色
        private Color colorEnd = Color.FromKnownColor(KnownColor.Black);
        /// <summary>
        /// Left at the enum default, ABSOLUTE, unless it is set.
        /// </summary>
        private PositionType posType;
        /// <summary>
        /// Used only when posType is RELATIVE.
        /// </summary>
        private NinePosition relativePos = NinePosition.CENTER;

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public bool IsAddSuffix
        {
            get { return isAddSuffix; }
            set { isAddSuffix = value; }
        }

        public int FirstNum
        {
            get { return firstNum; }
            set { firstNum = value; }
        }

        public int BitNum
        {
            get { return bitNum; }
            set { bitNum = value; }
        }

        public AutoTailType AutoTail
        {
            get { return autoTail; }
            set { autoTail = value; }
        }

        public float XPosition
        {
            get { return xPosition; }
            set { xPosition = value; }
        }

        public float YPosition
        {
            get { return yPosition; }
            set { yPosition = value; }
        }

        public string FontName
        {
            get { return fontName; }
            set { fontName = value; }
        }

        public float FontSize
        {
            get { return fontSize; }
            set { fontSize = value; }
        }

        public string FontStyle
        {
            get { return fontStyle; }
            set { fontStyle = value; }
        }

        public Color ColorBegin
        {
            get { return colorBegin; }
            set { colorBegin = value; }
        }

        public Color ColorEnd
        {
            get { return colorEnd; }
            set { colorEnd = value; }
        }

        public PositionType PosType
        {
            get { return posType; }
            set { posType = value; }
        }

        public NinePosition RelativePos
        {
            get { return relativePos; }
            set { relativePos = value; }
        }

        /// <summary>
        /// 重置为0
        /// </summary>
        public void ResetUsedCount()
        {
            // After this, the next suffix starts again at FirstNum.
            this.usedCount = 0;
        }


        /// <summary>
        /// 获得下一个新文件名
        /// </summary>
        /// <returns></returns>
        public string GetNextNewName()
        {
            string newName = null;
            try
            {
                // Example: Text "img", firstNum 5, usedCount 2, BitNum 3 gives "img(007)" with
                // brackets or "img007" without, and usedCount becomes 3. Any other AutoTail value
                // returns null and leaves the counter unchanged.
                switch (AutoTail)
                {
                    case AutoTailType.NUM_WITH_BRACKET:
                        {
                            // The counter is advanced only after formatting succeeds, so a
                            // formatting exception leaves usedCount as it was and returns null.
                            newName = Text + "(" + (firstNum + usedCount).ToString("d" + BitNum) + ")";//添加文字+(xx)
                            usedCount++;
                            break;
                        }
                    case AutoTailType.NUM_WITH_NO_BRACKET:
                        {
                            newName = Text + (firstNum + usedCount).ToString("d" + BitNum);//添加文字+xx
                            usedCount++;
                            break;
                        }
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                newName = null;
            }
            return newName;
        }

        /// <summary>
        /// 添加文字水印
        /// </summary>
        /// <param name="srcImage">要添加文字水印的图片</param>
        /// <returns>返回添加了文字水印后的图片</returns>
        public Image AddText(Image srcImage)
        {
            Image tempImg = null;
            try
            {
                string writeText = "";//要添加的文字
                // Each call with suffixes turned on uses up one number, so repeated calls across a
                // batch number the images in sequence.
                if (isAddSuffix)
                {
                    writeText = this.GetNextNewName();
                }
                else
                {
                    writeText = this.text;
                }
                // A posType outside the two handled values leaves tempImg null, which is then
                // returned.
                switch (posType)
                {
                    case PositionType.ABSOLUTE:
                        {
                            tempImg = ImageProcess.InsertText(srcImage, writeText, xPosition, yPosition, fontName, fontSize, fontStyle, colorBegin, colorEnd);
                            break;
                        }
                    case PositionType.RELATIVE:
                        {
                            #region 相对位置的两个基准点参数
                            float referPosX = 0;
                            float referPosY = 0;
                            #endregion
                            #region 获取文字长度高度
                            // Measured on a scratch bitmap, as an image with an indexed pixel
                            // format (a GIF, say) gives no Graphics.
                            Bitmap measureImg = new Bitmap(1, 1);
                            Graphics g = Graphics.FromImage(measureImg);
                            // These defaults are written back into the fields, so later calls also
                            // see the filled-in font name.
                            if (string.IsNullOrEmpty(fontName)) fontName = "Times New Roman";
                            if (fontSize.Equals(null)) fontSize = 10f;
                            Font tempFt = new Font(fontName, fontSize);
                            // Only one of the four named styles can be applied; any other string
                            // gives Regular, and the first Font is disposed before it is replaced.
                            if (!string.IsNullOrEmpty(fontStyle))
                            {
                                System.Drawing.FontStyle ft = System.Drawing.FontStyle.Regular;
                                switch (fontStyle.ToLower())
                                {
                                    case "bold": ft = System.Drawing.FontStyle.Bold; break;
                                    case "italic": ft = System.Drawing.FontStyle.Italic; break;
                                    case "underline": ft = System.Drawing.FontStyle.Underline; break;
                                    case "strikeout": ft = System.Drawing.FontStyle.Strikeout; break;
                                    default: break;
                                }
                                tempFt.Dispose();
                                tempFt = new Font(fontName, fontSize, ft);
                            }
                            // Pixel units and the same anti-aliasing hint make strSize comparable
                            // with srcImage.Width/Height. Typographic format with
                            // MeasureTrailingSpaces lets trailing spaces count toward the width.
                            g.TextRenderingHint = TextRenderingHint.AntiAlias;
                            g.PageUnit = GraphicsUnit.Pixel;
                            StringFormat f = StringFormat.GenericTypographic;
                            f.FormatFlags = f.FormatFlags | StringFormatFlags.MeasureTrailingSpaces;
                            // The Graphics, Font and StringFormat objects are used only for
                            // measuring and are disposed right after.
                            SizeF strSize = g.MeasureString(writeText, tempFt, new PointF(0, 0), f);
                            f.Dispose();
                            tempFt.Dispose();
                            g.Dispose();
                            measureImg.Dispose();
                            #endregion
                            #region 九宫格相对位置
                            // Example: an 800x600 image with text measured at 200x40 and CENTER
                            // gives an anchor of (300, 280). Right and bottom anchors put the text
                            // flush with the edge, and text wider or taller than the image gives a
                            // negative anchor.
                            switch (this.relativePos)
                            {
                                case NinePosition.TOP_LEFT: referPosX = 0; referPosY = 0; break;
                                case NinePosition.TOP_MIDDLE: referPosX = (srcImage.Width - strSize.Width) / 2; referPosY = 0; break;
                                case NinePosition.TOP_RIGHT: referPosX = srcImage.Width - strSize.Width; referPosY = 0; break;
                                case NinePosition.MIDDLE_LEFT: referPosX = 0; referPosY = (srcImage.Height - strSize.Height) / 2; break;
                                case NinePosition.CENTER: referPosX = (srcImage.Width - strSize.Width) / 2; referPosY = (srcImage.Height - strSize.Height) / 2; break;
                                case NinePosition.MIDDLE_RIGHT: referPosX = srcImage.Width - strSize.Width; referPosY = (srcImage.Height - strSize.Height) / 2; break;
                                case NinePosition.BOTTOM_LEFT: referPosX = 0; referPosY = (srcImage.Height - strSize.Height); break;
                                case NinePosition.BOTTOM_MIDDLE: referPosX = (srcImage.Width - strSize.Width) / 2; referPosY = (srcImage.Height - strSize.Height); break;
                                case NinePosition.BOTTOM_RIGHT: referPosX = srcImage.Width - strSize.Width; referPosY = (srcImage.Height - strSize.Height); break;
                                default: break;
                            }
                            #endregion
                            // In relative mode xPosition/yPosition act as offsets from the anchor;
                            // for instance 10 and -5 move the centred example to (310, 275).
                            tempImg = ImageProcess.InsertText(srcImage, writeText, referPosX + xPosition, referPosY + yPosition, fontName, fontSize, fontStyle, colorBegin, colorEnd);
                            break;
                        }
                    default: break;
                }
            }
            catch (Exception)
            {
                // Any failure, including in measuring or drawing, is reported to the caller only
                // as a null image.
                tempImg = null;
            }
            return tempImg;
        }
    }
}
