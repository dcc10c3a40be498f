using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ComImgProc;
using Xunit;

namespace ComImgProc.Tests
{
    public class TaskTests
    {
        private static readonly ImageFormat[] formats = { ImageFormat.Jpeg, ImageFormat.Png, ImageFormat.Bmp, ImageFormat.Gif, ImageFormat.Tiff, ImageFormat.Icon };

        [Theory]
        [InlineData("jpg", 0, 40)]
        [InlineData("PNG", 1, 40)]
        [InlineData("bmp", 2, 40)]
        [InlineData("gif", 3, 40)]
        [InlineData("tif", 4, 40)]
        [InlineData("ico", 1, 32)]
        public void ConvertInABatchWritesTheNewEncodingThroughLaterTasks(string format, int encoding, int size)
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            ImageFile a = TestImages.Draw(src, "a.png", 40, 40, Color.Red);
            TransFormat convert = new TransFormat { FileFormat = format, IcoSize = "32*32" };

            BatchRun run = BatchRun.Of(dest, new List<Task> { convert, new ChangeNor() }, a);

            Assert.True(run.Progress.Single().IsOk);
            // GDI+ has no icon encoder, so the batch's save writes an icon as PNG.
            Bitmap result = TestImages.LoadAs(Path.Combine(dest, "a." + format), formats[encoding], size, size);
            TestImages.AssertColor(Color.Cyan, result.GetPixel(size / 2, size / 2), 12);
        }

        [Fact]
        public void ConvertToAnUnknownFormatFails()
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            ImageFile a = TestImages.Draw(src, "a.png", 8, 8, Color.Red);
            TransFormat convert = new TransFormat { FileFormat = "xyz" };

            BatchRun run = BatchRun.Of(dest, new List<Task> { convert }, a);

            Assert.False(run.Progress.Single().IsOk);
            Assert.False(convert.FormatImage(ImageProcess.FromFile(a.FullName), Path.Combine(dest, "a.xyz")));
            Assert.False(new TransFormat { FileFormat = "ico" }.FormatImage(ImageProcess.FromFile(a.FullName), Path.Combine(dest, "a.ico")));
            Assert.Empty(Directory.GetFiles(dest));
        }

        [Theory]
        [InlineData("jpeg", 0, 40)]
        [InlineData("png", 1, 40)]
        [InlineData("bmp", 2, 40)]
        [InlineData("gif", 3, 40)]
        [InlineData("tiff", 4, 40)]
        [InlineData("ICO", 5, 48)]
        public void ConvertToAFileWritesThatEncoding(string format, int encoding, int size)
        {
            string dir = TestImages.NewDir();
            ImageFile a = TestImages.Draw(dir, "a.png", 40, 40, Color.Blue);
            string destFile = Path.Combine(dir, "out." + format);

            Assert.True(new TransFormat { FileFormat = format, IcoSize = "48*48" }.FormatImage(ImageProcess.FromFile(a.FullName), destFile));

            Bitmap result = TestImages.LoadAs(destFile, formats[encoding], size, size);
            TestImages.AssertColor(Color.Blue, result.GetPixel(size / 2, size / 2), 12);
        }

        [Fact]
        public void JpgQualitySetsTheLoss()
        {
            string dir = TestImages.NewDir();
            Bitmap gradient = new Bitmap(64, 64);
            for (int i = 0; i < 64 * 64; i++)
            {
                gradient.SetPixel(i % 64, i / 64, Color.FromArgb(i % 64 * 4, i / 64 * 4, (i % 64 + i / 64) * 2));
            }
            Image source = ImageProcess.FromFile(TestImages.Save(gradient, dir, "gradient.png").FullName);

            int low = Loss(source, new TransFormat { FileFormat = "jpg", JpgQuality = 5 }.FormatImage(source));
            int high = Loss(source, new TransFormat { FileFormat = "jpg", JpgQuality = 100 }.FormatImage(source));

            Assert.True(low > 2 * high, low + " <= 2 * " + high);
        }

        private static int Loss(Image expected, Image actual)
        {
            Assert.Equal(ImageFormat.Jpeg.Guid, actual.RawFormat.Guid);
            Bitmap a = new Bitmap(expected), b = new Bitmap(actual);
            int loss = 0;
            for (int y = 0; y < a.Height; y++)
            {
                for (int x = 0; x < a.Width; x++)
                {
                    loss += System.Math.Abs(a.GetPixel(x, y).G - b.GetPixel(x, y).G);
                }
            }
            return loss;
        }

        [Fact]
        public void ResizeSetsTheSizeAbsoluteOrInPercent()
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            ImageFile a = TestImages.Draw(src, "a.jpg", 80, 40, Color.Blue);

            BatchRun.Of(dest, new List<Task> { new ChangeSize { Width = 30, Height = 50 } }, a);
            TestImages.AssertColor(Color.Blue, TestImages.LoadAs(Path.Combine(dest, "a.jpg"), ImageFormat.Jpeg, 30, 50).GetPixel(15, 25), 12);

            BatchRun.Of(dest = TestImages.NewDir(), new List<Task> { new ChangeSize { IsUsePercent = true, WidthPercent = 0.5F, HeightPercent = 0.25F } }, a);
            TestImages.AssertColor(Color.Blue, TestImages.LoadAs(Path.Combine(dest, "a.jpg"), ImageFormat.Jpeg, 40, 10).GetPixel(20, 5), 12);
        }

        [Theory]
        [InlineData("a.png")]
        [InlineData("a.gif")]
        public void TextGoesToItsNineGridPlace(string name)
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            ImageFile a = TestImages.Draw(src, name, 200, 100, Color.White);
            InsertText text = new InsertText { Text = "MMM", FontSize = 16, PosType = PositionType.RELATIVE, RelativePos = NinePosition.BOTTOM_RIGHT, XPosition = -10 };

            BatchRun.Of(dest, new List<Task> { text }, a);

            Rectangle ink = TestImages.Ink(TestImages.LoadAs(Path.Combine(dest, name), TestImages.FormatOf(name), 200, 100));
            Assert.InRange(ink.Right, 185, 190);
            Assert.InRange(ink.Bottom, 90, 100);
            Assert.InRange(ink.Left, 100, 180);
        }

        [Fact]
        public void TextTakesItsStyleAndGradient()
        {
            string dir = TestImages.NewDir();
            Image white = ImageProcess.FromFile(TestImages.Draw(dir, "a.png", 300, 60, Color.White).FullName);
            InsertText text = new InsertText { Text = "MMMMMM", FontName = "DejaVu Sans", FontSize = 24, XPosition = 5, YPosition = 5, ColorBegin = Color.Red, ColorEnd = Color.Blue };

            Bitmap regular = new Bitmap(text.AddText(white));
            text.FontStyle = "BOLD";
            Bitmap bold = new Bitmap(text.AddText(white));

            Assert.True(InkCount(bold) > InkCount(regular) * 5 / 4);
            Rectangle ink = TestImages.Ink(bold);
            Color left = Darkest(bold, ink.Left, ink.Left + 10, ink);
            Color right = Darkest(bold, ink.Right - 10, ink.Right, ink);
            Assert.True(left.R > 150 && left.B < 100, "left " + left);
            Assert.True(right.B > 150 && right.R < 100, "right " + right);
        }

        private static int InkCount(Bitmap bmp)
        {
            int count = 0;
            for (int y = 0; y < bmp.Height; y++)
            {
                for (int x = 0; x < bmp.Width; x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    count += c.R + c.G + c.B < 600 ? 1 : 0;
                }
            }
            return count;
        }

        private static Color Darkest(Bitmap bmp, int from, int to, Rectangle ink)
        {
            Color darkest = Color.White;
            for (int y = ink.Top; y < ink.Bottom; y++)
            {
                for (int x = from; x < to; x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    darkest = c.G < darkest.G ? c : darkest;
                }
            }
            return darkest;
        }

        [Fact]
        public void TextSuffixNumbersEachImageAndRestartsAtEveryRun()
        {
            string src = TestImages.NewDir();
            ImageFile a = TestImages.Draw(src, "a.png", 100, 40, Color.White);
            ImageFile b = TestImages.Draw(src, "b.png", 100, 40, Color.White);
            InsertText text = new InsertText { Text = "n", IsAddSuffix = true, FirstNum = 5, BitNum = 3, AutoTail = AutoTailType.NUM_WITH_BRACKET };

            for (int i = 0; i < 2; i++)
            {
                string dest = TestImages.NewDir();
                BatchRun.Of(dest, new List<Task> { text }, a, b);

                Assert.NotEqual(Rectangle.Empty, TestImages.Ink(TestImages.Load(Path.Combine(dest, "b.png"))));
                Assert.Equal("n(007)", text.GetNextNewName());
            }
        }

        [Theory]
        [InlineData(PositionType.ABSOLUTE, NinePosition.CENTER, 20, 15)]
        [InlineData(PositionType.RELATIVE, NinePosition.BOTTOM_RIGHT, -5, 0)]
        [InlineData(PositionType.RELATIVE, NinePosition.CENTER, 0, 0)]
        public void ImageWatermarkIsDrawnIntoItsBox(PositionType posType, NinePosition relativePos, float x, float y)
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            ImageFile a = TestImages.Draw(src, "a.png", 100, 60, Color.White);
            Bitmap mark = new Bitmap(5, 5);
            using (Graphics g = Graphics.FromImage(mark))
            {
                g.Clear(Color.Red);
            }
            Clip clip = new Clip { DestImage = mark, DestWidth = 20, DestHeight = 10, XPosition = x, YPosition = y, PosType = posType, RelativePos = relativePos };

            BatchRun.Of(dest, new List<Task> { clip }, a);

            Rectangle expected = posType == PositionType.ABSOLUTE ? new Rectangle(20, 15, 20, 10)
                : relativePos == NinePosition.CENTER ? new Rectangle(40, 25, 20, 10) : new Rectangle(75, 50, 20, 10);
            Bitmap result = TestImages.LoadAs(Path.Combine(dest, "a.png"), ImageFormat.Png, 100, 60);
            Rectangle ink = TestImages.Ink(result);
            Assert.InRange(ink.Left, expected.Left - 1, expected.Left);
            Assert.InRange(ink.Top, expected.Top - 1, expected.Top);
            Assert.InRange(ink.Right, expected.Right, expected.Right + 1);
            Assert.InRange(ink.Bottom, expected.Bottom, expected.Bottom + 1);
            TestImages.AssertColor(Color.Red, result.GetPixel(expected.Left + 10, expected.Top + 5));
        }

        [Fact]
        public void RotateInABatchTurnsAJpeg()
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            Bitmap bmp = new Bitmap(40, 20);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Blue);
                g.FillRectangle(Brushes.Red, 0, 0, 20, 20);
            }
            ImageFile a = TestImages.Save(bmp, src, "a.jpg");

            BatchRun.Of(dest, new List<Task> { new Rotate { RotateStyle = RotateType.Rotate90FlipNone } }, a);

            Bitmap result = TestImages.LoadAs(Path.Combine(dest, "a.jpg"), ImageFormat.Jpeg, 20, 40);
            TestImages.AssertColor(Color.Red, result.GetPixel(10, 8), 12);
            TestImages.AssertColor(Color.Blue, result.GetPixel(10, 32), 12);
        }

        [Theory]
        [InlineData(0)] [InlineData(1)] [InlineData(2)] [InlineData(3)]
        [InlineData(4)] [InlineData(5)] [InlineData(6)] [InlineData(7)]
        [InlineData(8)] [InlineData(9)] [InlineData(10)] [InlineData(11)]
        [InlineData(12)] [InlineData(13)] [InlineData(14)] [InlineData(15)]
        public void RotateTurnsThenFlips(int rotateType)
        {
            const int width = 5, height = 3;
            Color[] corners = { Color.Red, Color.Lime, Color.Blue, Color.Black };
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
            }
            Point[] points = { new Point(0, 0), new Point(width - 1, 0), new Point(0, height - 1), new Point(width - 1, height - 1) };
            for (int i = 0; i < 4; i++)
            {
                bmp.SetPixel(points[i].X, points[i].Y, corners[i]);
            }
            Image source = ImageProcess.FromFile(TestImages.Save(bmp, TestImages.NewDir(), "a.png").FullName);

            Image rotated = new Rotate { RotateStyle = (RotateType)rotateType }.RotateFlip(source);
            Bitmap result = new Bitmap(rotated);

            // Turn clockwise step by step, then mirror on X (4) and on Y (8).
            int w = width, h = height;
            for (int step = 0; step < (rotateType & 3); step++)
            {
                points = points.Select(p => new Point(h - 1 - p.Y, p.X)).ToArray();
                int t = w; w = h; h = t;
            }
            if ((rotateType & 4) != 0)
            {
                points = points.Select(p => new Point(w - 1 - p.X, p.Y)).ToArray();
            }
            if ((rotateType & 8) != 0)
            {
                points = points.Select(p => new Point(p.X, h - 1 - p.Y)).ToArray();
            }
            Assert.Equal(ImageFormat.Png.Guid, rotated.RawFormat.Guid);
            Assert.Equal(new Size(w, h), result.Size);
            for (int i = 0; i < 4; i++)
            {
                TestImages.AssertColor(corners[i], result.GetPixel(points[i].X, points[i].Y));
            }
        }

        [Fact]
        public void GrayscaleGivesTheLuminance()
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            ImageFile a = TestImages.Draw(src, "a.png", 8, 8, Color.FromArgb(255, 0, 0));
            ImageFile b = TestImages.Draw(src, "b.png", 8, 8, Color.FromArgb(0, 100, 200));

            BatchRun.Of(dest, new List<Task> { new ChangeGray() }, a, b);

            TestImages.AssertColor(Color.FromArgb(76, 76, 76), TestImages.LoadAs(Path.Combine(dest, "a.png"), ImageFormat.Png, 8, 8).GetPixel(4, 4));
            TestImages.AssertColor(Color.FromArgb(81, 81, 81), TestImages.Load(Path.Combine(dest, "b.png")).GetPixel(4, 4));
        }

        [Fact]
        public void InvertGivesTheNegative()
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            ImageFile a = TestImages.Draw(src, "a.bmp", 8, 8, Color.FromArgb(10, 20, 30));

            BatchRun.Of(dest, new List<Task> { new ChangeNor() }, a);

            TestImages.AssertColor(Color.FromArgb(245, 235, 225), TestImages.LoadAs(Path.Combine(dest, "a.bmp"), ImageFormat.Bmp, 8, 8).GetPixel(4, 4));
        }
    }
}
