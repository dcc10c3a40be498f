using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ComImgProc;

namespace ComImgProc.Example
{
    /// <summary>
    /// Halves, marks and converts to jpg every image of a folder: Example SRC DEST
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: Example SRC DEST");
                return 1;
            }
            List<ImageFile> images = new List<ImageFile>();
            foreach (string file in Directory.GetFiles(args[0]))
            {
                switch (Path.GetExtension(file).ToLower())
                {
                    case ".jpg": case ".jpeg": case ".png": case ".bmp": case ".gif": case ".tif": case ".tiff":
                        images.Add(new ImageFile { FileName = Path.GetFileName(file), FullName = Path.GetFullPath(file) });
                        break;
                }
            }
            Directory.CreateDirectory(args[1]);
            ImageBatchProcess batch = new ImageBatchProcess
            {
                SrcImgList = images,
                DestDir = Path.GetFullPath(args[1]),
                TaskList = new List<Task>
                {
                    new InsertText { Text = "ComImgProc", FontSize = 12, PosType = PositionType.RELATIVE, RelativePos = NinePosition.BOTTOM_RIGHT },
                    new ChangeSize { IsUsePercent = true, WidthPercent = 0.5F, HeightPercent = 0.5F },
                    new TransFormat { FileFormat = "jpg", JpgQuality = 85 }
                }
            };
            ManualResetEvent stoped = new ManualResetEvent(false);
            batch.Started += (s, e) => Console.WriteLine("started: " + e.Total + " images");
            batch.ProgressUpdated += (s, e) => Console.WriteLine(e.IsOk ? "done" : "failed: " + e.Msg);
            batch.HowToProcess += (s, e) =>
            {
                Console.WriteLine(e.Msg.Replace("\r\n", " ") + ": overwriting all");
                e.Method = ProcessMethod.YES_TO_ALL;
            };
            batch.Stoped += (s, e) => stoped.Set();
            batch.Start();
            stoped.WaitOne();
            Console.WriteLine("stopped");
            return 0;
        }
    }
}
