using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using ComImgProc;
using Xunit;

namespace ComImgProc.Tests
{
    public class BatchTests
    {
        [Fact]
        public void BatchWritesEveryImageIntoDestDirInItsOwnEncoding()
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            ImageFile png = TestImages.Draw(src, "a.png", 40, 30, Color.Red);
            ImageFile jpg = TestImages.Draw(src, "b.jpg", 40, 30, Color.Blue);

            BatchRun run = BatchRun.Of(dest, new List<Task> { new ChangeNor() }, png, jpg);

            Assert.Equal(2, run.Total);
            Assert.Equal(2, run.Progress.Count(p => p.IsOk));
            Assert.Equal(new[] { "a.png", "b.jpg" }, Directory.GetFiles(dest).Select(Path.GetFileName).OrderBy(n => n));
            TestImages.AssertColor(Color.Cyan, TestImages.LoadAs(Path.Combine(dest, "a.png"), ImageFormat.Png, 40, 30).GetPixel(5, 5));
            TestImages.AssertColor(Color.Yellow, TestImages.LoadAs(Path.Combine(dest, "b.jpg"), ImageFormat.Jpeg, 40, 30).GetPixel(5, 5), 12);
        }

        [Fact]
        public void FailedImageIsReportedAndTheRunGoesOn()
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            ImageFile missing = new ImageFile { FileName = "gone.png", FullName = Path.Combine(src, "gone.png") };
            ImageFile good = TestImages.Draw(src, "good.png", 10, 10, Color.Red);

            BatchRun run = BatchRun.Of(dest, new List<Task> { new ChangeGray() }, missing, good);

            Assert.Equal(new[] { false, true }, run.Progress.Select(p => p.IsOk));
            Assert.NotEmpty(run.Progress[0].Msg);
            Assert.True(File.Exists(Path.Combine(dest, "good.png")));
        }

        [Fact]
        public void ExistingTargetsAreOverwrittenOnlyAsTheHandlerAnswers()
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            string[] names = { "a.png", "b.png", "c.png", "d.png" };
            ImageFile[] images = names.Select(n => TestImages.Draw(src, n, 8, 8, Color.White)).ToArray();
            foreach (string name in names)
            {
                TestImages.Draw(dest, name, 8, 8, Color.Black);
            }
            BatchRun run = new BatchRun();
            run.Answers.Enqueue(ProcessMethod.NO_TO_CURRENT);
            run.Answers.Enqueue(ProcessMethod.YES_TO_CURRENT);
            run.Answers.Enqueue(ProcessMethod.YES_TO_ALL);

            run.Run(images.ToList(), new List<Task> { new ChangeGray() }, dest);

            Assert.Equal(3, run.Prompts.Count);
            Assert.Contains(Path.Combine(dest, "a.png"), run.Prompts[0]);
            Assert.Equal(3, run.Progress.Count);
            Color[] found = names.Select(n => TestImages.Load(Path.Combine(dest, n)).GetPixel(1, 1)).ToArray();
            TestImages.AssertColor(Color.Black, found[0]);
            TestImages.AssertColor(Color.White, found[1]);
            TestImages.AssertColor(Color.White, found[2]);
            TestImages.AssertColor(Color.White, found[3]);

            // A new run asks again, and NO_TO_ALL keeps every target.
            images = names.Select(n => TestImages.Draw(src, n, 8, 8, Color.Red)).ToArray();
            run.Answers.Enqueue(ProcessMethod.NO_TO_ALL);
            run.Run(images.ToList(), new List<Task> { new ChangeNor() }, dest);

            Assert.Single(run.Prompts);
            Assert.Empty(run.Progress);
            TestImages.AssertColor(Color.White, TestImages.Load(Path.Combine(dest, "d.png")).GetPixel(1, 1));
        }

        [Fact]
        public void CoverModeWritesBesideTheSource()
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            ImageFile a = TestImages.Draw(src, "a.png", 8, 8, Color.Red);
            ImageFile b = TestImages.Draw(src, "b.png", 8, 8, Color.Red);
            BatchRun run = new BatchRun();
            run.Batch.IsCover = true;
            run.Answers.Enqueue(ProcessMethod.YES_TO_ALL);

            run.Run(new List<ImageFile> { a, b }, new List<Task> { new ChangeNor() }, dest);

            Assert.Single(run.Prompts);
            Assert.Empty(Directory.GetFiles(dest));
            TestImages.AssertColor(Color.Cyan, TestImages.Load(a.FullName).GetPixel(1, 1));
            TestImages.AssertColor(Color.Cyan, TestImages.Load(b.FullName).GetPixel(1, 1));
        }

        [Fact]
        public void StopEndsTheRunAfterTheCurrentImage()
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            List<ImageFile> images = Enumerable.Range(0, 10).Select(i => TestImages.Draw(src, i + ".png", 8, 8, Color.Red)).ToList();
            BatchRun run = new BatchRun();
            run.Batch.ProgressUpdated += (s, e) => run.Batch.Stop();

            run.Run(images, new List<Task> { new ChangeGray() }, dest);

            Assert.Single(run.Progress);
            Assert.Single(Directory.GetFiles(dest));
        }

        [Fact]
        public void DirectProcessingRunsEachImageOnTheCallersThread()
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            ImageFile a = TestImages.Draw(src, "a.png", 40, 30, Color.Red);
            ImageFile b = TestImages.Draw(src, "b.png", 40, 30, Color.Red);
            ChangeSize size = new ChangeSize { Width = 20, Height = 10 };
            List<Task> tasks = new List<Task> { new ChangeNor(), new ChangeFileName { Text = "d", BitNum = 2, AutoTail = AutoTailType.NUM_WITH_NO_BRACKET }, size };
            ImageBatchProcess batch = new ImageBatchProcess { DestDir = dest };
            List<int> threads = new List<int>();
            batch.ProgressUpdated += (s, e) => threads.Add(e.IsOk ? Thread.CurrentThread.ManagedThreadId : -1);

            batch.InitialDirect(tasks);
            batch.ProcessImageDirect(a, tasks);
            batch.ProcessImageDirect(b, tasks);
            batch.Stop();
            batch.ProcessImageDirect(a, tasks);

            Assert.Same(size, tasks[0]);
            Assert.Equal(new[] { Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.ManagedThreadId }, threads);
            Assert.Equal(new[] { "d00.png", "d01.png" }, Directory.GetFiles(dest).Select(Path.GetFileName).OrderBy(n => n));
            TestImages.AssertColor(Color.Cyan, TestImages.LoadAs(Path.Combine(dest, "d01.png"), ImageFormat.Png, 20, 10).GetPixel(10, 5));
        }

        [Fact]
        public void RenameOnlyCopiesTheFilesToNumberedNamesAtEveryRun()
        {
            string src = TestImages.NewDir();
            ImageFile a = TestImages.Draw(src, "a.png", 8, 8, Color.Red);
            ImageFile b = TestImages.Draw(src, "b.jpg", 8, 8, Color.Blue);
            ChangeFileName rename = new ChangeFileName { Text = "pic", FirstNum = 5, BitNum = 2, AutoTail = AutoTailType.NUM_WITH_BRACKET };

            foreach (string dest in new[] { TestImages.NewDir(), TestImages.NewDir() })
            {
                BatchRun.Of(dest, new List<Task> { rename }, a, b);

                Assert.Equal(File.ReadAllBytes(a.FullName), File.ReadAllBytes(Path.Combine(dest, "pic(05).png")));
                Assert.Equal(File.ReadAllBytes(b.FullName), File.ReadAllBytes(Path.Combine(dest, "pic(06).jpg")));
            }
        }

        [Fact]
        public void RenameWithConvertTakesTheNewExtension()
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            ImageFile a = TestImages.Draw(src, "a.png", 8, 8, Color.Red);
            List<Task> tasks = new List<Task> { new ChangeFileName { Text = "n", FirstNum = 1, AutoTail = AutoTailType.NUM_WITH_NO_BRACKET }, new TransFormat { FileFormat = "jpg" } };

            BatchRun.Of(dest, tasks, a);

            TestImages.LoadAs(Path.Combine(dest, "n1.jpg"), ImageFormat.Jpeg, 8, 8);
        }

        [Fact]
        public void ResizeRunsBeforeTheOtherTasks()
        {
            string src = TestImages.NewDir();
            string dest = TestImages.NewDir();
            ImageFile a = TestImages.Draw(src, "a.png", 200, 100, Color.White);
            InsertText text = new InsertText { Text = "MMM", XPosition = 60, YPosition = 10, FontSize = 14 };
            List<Task> tasks = new List<Task> { text, new ChangeSize { Width = 100, Height = 50 } };

            BatchRun.Of(dest, tasks, a);

            Assert.IsType<ChangeSize>(tasks[0]);
            Rectangle ink = TestImages.Ink(TestImages.LoadAs(Path.Combine(dest, "a.png"), ImageFormat.Png, 100, 50));
            Assert.InRange(ink.Left, 60, 63);
            Assert.InRange(ink.Top, 10, 16);
        }
    }
}
