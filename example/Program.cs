/*
 * Parses a licence key, activation code, frame count and frame rate from the command line. It then
 * builds the trial rule, the length rule and the registration command with a console logger, and
 * prints each result in turn: trial status, length limit, registration state, start-up check,
 * online activation, offline request code, then offline activation. A call's arguments are
 * evaluated before WriteLine prints, so any log lines a call writes appear, indented, just above
 * that call's result line.
 */
using System;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;
using MovieMaker.Models.OperationFlow;

namespace MovieMaker.Permission.Example
{
    /// <summary>
    /// 示例: 像视频编辑器那样创建规则和注册类, 并打印结果
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly four arguments are needed; any other count prints the usage line and exits
            // with code 1.
            if (args.Length != 4)
            {
                Console.WriteLine("usage: <licenseKey> <activationCode> <totalFrames> <fps>");
                return 1;
            }

            string licenseKey = args[0];
            string activationCode = args[1];
            // Neither number has a fallback, so a non-numeric value throws here; the rate uses the
            // invariant culture so "29.97" reads with a dot on any locale.
            long totalFrames = long.Parse(args[2]);
            double fps = double.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture);

            IFreeRule freeRule = new FreeRuleImpl(null);
            IBuyRule buyRule = new BuyRuleImpl();
            IRegister register = new ProductRegisterCommand(new ConsoleLog());
            RegisterResponseEntity entity;
            string message;

            Console.WriteLine("trial still free: {0}", freeRule.LimitFreeNum());
            Console.WriteLine("export of {0} frames at {1} fps over the length limit: {2}", totalFrames, fps, buyRule.LimitTotalTimeRule(totalFrames, fps));
            // IsRegister fills entity through its out parameter, and the next line reads entity,
            // so this call must come first.
            bool isRegister = register.IsRegister(out entity);
            Console.WriteLine("registered: {0}, product: {1}, version: {2}, license: '{3}', edition: {4}", isRegister, entity.ProductName, entity.VersionInfo, entity.LicenseCode, register.Get_mt_edition());
            Console.WriteLine("start-up check: {0} '{1}'", register.CheckingOnline(out message), message);
            Console.WriteLine("online activation: {0} '{1}'", register.Activate(licenseKey, out message), message);
            Console.WriteLine("offline request code: {0}", register.GetEncryptedLicenseInformation(licenseKey));
            Console.WriteLine("offline activation: {0} '{1}'", register.ActiveOffline(licenseKey, activationCode, out message), message);

            return 0;
        }

        /// <summary>
        /// 控制台日志
        /// </summary>
        private class ConsoleLog : ILog
        {
            /// <summary>
            /// Each entry is indented by two spaces so library log lines stand apart from the
            /// result lines.
            /// </summary>
            public void Log(LogType logType, string message)
            {
                Console.WriteLine("  [{0}] {1}", logType, message);
            }

            public void Log(LogType logType, string message, Exception exception)
            {
                Console.WriteLine("  [{0}] {1} {2}", logType, message, exception.Message);
            }
        }
    }
}
