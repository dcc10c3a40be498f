using System;

namespace ComImgProc
{
    /// <summary>
    /// 修改文件名任务
    /// </summary>
    public class ChangeFileName : Task
    {
        public ChangeFileName()
        {
            Name = TaskName.CHANGE_FILE_NAME;
            Type = TaskType.CHANGE_FILE_NAME;
            Priority = 1;
        }
        private string text = "";//新文件名的文字
        private int usedCount;
        private int firstNum;
        private int bitNum = 1;
        private AutoTailType autoTail;

        public string Text
        {
            get { return text; }
            set { text = value; }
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

        /// <summary>
        /// A copy with the same settings whose numbering starts again at FirstNum.
        /// </summary>
        public ChangeFileName Clone()
        {
            ChangeFileName task = (ChangeFileName)MemberwiseClone();
            task.usedCount = 0;
            return task;
        }

        /// <summary>
        /// 获得下一个新文件名（不含扩展名）
        /// </summary>
        public string GetNextNewName()
        {
            string newName = null;
            try
            {
                switch (AutoTail)
                {
                    case AutoTailType.NUM_WITH_BRACKET:
                        {
                            newName = Text + "(" + (firstNum + usedCount).ToString("d" + BitNum) + ")";//文字+(xx)
                            usedCount++;
                            break;
                        }
                    case AutoTailType.NUM_WITH_NO_BRACKET:
                        {
                            newName = Text + (firstNum + usedCount).ToString("d" + BitNum);//文字+xx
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
    }
}
