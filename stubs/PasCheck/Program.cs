// Stand-in for MovieMaker.PasCheck.exe, the maker's licence client, and for the licence server
// behind it, which can't be had here. It always refuses: no argument, setting, date or file makes
// it grant an activation. Like the client, it answers in commandline.txt beside itself, one
// FTPUtl-encrypted line each.
using System;
using System.IO;
using System.Linq;
using MovieMaker.Common.Utls;
using MovieMaker.Permission;

namespace MovieMaker.PasCheck
{
    /// <summary>
    /// 授权客户端的替身, 总是拒绝
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string[] lines;
            if (args.Length == 0)
            {
                // 注册状态: 没有激活信息
                lines = new[]
                {
                    "result:" + (int)ERROR_CODE_ENUM.ERROR_FAILED_TO_GET_LICENSE_KEY_INFO,
                    "activationCode:", "curretnDate:", "licenseCode:", "machineCode:",
                    "product:", "usableDate:", "versionIndex:", "versionNumber:",
                };
            }
            else if (args.Length == 1)
            {
                // 启动时在线检查
                lines = new[] { "activeResult:" + (int)ERROR_CODE_ENUM.ERROR_LICENSE_VERIFY_FAILURE };
            }
            else if (args.Length == 2)
            {
                // 离线激活的请求码: 授权码, 版本码和本机名
                string request = string.Join("|", FTPUtl.DesDecrypt(args[0]), FTPUtl.DesDecrypt(args[1]), Environment.MachineName);
                lines = new[] { "activeResult:" + FTPUtl.DesEncrypt(request) };
            }
            else if (args.Length == 3)
            {
                // 在线激活
                lines = new[] { "activeResult:" + (int)ERROR_CODE_ENUM.ERROR_INVALID_LICENSE_CODE };
            }
            else if (args.Length == 4 && args[3] == "offlineActivate")
            {
                // 离线激活
                lines = new[] { "activeResult:" + (int)ERROR_CODE_ENUM.ERROR_ACTIVATION_CODE_INVALID };
            }
            else
            {
                lines = new[] { "activeResult:" + (int)ERROR_CODE_ENUM.ERROR_INVALID_PARAM };
            }

            File.WriteAllLines(Path.Combine(AppContext.BaseDirectory, "commandline.txt"), lines.Select(FTPUtl.DesEncrypt));
        }
    }
}
