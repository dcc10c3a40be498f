namespace ComImgProc
{
    #region 添加文字，自动添加尾数格式
    /// <summary>
    /// 自动添加尾数格式
    /// </summary>
    public enum AutoTailType
    {
        /// <summary>
        /// AddText reads these only when IsAddSuffix is set. Both styles zero-pad the number to
        /// BitNum digits.
        /// </summary>
        NUM_WITH_NO_BRACKET,
        NUM_WITH_BRACKET,
    }
    #endregion
    /// <summary>
    /// 文件处理明细的状态
    /// </summary>
    public enum ProcessMethod
    {
        /// <summary>
        /// This is the state before the user has chosen. The ALL values apply the choice to every
        /// remaining file, and the CURRENT values apply it to one file only.
        /// </summary>
        NO_ACTION,//不执行任何操作
        YES_TO_ALL,//全部确定
        YES_TO_CURRENT,//只处理当前文件
        NO_TO_CURRENT,//不处理当前文件
        NO_TO_ALL//全部不确定
    }
    public enum TaskType
    {
        CHANGE_FILE_NAME,//文件名
        CHANGE_FILE_TYPE,//文件类型
        CHANGE_SIZE,//像素大小
        ADD_TEXT,//文字水印
        ADD_IMAGE,//图像水印
        ROTATE_FLIP,//翻转操作
        CHANGE_GRAY,//黑白效果
        CHANGE_NOR,//负片效果
    }
    #region 添加文字，图片的相对位置九宫格
    /// <summary>
    /// 九宫格的方式
    /// </summary>
    public enum NinePosition
    {
        TOP_LEFT,//左上
        TOP_MIDDLE,//中上
        TOP_RIGHT,//右上
        MIDDLE_LEFT,//左中
        CENTER,//中心
        MIDDLE_RIGHT,//右中
        BOTTOM_LEFT,//左下
        BOTTOM_MIDDLE,//中下
        BOTTOM_RIGHT,//右下
    }
    #endregion
    #region 添加文字，图片的位置方式——绝对位置或相对位置
    /// <summary>
    /// 添加文字，图片的位置方式
    /// </summary>
    public enum PositionType
    {
        /// <summary>
        /// ABSOLUTE uses XPosition and YPosition as they are. RELATIVE adds them to a nine-grid
        /// anchor.
        /// </summary>
        ABSOLUTE,//绝对位置
        RELATIVE//相对位置
    }
    #endregion
    #region 图像翻转、旋转的方式
    /// <summary>
    /// 图像翻转、旋转的方式
    /// </summary>
    public enum RotateType
    {
        /// <summary>
        /// The names and numbers follow the pattern of GDI+ RotateFlipType, where the value is the
        /// rotation step plus 4 for X flip and 8 for Y flip. For example, Rotate90FlipY is 1 + 8 =
        /// 9.
        /// </summary>
        RotateNoneFlipNone = 0,//不旋转不翻转
        Rotate90FlipNone = 1,//顺时针90deg
        Rotate180FlipNone = 2,//顺时针180deg
        Rotate270FlipNone = 3,//顺时针270deg
        RotateNoneFlipX = 4,//水平镜像
        Rotate90FlipX = 5,//顺时针90deg后水平镜像
        Rotate180FlipX = 6,//顺时针180deg后水平镜像
        Rotate270FlipX = 7,//顺时针270deg后水平镜像
        RotateNoneFlipY = 8,//垂直镜像
        Rotate90FlipY = 9,//顺时针90deg后垂直镜像
        Rotate180FlipY = 10,//顺时针180deg后垂直镜像
        Rotate270FlipY = 11,//顺时针270deg后垂直镜像
        RotateNoneFlipXY = 12,//水平垂直镜像
        Rotate90FlipXY = 13,//顺时针90deg后水平垂直镜像
        Rotate180FlipXY = 14,//顺时针180deg后水平垂直镜像
        Rotate270FlipXY = 15//顺时针270deg后水平垂直镜像
    }
    #endregion
}
