/*
 * Holds the data types the batch processor passes around. ImageFile describes one source image,
 * and the three EventArgs types carry the start count, the result for each image and the overwrite
 * question. ProcessParam bundles what the worker thread needs. ImageBatchProcess reads FullName to
 * load and copy a file and FileName to build the output name. HowToProcessEventArgs also carries
 * data back, because the handler writes its answer into Method.
 */
using System;
using System.Collections.Generic;
namespace ComImgProc
{
    public class ImageFile : IEquatable<ImageFile>
    {
        public string FileName
        {
            get;
            set;
        }

        public string FullName
        {
            get;
            set;
        }

        public string FileType
        {
            get;
            set;
        }

        public string FileSize
        {
            get;
            set;
        }

        public string Resolution
        {
            get;
            set;
        }

        /// <summary>
        /// Two entries are equal when their FullName strings match exactly (ordinal,
        /// case-sensitive), and the other properties are not compared. obj is dereferenced without
        /// a null check.
        /// </summary>
        public bool Equals(ImageFile obj)
        {
            return obj.FullName == this.FullName;
        }
    }

    public class CountEventArgs : EventArgs
    {
        private int total;

        public CountEventArgs(int total)
        {
            this.total = total;
        }

        public int Total
        {
            get
            {
                return total;
            }
        }
    }

    /// <summary>
    /// When IsOk is false, Msg holds the message of the exception that failed the image. Successful
    /// images carry an empty Msg.
    /// </summary>
    public class ProcessEventArgs : EventArgs
    {
        private bool isOk;
        private string msg;
        public ProcessEventArgs(bool isOk, string msg)
        {
            this.isOk = isOk;
            this.msg = msg;
        }
        public bool IsOk
        {
            get
            {
                return isOk;
            }
        }
        public string Msg
        {
            get
            {
                return msg;
            }
        }
    }

    /// <summary>
    /// Method and Msg are settable because the batch processor keeps one instance. It fills Msg
    /// with the prompt and path, raises the event, then reads Method to decide whether to write the
    /// file.
    /// </summary>
    public class HowToProcessEventArgs : EventArgs
    {
        private ProcessMethod method;
        private string msg;

        public HowToProcessEventArgs(ProcessMethod method, string msg)
        {
            this.method = method;
            this.msg = msg;
        }

        public ProcessMethod Method
        {
            get
            {
                return method;
            }
            set
            {
                method = value;
            }
        }

        public string Msg
        {
            get
            {
                return msg;
            }
            set
            {
                msg = value;
            }
        }
    }

    /// <summary>
    /// Built once per batch with start 0 and the full image count, then passed as the single object
    /// argument of the worker thread.
    /// </summary>
    public class ProcessParam
    {
        public ProcessParam(List<ImageFile> imgList, List<Task> taskList, int imgStart, int imgCount)
        {
            ImgList = imgList;
            TaskList = taskList;
            ImgStart = imgStart;
            ImgCount = imgCount;
        }
        public List<ImageFile> ImgList
        {
            get;
            set;
        }
        public List<Task> TaskList
        {
            get;
            set;
        }
        public int ImgStart
        {
            get;
            set;
        }
        public int ImgCount
        {
            get;
            set;
        }
    }
}
