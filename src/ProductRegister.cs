/*
 * Wraps a native licensing library, PasCheckLibary, behind the IRegister contract and turns its
 * integer results and activation record into messages and display names. Online activation first
 * checks the key's length, then sends the key with an MD5 hex digest of the running assembly's
 * product version; offline activation passes the key and activation code straight through. Status
 * queries go through GetActivateInformation, which blanks the record unless the library reports
 * success or trial use. GetLicenseType then parses the record's version index into an
 * MM_LICENSE_TYPE value, which drives the product name, edition label and full title. No instance
 * state is kept, so each query asks the library again.
 */
using System;
using System.Security.Cryptography;
using System.Reflection;
using System.Text;
using System.Diagnostics;
namespace MovieMaker.Permission
{
    /// <summary>
    /// Each public query rebuilds its answer from a fresh library call, so there is no cached state
    /// to keep in sync between calls.
    /// </summary>
    public class ProductRegister : IRegister
    {
        /// <summary>
        /// 激活码的具体字符长度
        /// </summary>
        private const int LICENSE_KEY_LENGTH = 27;
        private const int LICENSE_BUFFER_SIZE = LICENSE_KEY_LENGTH + 1;
        private const string APP_NAME = "SolreVio MovieMaker";


        public bool Activate(string licenseCode, out string error)
        {
            // The length check runs before any library call, so a malformed key never reaches the
            // native code; the error text comes from CheckingLicenseCode.
            if (!CheckingLicenseCode(licenseCode, out error))
            {
                return false;
            }

            int pResult = -1;
            GetVersionNumber();
            // The library gets the 32-character lowercase MD5 hex of the "major.minor.build"
            // string; for version 3.2.1 the input is the text "3.2.1".
            string vesionNumber = Md5Encryption(GetVersionNumber());
            int result = PasCheckLibary.activeV2(licenseCode, vesionNumber, pResult);

            // Every nonzero library result becomes false with a message; only ERO_SUCCESS returns
            // true.
            return CheckingRegister(result, out error);
        }

        public bool CheckRegister(out int nResult)
        {
            // Returns false with -1 without consulting the library.
            nResult = -1;
            return false;
        }

        public bool IsRegister(out string licenseCode, out string usableDate, out string productName, out string versionInfo)
        {
            licenseCode = string.Empty;
            usableDate = string.Empty;
            productName = string.Empty;
            versionInfo = string.Empty;

            // If the library call failed or threw, this record is a fresh empty instance, so the
            // outputs below fall back to free-edition values.
            ActivateInfo info = GetActivateInformation();
            licenseCode = info.licenseCode;
            usableDate = info.usableDate;

            int licenseType = GetLicenseType(info);
            versionInfo = GetVersionTypeNameByLicense(licenseType);
            productName = GetAppNameByLicense(licenseType);

            // True only for a defined enum member other than MT_MM_FREE; an unparsable index
            // becomes MT_MM_FREE and an undefined number fails IsDefined, so both give false.
            return licenseType != (int)MM_LICENSE_TYPE.MT_MM_FREE && Enum.IsDefined(typeof(MM_LICENSE_TYPE), licenseType);
        }

        public bool CheckingOnline(out string error)
        {
            // Reports success with an empty error and no network check.
            error = string.Empty;
            return true;
        }

        public string GetEncryptedLicenseInformation(string licenseCode)
        {
            // Uses the same version digest as Activate, so both calls identify the build in the
            // same way.
            string vesionNumber = Md5Encryption(GetVersionNumber());
            string decodedResult = PasCheckLibary.getEncryptedLicenseInformation(licenseCode, vesionNumber);
            Console.WriteLine(string.Format(">>>getEncryptedLicenseInformation:{0}", decodedResult));
            return decodedResult;
        }

        public bool ActiveOffline(string licenseCode, string activationCode, out string error)
        {
            // Unlike Activate, the key's length is not checked here, and the third argument is the
            // literal -1.
            int result = PasCheckLibary.activeOfflineV2(licenseCode, activationCode, -1);
            Console.WriteLine(string.Format(">>>activeOfflineV2:{0}", result));
            // Maps results with the smaller offline table; on success the message stays empty.
            return CheckingOfflineRegister(result, out error);
        }

        public string Encryption(string data)
        {
            // The second hash runs over the 32-character lowercase hex text of the first digest,
            // not over its raw bytes.
            string md5_1Str = Md5Encryption(data);
            return Md5Encryption(md5_1Str);
        }

        public string GetAppFullName()
        {
            ActivateInfo info = GetActivateInformation();
            int licenseType = GetLicenseType(info);

            return GetAppFullName(licenseType);
        }

        public string GetVersionNumber()
        {
            var ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            return string.Format("{0}.{1}.{2}", ver.ProductMajorPart, ver.ProductMinorPart, ver.ProductBuildPart);
        }

        public bool CheckingExpired()
        {
            return false;
        }

        private int GetLicenseType(ActivateInfo info)
        {
            // MT_MM_FREE is the fallback when versionIndex does not parse, for example null or
            // "abc"; a parsed number such as 7 is returned even if it is not a defined member, so
            // callers check Enum.IsDefined.
            int licenseType = (int)MM_LICENSE_TYPE.MT_MM_FREE;
            int result = -1;
            if (int.TryParse(info.versionIndex, out result))
            {
                licenseType = result;
            }
            return licenseType;
        }

        private ActivateInfo GetActivateInformation()
        {
            ActivateInfo info = new ActivateInfo();
            int result = -1;

            try
            {
                // Any nonzero return except trial use discards whatever the library wrote into
                // info.
                result = PasCheckLibary.getActivateInfo(ref info);
            }
            catch (Exception ex)
            {
                Console.WriteLine("get activatei information fail."+ex.Message);
                // After an exception, result is still -1, so the check below also resets info.
                info = new ActivateInfo();
            }

            // A trial-use result is kept as a valid record alongside 0, so trial details reach the
            // status outputs.
            if (result != 0 && result != (int)ERROR_CODE.ERO_TRAIL_USE)
            {
                info = new ActivateInfo();
            }
            else
            {
                Console.WriteLine(string.Format(">>>getActivateInfo:{0}", result));
                // The activation and license codes are masked in the log, while the other fields
                // are printed as they are.
                Console.WriteLine(string.Format(">>>getActivateInfo activationCode:{0}", "***"));
                Console.WriteLine(string.Format(">>>getActivateInfo curretnDate:{0}", info.curretnDate));
                Console.WriteLine(string.Format(">>>getActivateInfo licenseCode:{0}", "***"));
                Console.WriteLine(string.Format(">>>getActivateInfo machineCode:{0}", info.machineCode));
                Console.WriteLine(string.Format(">>>getActivateInfo product:{0}", info.product));
                Console.WriteLine(string.Format(">>>getActivateInfo usableDate:{0}", info.usableDate));
                Console.WriteLine(string.Format(">>>getActivateInfo versionIndex:{0}", info.versionIndex));
                Console.WriteLine(string.Format(">>>getActivateInfo versionNumber:{0}", info.versionNumber));
            }

            return info;
        }

        private bool CheckingRegister(int nResult, out string message)
        {
            message = string.Empty;
            // Specific codes are tested first; the last branch catches any remaining code that is
            // not ERO_SUCCESS and shows the number in the message.
            if ((int)ERROR_CODE.ERO_ERROR_NETWORK_BIRED == nResult ||
                (int)ERROR_CODE.ERO_ERROR_TIME_BIRED == nResult)
            {
                message = "Your computer is offline. Please check your internet connection and try again.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_ERROR_USE_BIRED == nResult)
            {
                message = "This product is expired.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_ERROR_AP_BIRED == nResult)
            {
                message = "The license code is expired.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_AP_USED == nResult)
            {
                message = "The license code is already activated. And it reached its activation Limit.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_AP_DISABLED == nResult)
            {
                message = "The license code has been disabled.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_ERROR_INVALID_V == nResult)
            {
                message = "Invalid version code.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_ERROR_INVALID_U == nResult)
            {
                message = "Invalid upgrading type.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_UPGRADE_EXPIRED == nResult)
            {
                message = "The upgrading service of your license code is expired.";
                return false;
            }
            else if ((int)ERROR_CODE.LICENSE_TRIAL_EXPIRED == nResult)
            {
                message = "The upgrading service of your license code is expired.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_ERROR_NETWORK_PARAM == nResult)
            {
                message = "Invalid parameters.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_ERROR_CANT_ENCRYPT == nResult)
            {
                message = "Failed to encrypt the data.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_ERROR_CANT_DECRYPT == nResult)
            {
                message = "Failed to decrypt the data from server.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_ERROR_SERVER_ERROR == nResult)
            {
                message = "Server error. Please try again.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_SUCCESS != nResult)
            {
                message = string.Format("Invalid license code or activation code. (Error Code:{0})", nResult);
                return false;
            }

            // Only ERO_SUCCESS reaches this point.
            message = "Thank you for your registration!";
            return true;
        }

        private bool CheckingOfflineRegister(int nResult, out string message)
        {
            message = string.Empty;
            // Offline results have fewer specific messages than online ones; anything else that is
            // not ERO_SUCCESS gets the generic text.
            if ((int)ERROR_CODE.ERO_ERROR_USE_BIRED == nResult)
            {
                message = "This product is out of date.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_ERROR_AP_BIRED == nResult)
            {
                message = "The license code is out of date.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_AP_USED == nResult)
            {
                message = "The license code is already activated. And it reached its activation Limit.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_AP_DISABLED == nResult)
            {
                message = "The license code has been disabled.";
                return false;
            }
            else if ((int)ERROR_CODE.ERO_SUCCESS != nResult)
            {
                message = "Invalid license code or activation code.";
                return false;
            }
            // On success the message stays empty, unlike the online path, which sets a thank-you
            // text.
            return true;
        }

        /// <summary>
        /// MD5编码
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string Md5Encryption(string data)
        {
            //创建MD5对象
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            // A new provider is created on each call, so calls share no hash state.
            var md5 = new MD5CryptoServiceProvider();
            byte[] NewBytes = md5.ComputeHash(bytes);
            string result = string.Empty;
            for (int i = 0; i < NewBytes.Length; i++)
            {
                // Each byte adds two lowercase hex digits, so the 16-byte digest becomes a
                // 32-character string.
                result = string.Format("{0}{1}", result, NewBytes[i].ToString("x2"));
            }

            //全部转换为小写字母
            return result.ToLower();
        }

        public bool CheckingLicenseCode(string licenseCode, out string error)
        {
            error = string.Empty;
            // The length must be exactly LICENSE_KEY_LENGTH (27). Null and empty are rejected, and
            // the text is not trimmed, so a pasted key with surrounding spaces fails.
            if (string.IsNullOrEmpty(licenseCode) || licenseCode.Length != LICENSE_KEY_LENGTH)
            {
                error = "Invalid license key.Please copy & paste your license key to the edit box.";
                return false;
            }
            return true;
        }

        private string GetVersionTypeNameByLicense(int licenseType)
        {
            // The label stays empty for undefined numbers and for defined types missing from the
            // switch, such as MT_MM_FREE, and GetAppFullName then omits the bracketed suffix.
            string name = string.Empty;
            if (Enum.IsDefined(typeof(MM_LICENSE_TYPE), licenseType))
            {
                MM_LICENSE_TYPE type = (MM_LICENSE_TYPE)licenseType;
                switch (type)
                {
                    case MM_LICENSE_TYPE.MT_MM_PE_MONTHLY:
                        name = "Monthly";
                        break;
                    case MM_LICENSE_TYPE.MT_MM_PE_ANNUALLY:
                        name = "Annually";
                        break;
                    case MM_LICENSE_TYPE.MT_MM_PE_ULTIMATE:
                        name = "Ultimate";
                        break;
                    case MM_LICENSE_TYPE.MT_MM_BE_MONTHLY:
                        name = "BE Monthly";
                        break;
                    case MM_LICENSE_TYPE.MT_MM_BE_ANNUALLY:
                        name = "BE Annually";
                        break;
                    case MM_LICENSE_TYPE.MT_MM_BE_ULTIMATE:
                        name = "BE Ultimate";
                        break;
                }
            }
            return name;
        }

        private string GetAppNameByLicense(int licenseType)
        {
            // The free-edition name is the fallback for undefined numbers and for MT_MM_FREE;
            // every other defined type gets APP_NAME.
            string name = "SolreVio MovieMaker Free";
            if (Enum.IsDefined(typeof(MM_LICENSE_TYPE), licenseType))
            {
                MM_LICENSE_TYPE type = (MM_LICENSE_TYPE)licenseType;
                if (type != MM_LICENSE_TYPE.MT_MM_FREE)
                {
                    name = APP_NAME;
                }
            }

            return name;
        }

        private string GetAppFullName(int licenseType)
        {
            string appName = GetAppNameByLicense(licenseType);
            string versionNumber = GetVersionNumber();
            string versionType = GetVersionTypeNameByLicense(licenseType);
            // For version 2.5.3, an annual license gives the app name followed by " 2.5.3 -
            // (Annually)", while an undefined type gives just the free name with " 2.5.3".
            if (string.IsNullOrEmpty(versionType))
            {
                return appName + " " + versionNumber;
            }
            return appName + " " + versionNumber + " - (" + versionType + ")";
        }
    }
}
