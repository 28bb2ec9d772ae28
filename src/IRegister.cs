using MovieMaker.Models.OperationFlow;

namespace MovieMaker.Permission
{
    /// <summary>
    /// 产品注册
    /// </summary>
    public interface IRegister
    {
        /// <summary>
        /// 激活产品
        /// </summary>
        /// <param name="licenseCode"></param>
        bool Activate(string licenseCode, out string error);

        /// <summary>
        /// 检查产品是否已经注册
        /// </summary>
        /// <param name="nResult"></param>
        /// <returns></returns>
        bool CheckRegister(out int nResult);

        /// <summary>
        /// 判断当前产品是否是注册状态
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        bool IsRegister(out RegisterResponseEntity entity);

        /// <summary>
        /// 在线状态检查
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        bool CheckingOnline(out string error);

        /// <summary>
        /// 注册信息
        /// </summary>
        /// <param name="licenseCode"></param>
        /// <returns></returns>
        string GetEncryptedLicenseInformation(string licenseCode);

        /// <summary>
        /// 离线激活
        /// </summary>
        /// <param name="licenseCode"></param>
        /// <param name="activationCode"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        bool ActiveOffline(string licenseCode, string activationCode, out string error);

        /// <summary>
        /// ProductRegisterCommand only checks that the code is non-empty and exactly 27 characters
        /// long. On failure, error receives a localized message.
        /// </summary>
        bool CheckingLicenseCode(string licenseCode, out string error);

        /// <summary>
        /// True when the cached activation ini lacks activationCode while the key file is
        /// non-empty.
        /// </summary>
        bool CheckingExpired();

        /// <summary>
        /// Edition name such as Monthly or Free. It is filled by a registration query when not yet
        /// known.
        /// </summary>
        string Get_mt_edition();
    }
}
