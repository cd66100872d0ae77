namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    public enum PicType 
    {
        far =1,//线条等的
        /// <summary>
        /// Implicitly 2, the value after far.
        /// </summary>
        back, //背景的
        befor = 23, //装饰
        left = 3,  //左人
        /// <summary>
        /// Counts on from left: right is 4, middle is 5.
        /// </summary>
        right, //右人
        middle,//中间人
    }
}
