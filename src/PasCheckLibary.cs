/*
 * Declares the result codes and license kinds that the registration logic compares against. It
 * also declares P/Invoke entry points into the native library PasCheck.dll for online activation,
 * offline activation, reading activation details and producing an encrypted license request.
 * Strings cross the boundary as null-terminated ANSI pointers (LPStr) under the cdecl calling
 * convention. The native side fills ActivateInfo through a ref parameter, so its field order and
 * types must match the native structure.
 */
using System.Runtime.InteropServices;

namespace MovieMaker.Permission
{
    /// <summary>
    /// Codes fall into ranges: 0 to 9 for local and network problems, 100 to 107 for license and
    /// upgrade checks, 170 for unbinding, 200 to 700 for request, crypto and server failures, 900
    /// to 902 for configuration and decoding failures, and -1 for unknown. ProductRegisterCommand
    /// casts these members to int and compares them with parsed numbers, so renumbering one changes
    /// which message a user sees.
    /// </summary>
    public enum ERROR_CODE_ENUM
    {
        ERROR_NO = 0,                        // 操作成功                 
        ERROR_INVALID_LICENSE_CODE = 1,      // 激活失败，无效用户码     
        ERROR_NETWORK_NOT_AVAILABLE = 2,     // 联网失败
        ERROR_SERVER_NOT_RESPONDING = 3,     // 服务器无响应
        ERROR_HTTP_DATA = 4,                 // POST数据失败
        ERROR_ACTIVATION_CODE_INVALID = 5,   // 激活码无效		                      
        ERROR_LOAD_CONFIG = 6,               // 读取INI文件失败          
        ERROR_CONFIG_INVALID = 7,            // INI文件中无效的密钥Key值 
        ERROR_QUERY_MACHINECODE = 8,         // 查询机器码失败	
        ERROR_PRODUCT_OUT_OF_DATE = 9,         // 产品已超过试用期  

        ERROR_LICENSE_VERIFY_FAILURE = 100,    // license 验证失败		                        
        ERROR_LICENSE_DISABLED = 101,          // 激活码被冻结		          
        ERROR_LICENSE_OUT_OF_DATE = 102,       // 激活码超过有效期		
        ERROR_LICENSE_OUT_OF_BIND = 103,       // 激活码已被其他机器激活

        ERROR_INVALID_VERSION_CODE = 104,      // 无效的升级型号                
        ERROR_INVALID_UPGRADING_TYPE = 105,    // 无效的升级类型               
        ERROR_LICENSE_NEED_UPGRADING = 106,    // 授权码已过升级服务期  
        ERROR_PRODUCT_VERSION_TOO_OLD = 107,   // 产品版本过旧，需要先下载最新版本		 

        ERROR_ACTIVATION_STATE_UNBIND = 170,   // 激活状态解绑命令下发成功		                

        ERROR_INVALID_PARAM = 200,           // 无效的参数请求
        ERROR_FAILED_TO_ENCRYPT_DATA = 600,  // 数据加密失败
        ERROR_FAILED_TO_DENCRYPT_DATA = 601, // 数据解密失败
        ERROR_SERVER_ERROR = 700,            // 服务器内部错误

        ERROR_FAILED_TO_LOAD_KEY_FILE_INFO = 900, // 获取配置文件信息失败
        ERROR_FAILED_TO_GET_LICENSE_KEY_INFO = 901, // 获取激活信息失败
        ERROR_FAILED_TO_DECODE_ENCRYPTED_JSON = 902, // 解析信息失败

        ERROR_UNKNOWN = -1,                   //未知错误   
    }

    public static class PasCheckLibary
    {
        const string DLL_Name = "PasCheck.dll";

        /// <summary>
        /// Both strings are marshaled as LPStr, so characters outside the current ANSI code page do
        /// not pass through unchanged. The type argument is sent as a plain int.
        /// </summary>
        [DllImport(DLL_Name, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "activeV2")]
        public static extern int activeV2([In][MarshalAs(UnmanagedType.LPStr)]
            string licenseCode, [In][MarshalAs(UnmanagedType.LPStr)]
            string versionCode, int type);

        /// <summary>
        /// The struct is passed by reference so the native side can write its string pointers back
        /// into the managed fields.
        /// </summary>
        [DllImport(DLL_Name, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "getActivateInfo")]
        public static extern int getActivateInfo(ref ActivateInfo info);

        [DllImport(DLL_Name, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "activeOfflineV2")]
        public static extern int activeOfflineV2([In][MarshalAs(UnmanagedType.LPStr)]
            string licenseCode, [In][MarshalAs(UnmanagedType.LPStr)]
            string encryptedData, int type);

        /// <summary>
        /// The returned LPStr pointer is converted back into a managed string by the marshaler.
        /// </summary>
        [DllImport(DLL_Name, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl, EntryPoint = "getEncryptedLicenseInformation")]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string getEncryptedLicenseInformation([In][MarshalAs(UnmanagedType.LPStr)]
            string licenseCode, [In][MarshalAs(UnmanagedType.LPStr)]
            string versionCode);
    }

    /// <summary>
    /// Every field is an LPStr pointer in this exact order; reordering or adding fields would shift
    /// what getActivateInfo writes into each one. ProductRegisterCommand also fills this struct by
    /// hand from helper output and leaves the fields null when no data arrives.
    /// </summary>
    public struct ActivateInfo
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string activationCode;
        [MarshalAs(UnmanagedType.LPStr)]
        public string curretnDate;
        [MarshalAs(UnmanagedType.LPStr)]
        public string licenseCode;
        [MarshalAs(UnmanagedType.LPStr)]
        public string machineCode;
        [MarshalAs(UnmanagedType.LPStr)]
        public string product;
        [MarshalAs(UnmanagedType.LPStr)]
        public string usableDate;
        [MarshalAs(UnmanagedType.LPStr)]
        public string versionIndex;
        [MarshalAs(UnmanagedType.LPStr)]
        public string versionNumber;
    }

    /// <summary>
    /// The numeric value comes from the versionIndex text of activation info.
    /// ProductRegisterCommand treats 0 as unregistered, 1 to 7 as registered, and 3 and 6 as
    /// ultimate editions.
    /// </summary>
    public enum MM_LICENSE_TYPE
    {
        MT_MM_FREE = 0,                //试用版
        MT_MM_PE_MONTHLY = 1,          //月授权码
        MT_MM_PE_ANNUALLY = 2,         //年授权码
        MT_MM_PE_ULTIMATE = 3,         //年终极版授权码
        MT_MM_BE_MONTHLY = 4,          //商业版月授权码
        MT_MM_BE_ANNUALLY = 5,         //商业版年授权码
        MT_MM_BE_ULTIMATE = 6,         //商业版年终极版授权码
        MT_MM_PE_HALFYEAR = 7,          //半年授权码
    }
}
