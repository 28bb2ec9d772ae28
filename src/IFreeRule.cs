namespace MovieMaker.Permission
{
    /// <summary>
    /// 试用规则
    /// </summary>
    public interface IFreeRule
    {
        /// <summary>
        /// 免费试用限制
        /// </summary>
        /// <returns></returns>
        bool LimitFreeNum();

        /// <summary>
        /// 导出视频免费验证限制
        /// </summary>
        /// <returns></returns>
        bool LimitExportFreeNum();
    }
}
