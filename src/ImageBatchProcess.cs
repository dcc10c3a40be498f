/*
 * Applies an ordered task list to a list of image files and saves each result in a target folder
 * or beside its source. Start spawns a thread that resets the stop state, raises Started with the
 * image count, sorts the tasks in place and starts one worker. The worker loads each file, runs it
 * through the tasks, asks HowToProcess when the target exists, then saves or copies. It raises
 * ProgressUpdated for each written or failed image and Stoped at the end. InitialDirect followed
 * by ProcessImageDirect calls does the same one image at a time on the caller's thread, sharing
 * isStop, isCover, destDir and the overwrite answer.
 */
using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Collections.Generic;
namespace ComImgProc
{
    public class ImageBatchProcess
    {
        /// <summary>
        /// The worker reads this list through ProcessParam, and its Count at start becomes the
        /// total in Started. A null list makes TryToProcessImage fail silently before either
        /// Started or Stoped is raised.
        /// </summary>
        private List<ImageFile> srcImgList;

        public List<ImageFile> SrcImgList
        {
            get
            {
                return srcImgList;
            }
            set
            {
                srcImgList = value;
            }
        }

        /// <summary>
        /// Sorted in place when a batch starts, so the list object the caller assigned is reordered
        /// as well.
        /// </summary>
        private List<Task> srcTaskList;

        public List<Task> TaskList
        {
            get
            {
                return srcTaskList;
            }
            set
            {
                srcTaskList = value;
            }
        }

        /// <summary>
        /// Used only when isCover is false; the file name is appended after one
        /// Path.DirectorySeparatorChar.
        /// </summary>
        private string destDir;

        public string DestDir
        {
            get
            {
                return destDir;
            }
            set
            {
                destDir = value;
            }
        }

        /// <summary>
        /// Set by Stop and polled by the worker before each image and by ProcessImageDirect on each
        /// call. TryToProcessImage clears it; ProcessImageDirect does not.
        /// </summary>
        private bool isStop = false;

        /// <summary>
        /// One instance is shared by every file and both processing paths, and the handler's answer
        /// stays in Method. YES_TO_ALL or NO_TO_ALL therefore suppresses further prompts until
        /// Start or InitialDirect sets it back to NO_ACTION.
        /// </summary>
        private HowToProcessEventArgs howToProcess = new HowToProcessEventArgs(ProcessMethod.NO_ACTION, "");
        /// <summary>
        /// 同步对象
        /// </summary>
        private object howToProcessLock = new object();

        /// <summary>
        /// When true, each output goes into the source file's own folder instead of destDir.
        /// </summary>
        private bool isCover = false; 

        public bool IsCover
        {
            get
            {
                return isCover;
            }
            set
            {
                isCover = value;
            }
        }

        /// <summary>
        /// Created signalled and reset at batch start. The worker whose exit brings pThreadCount to
        /// zero sets it, and TryToStop waits on that.
        /// </summary>
        private ManualResetEvent stopEvent = new ManualResetEvent(true);
        /// <summary>
        /// Count of running workers, decremented under pThreadCountLock; it is set to 1 because
        /// TryToProcessImage starts exactly one worker.
        /// </summary>
        private int pThreadCount = 1;
        private object pThreadCountLock = new object();

        /// <summary>
        /// Per-image state prepared by InitialDirect and consumed by ProcessImageDirect: the cloned
        /// rename task, the target format, the last target path and the copy-only flag.
        /// </summary>
        private ChangeFileName directChgNameTask = null;
        private string directFileType = null;
        private string directDestFile = "";
        private bool directIsJustCopyFile = false;

        /// <summary>
        /// 开始处理事件
        /// </summary>
        public event EventHandler<CountEventArgs> Started;
        /// <summary>
        /// 处理开始失败或者全部结束
        /// </summary>
        public event EventHandler Stoped;
        /// <summary>
        /// 单张处理完成、失败事件，用于告诉外部显示当前处理数
        /// </summary>
        public event EventHandler<ProcessEventArgs> ProgressUpdated;

        /// <summary>
        /// Raised under howToProcessLock when a target file already exists. The handler answers by
        /// setting Method on the shared argument, and leaving it at NO_ACTION skips that file.
        /// </summary>
        public event EventHandler<HowToProcessEventArgs> HowToProcess;

        /// <summary>
        /// 触发开始处理事件
        /// </summary>
        protected virtual void OnStarted(CountEventArgs e)
        {
            // Like the other On* methods, this runs handlers synchronously on the raising thread.
            // During a batch that is the background worker, not the thread that called Start.
            if (Started != null)
            {
                Started(this, e);
            }
        }
        /// <summary>
        /// 触发处理停止事件
        /// </summary>
        protected virtual void OnStoped()
        {
            if (Stoped != null)
            {
                Stoped(this, EventArgs.Empty);
            }
        }

        protected virtual void OnProgressUpdated(ProcessEventArgs e)
        {
            if (ProgressUpdated != null)
            {
                ProgressUpdated(this, e);
            }
        }

        protected virtual void OnHowToProcess(HowToProcessEventArgs e)
        {
            if (HowToProcess != null)
            {
                HowToProcess(this, e);
            }
        }

        /// <summary>
        /// 开始图片处理
        /// </summary>
        public void Start()
        {
            try
            {
                // Cleared before the thread starts so that an all-files answer from an earlier run
                // does not apply to this one.
                howToProcess.Method = ProcessMethod.NO_ACTION;
                Thread th = new Thread(new ThreadStart(TryToProcessImage));
                // Background threads do not keep the process alive, so closing the application
                // ends an unfinished batch.
                th.IsBackground = true;
                th.Start();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 停止图片处理
        /// </summary>
        public void Stop()
        {
            try
            {
                // Only the flag is set. The image in progress finishes, the loop breaks before the
                // next one, and the worker still decrements the count and raises Stoped.
                isStop = true;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 尝试开始图片处理
        /// </summary>
        private void TryToProcessImage()
        {
            try
            {
                // The flag and event are reset before Started, so a Stop left over from an earlier
                // run does not end this one at once.
                isStop = false;
                stopEvent.Reset();
                OnStarted(new CountEventArgs(srcImgList.Count));
                // Sorting before the worker starts fixes the order in which tasks are applied to
                // every image; Task's own comparison decides that order.
                PreProcessTaskList(ref srcTaskList);
                pThreadCount = 1;
                Thread th = new Thread(new ParameterizedThreadStart(StartSingleProcess));
                th.IsBackground = true;
                // Start index 0 and the full count cover the whole list.
                th.Start(new ProcessParam(srcImgList, srcTaskList, 0, srcImgList.Count));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 尝试停止图片处理
        /// </summary>
        private void TryToStop()
        {
            try
            {
                isStop = true;
                // Waits at most 1000 * 60 * 1 = 60000 ms (one minute) for the worker to signal
                // completion, then raises Stoped whether or not the wait succeeded.
                stopEvent.WaitOne(1000 * 60 * 1, false);
                OnStoped();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 预处理任务列表，根据任务优先级排序
        /// </summary>
        private void PreProcessTaskList(ref List<Task> taskList)
        {
            try
            {
                // List.Sort uses Task's default comparison. If it throws, the exception is
                // swallowed and processing goes on with the list as it is.
                taskList.Sort();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 开始单线程处理
        /// </summary>
        private void StartSingleProcess(object obj)
        {
            try
            {
                ProcessParam param = (ProcessParam)obj;
                ProcessImageList(param.ImgList, param.TaskList, param.ImgStart, param.ImgCount);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 获取目标图像的文件名
        /// </summary>
        private string GetDestFileName(string srcFileName, string fileType, ChangeFileName task)
        {
            string name = null;
            string baseName = "";
            string ext = "";
            try
            {
                // The last dot splits base and extension, so a.b.png gives base a.b and extension
                // png. A name without a dot gets an empty extension.
                int extPos = srcFileName.LastIndexOf('.');
                if (extPos != -1)
                {
                    baseName = srcFileName.Substring(0, extPos);
                    ext = srcFileName.Substring(extPos + 1);
                }
                else
                {
                    baseName = srcFileName;
                    ext = "";
                }
                if (fileType == null && task != null)
                {
                    // Rename only: the new name keeps the source extension, so IMG_01.JPG becomes
                    // the next generated name plus .JPG. A source with no extension ends in a bare
                    // dot.
                    name = task.GetNextNewName() + "." + ext;
                }
                else if (fileType != null && task == null)
                {
                    // Format only: photo.png with fileType jpg gives photo.jpg.
                    name = baseName + "." + fileType;
                }
                else if (fileType != null && task != null)
                {
                    name = task.GetNextNewName() + "." + fileType;
                }
                else
                {
                    // With neither task, the source file name is used unchanged.
                    name = srcFileName;
                }
            }
            catch (Exception)
            {
                // On failure null is returned, and appending it to the folder leaves a path that
                // ends with the separator.
                name = null;
            }
            return name;
        }

        /// <summary>
        /// 开始处理图片
        /// </summary>
        private void ProcessImageList(List<ImageFile> imgList, List<Task> taskList, int imgStart, int imgCount)
        {
            Image img = null;
            Bitmap bitmap = null;
            try
            {
                Task task = null;
                string destFile = "";
                ChangeFileName changeFileNameTask = null;
                string fileType = null;
                bool isJustCopyFile = false;
                // With a null image or task list nothing runs and the count is not decremented, so
                // Stoped is not raised.
                if (imgList != null && taskList != null)
                {
                    // When several rename or format tasks are present, the last one in the sorted
                    // list wins. The rename task is cloned once here, so the clone's
                    // GetNextNewName is called for every image of the batch.
                    for (int i = 0; i < taskList.Count; i++)
                    {
                        if (taskList[i].Type == TaskType.CHANGE_FILE_NAME)
                        {
                            changeFileNameTask = ((ChangeFileName)taskList[i]).Clone();
                        }
                        if (taskList[i].Type == TaskType.CHANGE_FILE_TYPE)
                        {
                            fileType = ((TransFormat)taskList[i]).FileFormat;
                        }
                    }
                    try
                    {
                        // A list holding only a rename task needs no pixel work, so the source
                        // file is copied under its new name.
                        if (taskList.Count == 1 && taskList[0].Type == TaskType.CHANGE_FILE_NAME)
                        {
                            isJustCopyFile = true;
                        }
                        else
                        {
                            isJustCopyFile = false;
                        }
                    }
                    catch (Exception)
                    {
                        isJustCopyFile = false;
                    }

                    for (int j = 0; j < imgList.Count; j++)
                    {
                        
                        // Checked only between images, so Stop takes effect after the current
                        // image is saved or fails.
                        if (isStop)
                        {
                            break;
                        }
                        try
                        {
                            {
                                // The previous image's pair is released before the next is read.
                                if (img != null)
                                {
                                    img.Dispose();
                                }
                                if (bitmap != null)
                                {
                                    bitmap.Dispose();
                                }
                                //读取原图片
                                img = ImageProcess.FromFile(imgList[j].FullName);
                                //获取目标文件的路径
                                if (isCover == true)
                                {
                                    // Overwrite mode writes next to the source, cut at the last
                                    // directory separator. A FullName with no separator makes
                                    // LastIndexOf return -1, Substring throws, and the image is
                                    // reported as failed.
                                    destFile = imgList[j].FullName.Substring(0, imgList[j].FullName.LastIndexOf(Path.DirectorySeparatorChar)) + Path.DirectorySeparatorChar + GetDestFileName(imgList[j].FileName, fileType, changeFileNameTask);
                                }
                                else
                                {
                                    // Non-overwrite mode puts every output in destDir under the
                                    // computed name.
                                    destFile = destDir + Path.DirectorySeparatorChar + GetDestFileName(imgList[j].FileName, fileType, changeFileNameTask);
                                }

                                //图片处理
                                for (int i = 0; i < taskList.Count; i++)
                                {
                                    task = taskList[i];
                                    Image lastImg = img;
                                    // Rename tasks affect only the destination name, which is
                                    // already computed above.
                                    if (task.Type == TaskType.CHANGE_FILE_NAME)
                                    {
                                        continue;
                                    }
                                    else if (task.Type == TaskType.CHANGE_SIZE)
                                    {
                                        ChangeSize changeSizeTask = (ChangeSize)task;
                                        // Each task returns a new image that replaces img. The
                                        // previous image is disposed after the chain below.
                                        img = changeSizeTask.ResizeImage(img);
                                    }
                                    else if (task.Type == TaskType.CHANGE_FILE_TYPE)
                                    {
                                        TransFormat transFormatTask = (TransFormat)task;
                                        // The Image-returning overload is used here, so conversion
                                        // happens inside the chain and the save below writes the
                                        // result.
                                        img = transFormatTask.FormatImage(img);
                                    }
                                    else if (task.Type == TaskType.ADD_IMAGE)
                                    {
                                        Clip insertImageTask = (Clip)task;
                                        img = insertImageTask.AddImage(img);
                                    }
                                    else if (task.Type == TaskType.ADD_TEXT)
                                    {
                                        InsertText insertTextTask = (InsertText)task;
                                        // Each text task's counters are reset on the first image
                                        // only, so they keep running across the rest of the batch.
                                        if (j == 0)
                                        {
                                            insertTextTask.ResetUsedCount();
                                        }
                                        img = insertTextTask.AddText(img);
                                    }
                                    else if (task.Type == TaskType.CHANGE_GRAY)
                                    {
                                        ChangeGray changeGrayTask = (ChangeGray)task;
                                        img = changeGrayTask.SetGray(img);
                                    }
                                    else if (task.Type == TaskType.CHANGE_NOR)
                                    {
                                        ChangeNor changeNorTask = (ChangeNor)task;
                                        img = changeNorTask.SetNor(img);
                                    }
                                    else if (task.Type == TaskType.ROTATE_FLIP)
                                    {
                                        Rotate rotateTask = (Rotate)task;
                                        img = rotateTask.RotateFlip(img);
                                    }
                                    // When a task returns a new object, its input is disposed
                                    // here; when it returns the same object, the input is kept. If
                                    // a task returns null, the input is still disposed and null
                                    // goes to the next step.
                                    if (lastImg != null && lastImg != img)
                                    {
                                        lastImg.Dispose();
                                    }
                                }

                                {
                                    // The wrapper is what gets saved. Both it and img are disposed
                                    // at the top of the next iteration or in finally.
                                    bitmap = ImageProcess.WrapBitmap(img);
                                    if (File.Exists(destFile) == true)
                                    {
                                        // The lock keeps the shared answer consistent between the
                                        // worker and any ProcessImageDirect call running at the
                                        // same time.
                                        lock (howToProcessLock)
                                        {
                                            howToProcess.Msg = "文件已存在，是否覆盖？\r\n" + destFile;
                                            // The prompt is raised when there is no answer yet or
                                            // the last answer covered a single file; YES_TO_ALL
                                            // and NO_TO_ALL suppress it.
                                            switch (howToProcess.Method)
                                            {
                                                case ProcessMethod.NO_ACTION:
                                                    OnHowToProcess(howToProcess);
                                                    break;
                                                case ProcessMethod.YES_TO_CURRENT:
                                                case ProcessMethod.NO_TO_CURRENT:
                                                    OnHowToProcess(howToProcess);
                                                    break;
                                                case ProcessMethod.YES_TO_ALL:
                                                case ProcessMethod.NO_TO_ALL:
                                                default:
                                                    break;
                                            }
                                            // Only YES answers write. Any other value leaves the
                                            // existing file and raises no ProgressUpdated for this
                                            // image, so progress counts can fall short of the
                                            // total.
                                            switch (howToProcess.Method)
                                            {
                                                case ProcessMethod.YES_TO_ALL:
                                                case ProcessMethod.YES_TO_CURRENT:
                                                    if (isJustCopyFile == true)
                                                    {
                                                        // Copying a file onto itself is skipped, which
                                                        // happens when the generated path equals the source
                                                        // path.
                                                        if (imgList[j].FullName != destFile)
                                                        {
                                                            File.Copy(imgList[j].FullName, destFile, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Saved in the format the final image reports
                                                        // through RawFormat, so a format change takes effect
                                                        // through the image TransFormat returned.
                                                        bitmap.Save(destFile, img.RawFormat);
                                                    }
                                                    OnProgressUpdated(new ProcessEventArgs(true, ""));
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        // Skips the save below, which handles only targets that do
                                        // not yet exist.
                                        continue;
                                    }
                                    //保存图片
                                    if (isJustCopyFile == true)
                                    {
                                        if (imgList[j].FullName != destFile)
                                        {
                                            File.Copy(imgList[j].FullName, destFile, true);
                                        }
                                    }
                                    else
                                    {
                                        bitmap.Save(destFile, img.RawFormat);
                                    }
                                    OnProgressUpdated(new ProcessEventArgs(true, ""));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure for one image, whether loading, naming or saving, is
                            // reported with its message and the loop moves on.
                            OnProgressUpdated(new ProcessEventArgs(false, ex.Message));
                        }
                    }
                    // Runs after a normal finish or a Stop break: the last worker sets stopEvent,
                    // then raises Stoped.
                    lock (pThreadCountLock)
                    {
                        pThreadCount--;
                        if (pThreadCount == 0)
                        {
                            stopEvent.Set();
                            OnStoped();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The loop disposes each earlier image and bitmap, so only the last pair is left
                // for here.
                if (img != null)
                {
                    img.Dispose();
                }
                img = null;
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }
                bitmap = null;
            }
        }

        /// <summary>
        /// Must be called before a series of ProcessImageDirect calls. It resets the overwrite
        /// answer and the direct* fields, sorts taskList in place, and derives the rename clone,
        /// target format and copy-only flag from it. Text counters are reset here because the
        /// per-image method never resets them.
        /// </summary>
        public void InitialDirect(List<Task> taskList)
        {
            try
            {
                howToProcess.Method = ProcessMethod.NO_ACTION;
                directDestFile = "";
                directChgNameTask = null;
                directFileType = null;
                directIsJustCopyFile = false;
                if (taskList != null)
                {
                    PreProcessTaskList(ref taskList);
                    for (int i = 0; i < taskList.Count; i++)
                    {
                        if (taskList[i].Type == TaskType.CHANGE_FILE_NAME)
                        {
                            directChgNameTask = ((ChangeFileName)taskList[i]).Clone();
                        }
                        if (taskList[i].Type == TaskType.CHANGE_FILE_TYPE)
                        {
                            directFileType = ((TransFormat)taskList[i]).FileFormat;
                        }
                        if (taskList[i].Type == TaskType.ADD_TEXT)
                        {
                            InsertText insertTextTask = (InsertText)taskList[i];
                            insertTextTask.ResetUsedCount();
                        }
                    }
                    try
                    {
                        if (taskList.Count == 1 && taskList[0].Type == TaskType.CHANGE_FILE_NAME)
                        {
                            directIsJustCopyFile = true;
                        }
                        else
                        {
                            directIsJustCopyFile = false;
                        }
                    }
                    catch (Exception)
                    {
                        directIsJustCopyFile = false;
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Processes one image synchronously on the caller's thread using the state set by
        /// InitialDirect. taskList is applied in its current order, so passing the list
        /// InitialDirect sorted keeps that order.
        /// </summary>
        public void ProcessImageDirect(ImageFile img, List<Task> taskList)
        {
            Image tmpImg = null;
            Bitmap bitmap = null;
            try
            {
                Task task = null;
                // After Stop this returns at once without raising any event.
                if (img != null && taskList != null && isStop == false)
                {
                    try
                    {
                        tmpImg = ImageProcess.FromFile(img.FullName);
                        //获取目标文件的路径
                        if (isCover == true)
                        {
                            // Uses the same overwrite-mode path rule as the batch loop, and the
                            // result is kept in directDestFile.
                            directDestFile = img.FullName.Substring(0, img.FullName.LastIndexOf(Path.DirectorySeparatorChar)) + Path.DirectorySeparatorChar + GetDestFileName(img.FileName, directFileType, directChgNameTask);
                        }
                        else
                        {
                            directDestFile = destDir + Path.DirectorySeparatorChar + GetDestFileName(img.FileName, directFileType, directChgNameTask);
                        }

                        //图片处理
                        for (int i = 0; i < taskList.Count; i++)
                        {
                            task = taskList[i];
                            Image lastImg = tmpImg;
                            if (task.Type == TaskType.CHANGE_FILE_NAME)
                            {
                                continue;
                            }
                            else if (task.Type == TaskType.CHANGE_SIZE)
                            {
                                ChangeSize changeSizeTask = (ChangeSize)task;
                                tmpImg = changeSizeTask.ResizeImage(tmpImg);
                            }
                            else if (task.Type == TaskType.CHANGE_FILE_TYPE)
                            {
                                TransFormat transFormatTask = (TransFormat)task;
                                tmpImg = transFormatTask.FormatImage(tmpImg);
                            }
                            else if (task.Type == TaskType.ADD_IMAGE)
                            {
                                Clip insertImageTask = (Clip)task;
                                tmpImg = insertImageTask.AddImage(tmpImg);
                            }
                            else if (task.Type == TaskType.ADD_TEXT)
                            {
                                InsertText insertTextTask = (InsertText)task;
                                tmpImg = insertTextTask.AddText(tmpImg);
                            }
                            else if (task.Type == TaskType.CHANGE_GRAY)
                            {
                                ChangeGray changeGrayTask = (ChangeGray)task;
                                tmpImg = changeGrayTask.SetGray(tmpImg);
                            }
                            else if (task.Type == TaskType.CHANGE_NOR)
                            {
                                ChangeNor changeNorTask = (ChangeNor)task;
                                tmpImg = changeNorTask.SetNor(tmpImg);
                            }
                            else if (task.Type == TaskType.ROTATE_FLIP)
                            {
                                Rotate rotateTask = (Rotate)task;
                                tmpImg = rotateTask.RotateFlip(tmpImg);
                            }
                            if (lastImg != null && lastImg != tmpImg)
                            {
                                lastImg.Dispose();
                            }
                        }

                        {
                            bitmap = ImageProcess.WrapBitmap(tmpImg);
                            if (File.Exists(directDestFile) == true)
                            {
                                lock (howToProcessLock)
                                {
                                    howToProcess.Msg = "文件已存在，是否覆盖？\r\n" + directDestFile;
                                    switch (howToProcess.Method)
                                    {
                                        case ProcessMethod.NO_ACTION:
                                            OnHowToProcess(howToProcess);
                                            break;
                                        case ProcessMethod.YES_TO_CURRENT:
                                        case ProcessMethod.NO_TO_CURRENT:
                                            OnHowToProcess(howToProcess);
                                            break;
                                        case ProcessMethod.YES_TO_ALL:
                                        case ProcessMethod.NO_TO_ALL:
                                        default:
                                            break;
                                    }
                                    switch (howToProcess.Method)
                                    {
                                        case ProcessMethod.YES_TO_ALL:
                                        case ProcessMethod.YES_TO_CURRENT:
                                            if (directIsJustCopyFile == true)
                                            {
                                                if (img.FullName != directDestFile)
                                                {
                                                    File.Copy(img.FullName, directDestFile, true);
                                                }
                                            }
                                            else
                                            {
                                                bitmap.Save(directDestFile, tmpImg.RawFormat);
                                            }
                                            OnProgressUpdated(new ProcessEventArgs(true, ""));
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                //保存图片
                                if (directIsJustCopyFile == true)
                                {
                                    if (img.FullName != directDestFile)
                                    {
                                        File.Copy(img.FullName, directDestFile, true);
                                    }
                                }
                                else
                                {
                                    bitmap.Save(directDestFile, tmpImg.RawFormat);
                                }
                                OnProgressUpdated(new ProcessEventArgs(true, ""));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are reported through ProgressUpdated on the caller's thread
                        // instead of being thrown.
                        OnProgressUpdated(new ProcessEventArgs(false, ex.Message));
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The single image and its wrapper are released before returning, so nothing stays
                // open between calls.
                if (tmpImg != null)
                {
                    tmpImg.Dispose();
                }
                tmpImg = null;
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }
                bitmap = null;
            }
        }
    }
}
