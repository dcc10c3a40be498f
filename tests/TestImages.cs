/*
 * Test helpers that make solid-colour image files in fresh temporary folders, read them back and
 * check their format, size, colours and dark-pixel bounds. BatchRun drives an ImageBatchProcess:
 * its constructor subscribes handlers once, and each Run sets the source list, tasks and
 * destination, calls Start and blocks until Stoped is raised. While it runs, the handlers record
 * the total, every progress event and every prompt, and answer each prompt from the Answers queue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using ComImgProc;
using Xunit;

namespace ComImgProc.Tests
{
    /// <summary>
    /// Draws the test images into temporary folders and reads the results back.
    /// </summary>
    internal static class TestImages
    {
        public static string NewDir()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call gets its own folder
            // under a shared ComImgProcTests root.
            string dir = Path.Combine(Path.GetTempPath(), "ComImgProcTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static ImageFile Draw(string dir, string name, int width, int height, Color color)
        {
            using (Bitmap bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(color);
                }
                // Saving happens inside the using block, before the bitmap is disposed.
                return Save(bmp, dir, name);
            }
        }

        public static ImageFile Save(Bitmap bmp, string dir, string name)
        {
            string path = Path.Combine(dir, name);
            bmp.Save(path, FormatOf(name));
            return new ImageFile { FileName = name, FullName = path };
        }

        public static ImageFormat FormatOf(string name)
        {
            // GetExtension keeps the dot and the match is case-sensitive, so ".JPG" or ".jpeg"
            // fall through to Png.
            switch (Path.GetExtension(name))
            {
                case ".jpg": return ImageFormat.Jpeg;
                case ".bmp": return ImageFormat.Bmp;
                case ".gif": return ImageFormat.Gif;
                default: return ImageFormat.Png;
            }
        }

        public static Bitmap Load(string path)
        {
            // Decoding from bytes in memory keeps the file itself unlocked, so a test can
            // overwrite or delete it while the bitmap is alive.
            return new Bitmap(new MemoryStream(File.ReadAllBytes(path)));
        }

        /// <summary>
        /// Loads the file and checks its encoding and size.
        /// </summary>
        public static Bitmap LoadAs(string path, ImageFormat format, int width, int height)
        {
            Bitmap bmp = Load(path);
            // RawFormat reflects the decoded bytes, so a PNG saved under a .jpg name fails here.
            Assert.Equal(format.Guid, bmp.RawFormat.Guid);
            Assert.Equal(new Size(width, height), bmp.Size);
            return bmp;
        }

        public static void AssertColor(Color expected, Color actual, int tolerance = 0)
        {
            // Each of R, G and B may differ by up to tolerance and alpha is ignored, e.g. expected
            // (200,100,0) against (203,98,0) passes with tolerance 3.
            Assert.True(Math.Abs(expected.R - actual.R) <= tolerance && Math.Abs(expected.G - actual.G) <= tolerance && Math.Abs(expected.B - actual.B) <= tolerance,
                "expected " + expected + ", found " + actual);
        }

        /// <summary>
        /// The box around the pixels darker than the background, or Rectangle.Empty.
        /// </summary>
        public static Rectangle Ink(Bitmap bmp)
        {
            // right stays -1 unless some pixel counts as ink, which marks the empty case.
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            for (int y = 0; y < bmp.Height; y++)
            {
                for (int x = 0; x < bmp.Width; x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    // White sums to 765, so (200,200,199) at 599 counts as ink while (200,200,200)
                    // at 600 does not.
                    if (c.R + c.G + c.B < 600)
                    {
                        left = Math.Min(left, x);
                        top = Math.Min(top, y);
                        right = Math.Max(right, x);
                        bottom = Math.Max(bottom, y);
                    }
                }
            }
            // FromLTRB treats right and bottom as exclusive, so a single dark pixel at (3,5) gives
            // X=3, Y=5, Width=1, Height=1.
            return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }
    }

    /// <summary>
    /// Runs an ImageBatchProcess as a caller does and records its events.
    /// </summary>
    internal class BatchRun
    {
        public readonly ImageBatchProcess Batch = new ImageBatchProcess();
        public readonly List<ProcessEventArgs> Progress = new List<ProcessEventArgs>();
        public readonly List<string> Prompts = new List<string>();
        public readonly Queue<ProcessMethod> Answers = new Queue<ProcessMethod>();
        /// <summary>
        /// Stays -1 if Started is never raised, and Run does not reset it.
        /// </summary>
        public int Total = -1;
        private readonly ManualResetEvent stoped = new ManualResetEvent(false);

        public BatchRun()
        {
            Batch.Started += (s, e) => Total = e.Total;
            Batch.ProgressUpdated += (s, e) => Progress.Add(e);
            // Dequeue throws when the queue is empty, so a test must queue one answer for each
            // prompt it expects.
            Batch.HowToProcess += (s, e) =>
            {
                Prompts.Add(e.Msg);
                e.Method = Answers.Dequeue();
            };
            Batch.Stoped += (s, e) => stoped.Set();
        }

        public BatchRun Run(List<ImageFile> images, List<Task> tasks, string destDir)
        {
            // Clearing per run lets one BatchRun be reused; Answers and Total carry over.
            Progress.Clear();
            Prompts.Clear();
            stoped.Reset();
            Batch.SrcImgList = images;
            Batch.TaskList = tasks;
            Batch.DestDir = destDir;
            Batch.Start();
            // Waits at most 60 seconds, then fails the test.
            Assert.True(stoped.WaitOne(60000), "Stoped was not raised");
            return this;
        }

        public static BatchRun Of(string destDir, List<Task> tasks, params ImageFile[] images)
        {
            return new BatchRun().Run(new List<ImageFile>(images), tasks, destDir);
        }
    }
}
