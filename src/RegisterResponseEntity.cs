/*
 * Holds one registration status as plain settable properties, with dates and codes as strings, for
 * IsRegister to fill through its out parameter.
 */
namespace MovieMaker.Models.OperationFlow
{
    /// <summary>
    /// 注册信息
    /// </summary>
    public class RegisterResponseEntity
    {
        public string LicenseCode { get; set; }

        public string UsableDate { get; set; }

        public string CurretnDate { get; set; }

        public int LicenseType { get; set; }

        public string VersionInfo { get; set; }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        public bool IsUltimate { get; set; }

        public bool IsRegister { get; set; }
    }
}
