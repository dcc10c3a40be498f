/*
 * Rotation and flip task. It stores a RotateType choice and, for each image, converts it to the
 * matching System.Drawing RotateFlipType and hands the image to ImageProcess.RotateFlip. The
 * conversion rewrites vertical and double flips as a rotation plus a horizontal flip, because a
 * flip about Y equals a 180° turn combined with a flip about X.
 */
using System;
using System.Drawing;

namespace ComImgProc
{
    public class Rotate : Task
    {
        /// <summary>
        /// Defaults to a 90° turn without flipping when RotateStyle is never set.
        /// </summary>
        private RotateType rotateFlipType = RotateType.Rotate90FlipNone;
        public Rotate()
        {
            Name = TaskName.ROTATE_FLIP;
            Type = TaskType.ROTATE_FLIP;
            Priority = 1;
        }

        public RotateType RotateStyle
        {
            get
            {
                return rotateFlipType;
            }
            set
            {
                rotateFlipType = value;
            }
        }

        /// <summary>
        /// A pure mapping that ignores instance state; any value not listed yields
        /// RotateNoneFlipNone.
        /// </summary>
        public static RotateFlipType GetRotateFlipType(RotateType rotateType)
        {
            RotateFlipType result = RotateFlipType.RotateNoneFlipNone;
            try
            {
                switch (rotateType)
                {
                    case RotateType.RotateNoneFlipNone:
                        result = RotateFlipType.RotateNoneFlipNone;
                        break;
                    case RotateType.Rotate90FlipNone:
                        result = RotateFlipType.Rotate90FlipNone;
                        break;
                    case RotateType.Rotate180FlipNone:
                        result = RotateFlipType.Rotate180FlipNone;
                        break;
                    case RotateType.Rotate270FlipNone:
                        result = RotateFlipType.Rotate270FlipNone;
                        break;
                    case RotateType.RotateNoneFlipX:
                        result = RotateFlipType.RotateNoneFlipX;
                        break;
                    case RotateType.Rotate90FlipX:
                        result = RotateFlipType.Rotate90FlipX;
                        break;
                    case RotateType.Rotate180FlipX:
                        result = RotateFlipType.Rotate180FlipX;
                        break;
                    case RotateType.Rotate270FlipX:
                        result = RotateFlipType.Rotate270FlipX;
                        break;
                    case RotateType.RotateNoneFlipY:
                        // Flip Y equals a 180° turn plus flip X, so each FlipY case adds 180° to
                        // its rotation: 0 + 180 gives Rotate180FlipX.
                        result = RotateFlipType.Rotate180FlipX;
                        break;
                    case RotateType.Rotate90FlipY:
                        // 90 + 180 = 270, hence Rotate270FlipX.
                        result = RotateFlipType.Rotate270FlipX;
                        break;
                    case RotateType.Rotate180FlipY:
                        // 180 + 180 = 360, which is a full turn, leaving only the X flip.
                        result = RotateFlipType.RotateNoneFlipX;
                        break;
                    case RotateType.Rotate270FlipY:
                        result = RotateFlipType.Rotate90FlipX;
                        break;
                    case RotateType.RotateNoneFlipXY:
                        // Flipping both axes equals a 180° turn, so each FlipXY case adds 180° and
                        // drops the flip.
                        result = RotateFlipType.Rotate180FlipNone;
                        break;
                    case RotateType.Rotate90FlipXY:
                        result = RotateFlipType.Rotate270FlipNone;
                        break;
                    case RotateType.Rotate180FlipXY:
                        result = RotateFlipType.RotateNoneFlipNone;
                        break;
                    case RotateType.Rotate270FlipXY:
                        // 270 + 180 = 450, which is 90 after removing a full turn.
                        result = RotateFlipType.Rotate90FlipNone;
                        break;
                }
            }
            catch (Exception)
            {
                result = RotateFlipType.RotateNoneFlipNone;
            }
            return result;
        }

        public Image RotateFlip(Image srcImage)
        {
            return ImageProcess.RotateFlip(srcImage, GetRotateFlipType(rotateFlipType));
        }
    }
}
