namespace MovieMaker.Permission
{
    /// <summary>
    /// 购买规则
    /// </summary>
    public interface IBuyRule
    {
        /// <summary>
        /// 判断导出视频时间是否达到限额
        /// </summary>
        /// <param name="totalFrame"></param>
        /// <param name="fps"></param>
        /// <returns></returns>
        bool LimitTotalTimeRule(long totalFrame, double fps);
    }
}
