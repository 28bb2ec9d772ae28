namespace MovieMaker.Permission
{
    /// <summary>
    /// 购买逻辑相关
    /// </summary>
    public class BuyRuleImpl : IBuyRule
    {
        /// <summary>
        /// 视频最大2分钟
        /// </summary>
        private const long LIMIT_TIME_SECOND = 120;

        /// <summary>
        /// 判断导出视频时间是否达到限额
        /// </summary>
        /// <param name="totalFrame"></param>
        /// <param name="fps"></param>
        /// <returns>True: 达到价格限制, False: 未达到价格限制</returns>
        public bool LimitTotalTimeRule(long totalFrame, double fps)
        {
            // Returns true only when totalFrame exceeds 120 seconds' worth of frames. At 29.97 fps
            // the limit truncates from 3596.4 to 3596, so 3597 frames is over.
            long limitFrame = this.GetLimitTotalFrames(fps);

            return (totalFrame > limitFrame);
        }

        /// <summary>
        /// 获取总帧数限制
        /// </summary>
        /// <param name="fps"></param>
        /// <returns></returns>
        private long GetLimitTotalFrames(double fps)
        {
            return (long)(BuyRuleImpl.LIMIT_TIME_SECOND * fps);
        }
    }
}
