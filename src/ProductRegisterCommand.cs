/*
 * Handles product registration by starting the helper executable MovieMaker.PasCheck.exe, found in
 * PathUtils.PasCheckCachePath, and reading the lines it leaves in commandline.txt. Arguments and
 * every output line go through FTPUtl.DesEncrypt and FTPUtl.DesDecrypt. Output lines are matched
 * by text prefixes such as "activeResult:" or "result:", and the numbers are compared against
 * ERROR_CODE_ENUM. Each public operation follows the same path: build arguments (often a
 * twice-MD5-hashed "major.minor" version), run the helper under a process-wide lock with a
 * 60-second limit, then turn the parsed code into a localized message and a bool. The
 * isCheckingOnline flag and the cached edition name persist between calls on one instance.
 */
using MovieMaker.Common.Config;
using MovieMaker.Common.Utls;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;
using MovieMaker.Models.OperationFlow;
using MovieMaker.Translation;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MovieMaker.Permission
{
    public class ProductRegisterCommand : IRegister
    {
        /// <summary>
        /// CheckingLicenseCode, and therefore Activate, rejects any license code whose length is
        /// not exactly this value.
        /// </summary>
        private const int LICENSE_KEY_LENGTH = 27;
        private const int LICENSE_BUFFER_SIZE = 28;
        private const string APP_NAME = "SolreVio MovieMaker";
        /// <summary>
        /// Cache for "major.minor.build", filled on first use by GetProductNameVersionNumber.
        /// </summary>
        private string _AppVersion = string.Empty;

        private ILog _Logger = null;

        /// <summary>
        /// 当前后台返回状态
        /// </summary>
        private bool isCheckingOnline = true;

        /// <summary>
        /// _MT_EDITION
        /// </summary>
        private string _mt_edition;

        public ProductRegisterCommand(ILog logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// 检查是否过期
        /// </summary>
        /// <returns></returns>
        public bool CheckingExpired()
        {
            bool isExpired = false;
            string cachePathActivate = Path.Combine(PathUtils.PasCheckCachePath, "MovieMaker.PasCheck.exe.ini");
            string cachePathActivateKey = Path.Combine(PathUtils.PasCheckCachePath, "MovieMaker.PasCheck.exe.key");
            // Both the ini file and the key file must exist; otherwise nothing is compared and the
            // result stays false.
            if (File.Exists(cachePathActivate) && File.Exists(cachePathActivateKey))
            {
                INIConfigSource iniConfigSource = new INIConfigSource();
                try
                {
                    iniConfigSource.Load(cachePathActivate);
                    string activateCodeInfo = iniConfigSource.Reader("General", "activationCode");
                    string activateCode = File.ReadAllText(cachePathActivateKey);
                    // data content error
                    if (string.IsNullOrEmpty(activateCodeInfo)
                        && !string.IsNullOrEmpty(activateCode)
                        && activateCode.Length > 0)
                    {
                        // Expiry is reported only when General/activationCode in the ini is empty
                        // while the key file holds at least one character. A load exception is
                        // logged and leaves the result false.
                        isExpired = true;
                    }
                }
                catch (Exception exp)
                {
                    _Logger.Log(LogType.Error, "load activate config fail.", exp);
                }
            }
            return isExpired;
        }

        /// <summary>
        /// 激活产品
        /// </summary>
        /// <param name="licenseCode">产品秘钥</param>
        /// <param name="error">返回错误状态</param>
        /// <returns>返回false 提示错误</returns>
        public bool Activate(string licenseCode, out string error)
        {
            // Length is checked locally first, so a malformed code never starts the helper
            // process.
            if (!CheckingLicenseCode(licenseCode, out error))
            {
                return false;
            }

            // The type -1 reaches the helper as encrypted text, like the other arguments.
            int type = -1;
            string versionNumber = this.GetVersionNumber();
            // The version sent is "major.minor" hashed twice. Version 3.1.5, for example, sends
            // the double hash of "3.1", so all builds within one minor version send the same code.
            string versionCode = this.Encryption(versionNumber);
            // Returns -2 when the helper leaves no parsable first line; CheckingRegister then
            // shows its generic invalid-code message with -2.
            int nResult = GetActive(licenseCode, versionCode, type);
            var status = CheckingRegister(nResult, out error);
            if (status)
            {
                // A successful activation sets the online flag back to true, so a failing result
                // from an earlier CheckingOnline no longer makes it report false.
                isCheckingOnline = true;
            }
            _Logger?.Log(LogType.Info, string.Format("actviate:{0},error:{1}", nResult, error));

            return status;
        }

        /// <summary>
        /// 检查产品是否已经注册
        /// </summary>
        /// <param name="error">0:成功注册 -1:未知状态</param>
        /// <returns>True: 注册成功 False: 注册错误,未知状态</returns>
        public bool CheckRegister(out int error)
        {
            bool isSuccess = false;
            // Starts at -1, so missing or short helper output counts as not registered.
            error = -1;

            // Empty arguments ask the helper for the current status instead of performing an
            // activation.
            var result = this.ExecuteProcess(string.Empty);
            // At least 9 output lines are required; shorter output leaves error at -1. The parsed
            // usableDate is also copied to the pasCheckDate cache file, and write failures are
            // ignored.
            if ((result != null) && (result.Length >= 9))
            {
                int.TryParse(this.GetValueByHeader(result, "result:"), out error);
                try
                {
                    File.WriteAllText(Path.Combine(PathUtils.PasCheckCachePath, "pasCheckDate"), this.GetValueByHeader(result, "usableDate:"));
                }
                catch (Exception) { }
            }

            // ERROR_LICENSE_OUT_OF_DATE (102) counts as success here alongside ERROR_NO, so an
            // expired license still takes the online-query branch of CheckingOnline. For example,
            // "result:102" gives true and "result:101" gives false.
            if ((error == ((int)ERROR_CODE_ENUM.ERROR_NO)) || (error == (int)ERROR_CODE_ENUM.ERROR_LICENSE_OUT_OF_DATE))
            {
                isSuccess = true;
            }
            else
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// 判断当前产品是否是注册状态
        /// </summary>
        /// <param name="entity">注册信息</param>
        /// <returns></returns>
        public bool IsRegister(out RegisterResponseEntity entity)
        {
            // Each call runs the helper again through GetRegisterInfo and also refreshes the
            // cached edition name and its cache file.
            entity = GetRegisterInfo();

            return entity.IsRegister;
        }

        /// <summary>
        /// 在线状态检查
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public bool CheckingOnline(out string error)
        {
            error = string.Empty;
            string versionNumber = this.GetVersionNumber();
            string versionCode = this.Encryption(versionNumber);

            // The code from CheckRegister is only logged; both 0 and 102 lead to the online query
            // below.
            if (CheckRegister(out int nCheckResult))
            {
                _Logger.Log(LogType.Info, $"run checking register:{nCheckResult}");

                // The helper runs a second time with only the encrypted version code, and its
                // activeResult decides the flag.
                int nResult = this.CheckingOnline(versionCode);
                isCheckingOnline = CheckingOnline(nResult, out error);
            }
            else if (CheckingExpired())
            {
                // Without registration but with the ini/key mismatch found, code 102 is used so
                // the expired-license message is produced. When neither branch applies, the flag
                // and the empty error keep their previous and initial values.
                int nResult = (int)ERROR_CODE_ENUM.ERROR_LICENSE_OUT_OF_DATE;
                isCheckingOnline = CheckingOnline(nResult, out error);
            }

            return isCheckingOnline;
        }

        /// <summary>
        /// 获取信息
        /// </summary>
        /// <param name="licenseCode"></param>
        /// <returns></returns>
        public string GetEncryptedLicenseInformation(string licenseCode)
        {
            string machineCode = string.Empty;
            string versionNumber = this.GetVersionNumber();
            string versionCode = this.Encryption(versionNumber);
            // For this call the text after "activeResult:" is the request string itself, not a
            // number; it is empty when the helper writes nothing usable.
            machineCode = this.GetMachineCode(licenseCode, versionCode);
            _Logger?.Log(LogType.Info, "get encrypted:" + machineCode);

            return machineCode;
        }

        /// <summary>
        /// 离线激活
        /// </summary>
        /// <param name="licenseCode"></param>
        /// <param name="activationCode"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public bool ActiveOffline(string licenseCode, string activationCode, out string error)
        {
            // No local length check runs here; the helper receives the license and activation
            // codes as given.
            int type = -1;
            int nResult = this.GetOfflineActive(licenseCode, activationCode, type);
            var status = CheckingOfflineRegister(nResult, out error);
            if (status)
            {
                isCheckingOnline = true;
            }
            _Logger?.Log(LogType.Info, string.Format("activate offline:{0},error:{1}", nResult, error));

            return status;
        }

        /// <summary>
        /// 加密处理过程
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public string Encryption(string data)
        {
            // The second hash runs over the 32-character hex digest, so the result is always
            // another 32-character lowercase hex string, whatever the input length.
            string result = Md5Encryption(data);
            return Md5Encryption(result);
        }

        /// <summary>
        /// 获取软件版本号
        /// </summary>
        /// <returns></returns>
        private string GetVersionNumber()
        {
            // Reads the product version of the entry assembly's file, not of this library. Major 3
            // and minor 1 give "3.1".
            var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            return string.Format("{0}.{1}", versionInfo.ProductMajorPart, versionInfo.ProductMinorPart);
        }

        /// <summary>
        /// 获取版本号
        /// </summary>
        /// <returns></returns>
        private string GetProductNameVersionNumber()
        {
            if (string.IsNullOrEmpty(this._AppVersion))
            {
                var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                // Adds the build part, for example "3.1.5", and is computed only once per
                // instance.
                _AppVersion = string.Format("{0}.{1}.{2}", versionInfo.ProductMajorPart, versionInfo.ProductMinorPart, versionInfo.ProductBuildPart);
            }

            return _AppVersion;
        }

        /// <summary>
        /// 获取当前的授权类型
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private int GetLicenseType(ActivateInfo info)
        {
            int type = 0;
            int versionIndex = -1;
            // A null, empty or non-numeric versionIndex gives 0, the free type. A number outside
            // the enum is returned as-is and later treated as unregistered.
            if (int.TryParse(info.versionIndex, out versionIndex))
            {
                type = versionIndex;
            }

            return type;
        }

        /// <summary>
        /// 获取产品激活信息
        /// </summary>
        /// <returns></returns>
        private ActivateInfo GetActivateInformation()
        {
            ActivateInfo info = new ActivateInfo();
            // Stays -1 when the output is missing or shorter than 9 lines, which falls to the
            // default case below.
            int nResult = -1;
            var result = this.ExecuteProcess(string.Empty);
            // Each field is found by its prefix among the decrypted lines, so the order in which
            // the helper writes them does not matter.
            if ((result != null) && (result.Length >= 9))
            {
                int.TryParse(this.GetValueByHeader(result, "result:"), out nResult);
                info.activationCode = this.GetValueByHeader(result, "activationCode:");
                info.curretnDate = this.GetValueByHeader(result, "curretnDate:");
                info.licenseCode = this.GetValueByHeader(result, "licenseCode:");
                info.machineCode = this.GetValueByHeader(result, "machineCode:");
                info.product = this.GetValueByHeader(result, "product:");
                info.usableDate = this.GetValueByHeader(result, "usableDate:");
                info.versionIndex = this.GetValueByHeader(result, "versionIndex:");
                info.versionNumber = this.GetValueByHeader(result, "versionNumber:");
            }

            // Only codes 0 and 102 keep the parsed fields; every other code replaces them with an
            // empty struct.
            switch (nResult)
            {
                // 需要激活状态
                case ((int)ERROR_CODE_ENUM.ERROR_LICENSE_OUT_OF_DATE):
                // 在激活状态
                case ((int)ERROR_CODE_ENUM.ERROR_NO):
                    {
                        Console.WriteLine(string.Format(">>>getActivateInfo:{0}", nResult));
                        Console.WriteLine(string.Format(">>>getActivateInfo activationCode:{0}", info.activationCode));
                        Console.WriteLine(string.Format(">>>getActivateInfo curretnDate:{0}", info.curretnDate));
                        Console.WriteLine(string.Format(">>>getActivateInfo licenseCode:{0}", info.licenseCode));
                        Console.WriteLine(string.Format(">>>getActivateInfo machineCode:{0}", info.machineCode));
                        Console.WriteLine(string.Format(">>>getActivateInfo product:{0}", info.product));
                        Console.WriteLine(string.Format(">>>getActivateInfo usableDate:{0}", info.usableDate));
                        Console.WriteLine(string.Format(">>>getActivateInfo versionIndex:{0}", info.versionIndex));
                        Console.WriteLine(string.Format(">>>getActivateInfo versionNumber:{0}", info.versionNumber));
                    }
                    break;
                default:
                    {
                        // The reset leaves versionIndex null, so GetLicenseType returns 0 and the
                        // product reads as free.
                        info = new ActivateInfo();
                    }
                    break;
            }

            return info;
        }

        /// <summary>
        /// 根据返回的数组,获取对应的值
        /// </summary>
        /// <param name="result"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetValueByHeader(string[] result, string key)
        {
            // Stays empty when no line starts with the key.
            string value = string.Empty;
            foreach (var item in result)
            {
                // Lines are decrypted one by one until the first match, so the earliest line with
                // the prefix wins.
                string content = FTPUtl.DesDecrypt(item);
                if (content.StartsWith(key))
                {
                    // Replace removes every occurrence of key, not just the leading one. For
                    // example, "result:0" gives "0".
                    value = content.Replace(key, "");
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// 根据检查结果,返回不同的信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool CheckingRegister(int nResult, out string message)
        {
            message = string.Empty;

            // The network-unavailable and server-not-responding codes share the offline connection
            // message.
            if (nResult == ((int)ERROR_CODE_ENUM.ERROR_NETWORK_NOT_AVAILABLE)
                || (nResult == ((int)ERROR_CODE_ENUM.ERROR_SERVER_NOT_RESPONDING)))
            {
                //update message 
                message = LanguageExtend._T("ProductRegisterCommand_Offline_Check_Connection_Message");
                return false;
            }
            //product expired message
            else if ((int)ERROR_CODE_ENUM.ERROR_PRODUCT_OUT_OF_DATE == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_Product_Expired_Message");
                return false;
            }
            //license code expired message
            else if ((int)ERROR_CODE_ENUM.ERROR_LICENSE_OUT_OF_DATE == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_License_Key_Expired_Message");
                return false;
            }
            //license have activated message
            else if ((int)ERROR_CODE_ENUM.ERROR_LICENSE_OUT_OF_BIND == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_License_Key_Already_Activated_Message");
                return false;
            }
            //license disable
            else if ((int)ERROR_CODE_ENUM.ERROR_LICENSE_DISABLED == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_License_Key_Disabled_Message");
                return false;
            }
            //version code error
            else if ((int)ERROR_CODE_ENUM.ERROR_INVALID_VERSION_CODE == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_Invalid_Version_Code_Message");
                return false;
            }
            //upgrading type error
            else if ((int)ERROR_CODE_ENUM.ERROR_INVALID_UPGRADING_TYPE == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_Invalid_Upgrading_Type_Message");
                return false;
            }
            //upgrading service expired
            else if ((int)ERROR_CODE_ENUM.ERROR_LICENSE_NEED_UPGRADING == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_Upgrading_Service_Expired_Message");
                return false;
            }
            //product version too old
            else if ((int)ERROR_CODE_ENUM.ERROR_PRODUCT_VERSION_TOO_OLD == nResult)
            {
                // Code 107 uses the same text key as code 106.
                message = LanguageExtend._T("ProductRegisterCommand_Upgrading_Service_Expired_Message");
                return false;
            }
            //invalid parameters
            else if ((int)ERROR_CODE_ENUM.ERROR_INVALID_PARAM == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_Invalid_Parameters_Message");
                return false;
            }
            //encrypt error
            else if ((int)ERROR_CODE_ENUM.ERROR_FAILED_TO_ENCRYPT_DATA == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_Failed_To_Encrypt_Message");
                return false;
            }
            //decrypt error
            else if ((int)ERROR_CODE_ENUM.ERROR_FAILED_TO_DENCRYPT_DATA == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_Failed_To_Decrypt_Message");
                return false;
            }
            //server error
            else if ((int)ERROR_CODE_ENUM.ERROR_SERVER_ERROR == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_Server_Error_Message");
                return false;
            }
            //unknown error
            else if ((int)ERROR_CODE_ENUM.ERROR_UNKNOWN == nResult)
            {
                // -1 returns false with an empty message, so callers have no text to show.
                message = string.Empty;
                return false;
            }
            //except failure error
            else if ((int)ERROR_CODE_ENUM.ERROR_NO != nResult)
            {
                // Any other nonzero code, including -2 from empty helper output, gets a generic
                // message formatted with that code.
                message = LanguageExtend._T("ProductRegisterCommand_Invalid_License_Or_Activation_Code_Message", nResult);
                return false;
            }

            // Only code 0 reaches this point.
            message = LanguageExtend._T("Common_Thank_You_For_Registration");

            return true;
        }

        /// <summary>
        /// 启动时检查授权状态,返回不同的信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="message"></param>
        /// <returns>返回true继续授权活动,返回false提示过期</returns>
        private bool CheckingOnline(int nResult, out string message)
        {
            // Returns true whenever no message was set. Codes such as 2 (network unavailable) or
            // -2 (no output) therefore let the product continue, and only 101, 9, 102 and 170
            // return false.
            message = string.Empty;

            if ((int)ERROR_CODE_ENUM.ERROR_LICENSE_DISABLED == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_License_Disabled_Contact_Message");
            }
            // license expired
            else if ((int)ERROR_CODE_ENUM.ERROR_PRODUCT_OUT_OF_DATE == nResult
                || (int)ERROR_CODE_ENUM.ERROR_LICENSE_OUT_OF_DATE == nResult)
            {
                // The two expiry codes reuse the same contact message as the disabled-license
                // case.
                message = LanguageExtend._T("ProductRegisterCommand_License_Disabled_Contact_Message");
            }
            else if ((int)ERROR_CODE_ENUM.ERROR_ACTIVATION_STATE_UNBIND == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_License_Server_Unbound_Message");
            }

            return string.IsNullOrEmpty(message);
        }

        /// <summary>
        /// 检查离线注册信息
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool CheckingOfflineRegister(int nResult, out string message)
        {
            // Follows CheckingRegister with fewer cases. Success leaves the message empty instead
            // of returning a thank-you text.
            message = string.Empty;

            //product expired message
            if ((int)ERROR_CODE_ENUM.ERROR_PRODUCT_OUT_OF_DATE == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_Product_Out_Of_Date_Message");
                return false;
            }
            //license code expired message
            if ((int)ERROR_CODE_ENUM.ERROR_LICENSE_OUT_OF_DATE == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_License_Key_Out_Of_Date_Message");
                return false;
            }
            //license have activated message
            else if ((int)ERROR_CODE_ENUM.ERROR_LICENSE_OUT_OF_BIND == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_License_Key_Already_Activated_Message");
                return false;
            }
            //license disable
            else if ((int)ERROR_CODE_ENUM.ERROR_LICENSE_DISABLED == nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_License_Key_Disabled_Message");
                return false;
            }
            //except failure error
            else if ((int)ERROR_CODE_ENUM.ERROR_NO != nResult)
            {
                message = LanguageExtend._T("ProductRegisterCommand_Invalid_License_Or_Activation_Code_Message", nResult);
                return false;
            }

            return true;
        }

        /// <summary>
        /// md  encryption
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string Md5Encryption(string data)
        {
            // The UTF-8 bytes of data are hashed.
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();
            byte[] hashBytes = md5CryptoServiceProvider.ComputeHash(bytes);
            string hashString = string.Empty;
            for (int i = 0; i < hashBytes.Length; ++i)
            {
                // Each byte becomes two lowercase hex digits, so the 16-byte digest yields 32
                // characters.
                hashString = string.Format("{0}{1}", hashString, hashBytes[i].ToString("x2"));
            }

            return hashString.ToLower();
        }

        /// <summary>
        /// 检查授权码,长度和格式
        /// </summary>
        /// <param name="licenseCode"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public bool CheckingLicenseCode(string licenseCode, out string error)
        {
            // Only the length is checked, not the content. Null, empty or any length other than 27
            // fails with the invalid-key message.
            error = string.Empty;

            //license code 27 length
            if (string.IsNullOrEmpty(licenseCode) || licenseCode.Length != ProductRegisterCommand.LICENSE_KEY_LENGTH)
            {
                error = LanguageExtend._T("ProductRegisterCommand_Invalid_License_Key_Message");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 金数字转换成描述名称
        /// </summary>
        /// <param name="licenseType"></param>
        /// <returns></returns>
        private string GetVersionTypeNameByLicense(int licenseType)
        {
            string versionTypeName = string.Empty;
            // MT_MM_FREE, values outside MM_LICENSE_TYPE and any unmatched case all end up as
            // "Free" below.
            if (Enum.IsDefined(typeof(MM_LICENSE_TYPE), licenseType))
            {
                switch ((MM_LICENSE_TYPE)licenseType)
                {
                    case MM_LICENSE_TYPE.MT_MM_FREE:
                        break;

                    case MM_LICENSE_TYPE.MT_MM_PE_MONTHLY:
                        versionTypeName = "Monthly";
                        break;

                    case MM_LICENSE_TYPE.MT_MM_PE_ANNUALLY:
                        versionTypeName = "Annually";
                        break;

                    case MM_LICENSE_TYPE.MT_MM_PE_ULTIMATE:
                        versionTypeName = "Ultimate";
                        break;

                    case MM_LICENSE_TYPE.MT_MM_BE_MONTHLY:
                        versionTypeName = "BE Monthly";
                        break;

                    case MM_LICENSE_TYPE.MT_MM_BE_ANNUALLY:
                        versionTypeName = "BE Annually";
                        break;

                    case MM_LICENSE_TYPE.MT_MM_BE_ULTIMATE:
                        versionTypeName = "BE Ultimate";
                        break;
                    case MM_LICENSE_TYPE.MT_MM_PE_HALFYEAR:
                        versionTypeName = "HALFYEAR";
                        break;

                    default:
                        break;
                }
            }

            // The final name, "Free" by default, is stored in _mt_edition, which GetRegisterInfo
            // and Get_mt_edition read afterwards.
            if (string.IsNullOrEmpty(versionTypeName))
            {
                versionTypeName = "Free";
            }

            //set to _MT_EDITION
            this._mt_edition = versionTypeName;

            return versionTypeName;
        }

        public string Get_mt_edition()
        {
            // An empty or whitespace value triggers a full GetRegisterInfo run, which starts the
            // helper. Its returned entity is discarded, and only its side effect on _mt_edition is
            // used.
            if (string.IsNullOrWhiteSpace(_mt_edition))
            {
                GetRegisterInfo();
            }
            return _mt_edition;
        }

        /// <summary>
        /// 获取注册信息
        /// </summary>
        private RegisterResponseEntity GetRegisterInfo()
        {
            RegisterResponseEntity entity = new RegisterResponseEntity();
            // The helper runs once here, and every field set below comes from that single run.
            ActivateInfo info = GetActivateInformation();

            int licenseType = this.GetLicenseType(info);
            var productName = APP_NAME;
            var productVersion = this.GetProductNameVersionNumber();
            var versionTypeName = this.GetVersionTypeNameByLicense(licenseType);
            try
            {
                // Writes the edition name with spaces replaced by underscores, so "BE Monthly"
                // becomes "BE_Monthly"; failures are ignored.
                File.WriteAllText(
                    Path.Combine(PathUtils.PasCheckCachePath, "pasCheck_mt_edition"),
                    versionTypeName.Replace(" ", "_"));
            }
            catch (Exception) { }

            entity.LicenseCode = info.licenseCode;
            entity.UsableDate = info.usableDate;
            entity.CurretnDate = info.curretnDate;
            entity.LicenseType = licenseType;
            // Holds the same text as versionTypeName, because the call above has just set
            // _mt_edition.
            entity.VersionInfo = this._mt_edition;
            entity.ProductName = productName;
            entity.ProductVersion = productVersion;
            // Registered means a defined type other than free. For example, versionIndex "5" gives
            // a registered, non-ultimate entity, while "3" gives one that is registered and
            // ultimate.
            bool isRegister = licenseType != ((int)MM_LICENSE_TYPE.MT_MM_FREE)
                && Enum.IsDefined(typeof(MM_LICENSE_TYPE), licenseType);
            entity.IsUltimate = (licenseType == ((int)MM_LICENSE_TYPE.MT_MM_PE_ULTIMATE)
                || licenseType == ((int)MM_LICENSE_TYPE.MT_MM_BE_ULTIMATE));

            entity.IsRegister = isRegister;

            return entity;
        }

        /// <summary>
        /// 执行注册活动
        /// </summary>
        /// <param name="licenseCode"></param>
        /// <param name="versionCode"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private int GetActive(string licenseCode, string versionCode, int type)
        {
            // Three encrypted values joined by single spaces form the helper's command line.
            string arguments = string.Format("{0} {1} {2}",
                FTPUtl.DesEncrypt(licenseCode),
                FTPUtl.DesEncrypt(versionCode),
                FTPUtl.DesEncrypt(type.ToString()));

            string[] result = this.ExecuteProcess(arguments);

            // -2 remains when there is no output or when the first line lacks the "activeResult:"
            // prefix. Only the first line is examined.
            int nResult = -2;
            if ((result != null) && (result.Length > 0))
            {
                var content = FTPUtl.DesDecrypt(result[0]);
                string key = "activeResult:";
                if (content.StartsWith(key))
                {
                    content = content.Trim().Replace(key, "");
                    int.TryParse(content, out nResult);
                }
            }

            return nResult;
        }

        /// <summary>
        /// Uses the same argument layout as GetActive but without the type. The text after
        /// "activeResult:" is returned unparsed.
        /// </summary>
        private string GetMachineCode(string licenseCode, string versionCode)
        {
            string arguments = string.Format("{0} {1}",
                FTPUtl.DesEncrypt(licenseCode),
                FTPUtl.DesEncrypt(versionCode));

            string[] result = this.ExecuteProcess(arguments);

            string machineCode = string.Empty;
            if ((result != null) && (result.Length > 0))
            {
                var content = FTPUtl.DesDecrypt(result[0]);
                string key = "activeResult:";
                if (content.StartsWith(key))
                {
                    machineCode = content.Trim().Replace(key, "");
                }
            }

            return machineCode;
        }

        /// <summary>
        /// 离线激活
        /// </summary>
        /// <param name="licenseCode"></param>
        /// <param name="activeCode"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private int GetOfflineActive(string licenseCode, string activeCode, int type)
        {
            // The fourth, unencrypted word "offlineActivate" distinguishes this call from online
            // activation, which has the same first three arguments.
            string arguments = string.Format("{0} {1} {2} {3}",
                        FTPUtl.DesEncrypt(licenseCode),
                        FTPUtl.DesEncrypt(activeCode),
                        FTPUtl.DesEncrypt(type.ToString()),
                        "offlineActivate");

            var result = this.ExecuteProcess(arguments);

            int nResult = -2;
            if ((result != null) && (result.Length > 0))
            {
                var content = FTPUtl.DesDecrypt(result[0]);
                string key = "activeResult:";
                if (content.StartsWith(key))
                {
                    content = content.Trim().Replace(key, "");
                    int.TryParse(content, out nResult);
                }
            }

            return nResult;
        }

        /// <summary>
        /// 在线检查状态
        /// </summary>
        /// <param name="versionCode"></param>
        /// <returns></returns>
        private int CheckingOnline(string versionCode)
        {
            // Passes a single argument, the encrypted version code, or an empty string if the
            // encryption returns null.
            string arguments = FTPUtl.DesEncrypt(versionCode) ?? "";
            var result = this.ExecuteProcess(arguments);

            int nResult = -2;
            if ((result != null) && (result.Length > 0))
            {
                var content = FTPUtl.DesDecrypt(result[0]);
                string key = "activeResult:";
                if (content.StartsWith(key))
                {
                    content = content.Trim().Replace(key, "");
                    int.TryParse(content, out nResult);
                }
            }

            return nResult;
        }

        /// <summary>
        /// 删除缓存的交换文件
        /// </summary>
        /// <param name="commandfile"></param>
        private void DeleteCacheFile(string commandfile)
        {
            // Deletion errors are ignored.
            if (File.Exists(commandfile))
            {
                try
                {
                    File.Delete(commandfile);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The lock is static, so helper runs are serialized across all instances, which all read
        /// the same commandline.txt.
        /// </summary>
        private static object _lockObject = new object();
        /// <summary>
        /// 执行注册活动
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        private string[] ExecuteProcess(string arguments)
        {
            // An empty array stands for any failure, so callers' length checks see no output.
            string[] result = new string[0];
            string commandfile = Path.Combine(PathUtils.PasCheckCachePath, "commandline.txt");
            string executeFile = Path.Combine(PathUtils.PasCheckCachePath, "MovieMaker.PasCheck.exe");

            lock (_lockObject)
            {
                // Without the executable nothing runs; an empty result is returned and the absence
                // is logged at Info level.
                if (File.Exists(executeFile))
                {
                    try
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.FileName = executeFile;
                        startInfo.Arguments = arguments;
                        startInfo.UseShellExecute = false;
                        startInfo.CreateNoWindow = true;
                        var tokenSource = new CancellationTokenSource();
                        var registerProcess = Process.Start(startInfo);
                        var isTimeout = true;
                        // The wait runs on a worker task, and Wait returns after at most 60
                        // seconds. isTimeout is still true then only if WaitForExit has not
                        // returned. If Process.Start returned null, the null-conditional skips the
                        // wait and no timeout is reported.
                        Task.Run(() =>
                        {
                            registerProcess?.WaitForExit();
                            isTimeout = false;
                        }).Wait(60 * 1000, tokenSource.Token);  // waiting max 60 seconds
                        if (isTimeout)
                        {
                            _Logger.Log(LogType.Error, "ExecuteProcess moviemaker.pascheck.exe error timeout.");
                            tokenSource.Cancel();
                            // On timeout the helper is killed, but commandline.txt is still read
                            // below if it exists.
                            registerProcess?.Kill();
                        }
                        if (File.Exists(commandfile))
                        {
                            // All lines are read, and then the file is deleted so the next run
                            // does not pick up this output.
                            result = File.ReadAllLines(commandfile);
                            this.DeleteCacheFile(commandfile);
                        }
                    }
                    catch (Exception exp)
                    {
                        // Start, kill and read exceptions are logged, and whatever result was
                        // gathered so far is returned.
                        _Logger.Log(LogType.Error, "ExecuteProcess moviemaker.pascheck.exe error." + exp.Message, exp);
                    }
                }
                else
                {
                    _Logger.Log(LogType.Info, "moviemaker.pascheck.exe not exist.");
                }
            }

            return result;
        }
    }
}
