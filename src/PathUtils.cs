using System;
using System.IO;

namespace MovieMaker.Common.Utls
{
    /// <summary>
    /// 路径, 都在用户 ApplicationData 下的 MovieMaker 文件夹中
    /// </summary>
    public static class PathUtils
    {
        /// <summary>
        /// MovieMaker 文件夹
        /// </summary>
        private static string AppDataPath
        {
            get
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify);
                return Path.Combine(appData, "MovieMaker");
            }
        }

        /// <summary>
        /// MovieMaker.PasCheck.exe 及其 .ini/.key 文件和交换文件 commandline.txt 所在的文件夹
        /// </summary>
        public static string PasCheckCachePath
        {
            get { return Path.Combine(PathUtils.AppDataPath, "PasCheck"); }
        }

        /// <summary>
        /// 免费导出次数文件
        /// </summary>
        public static string UseExportNumFilePath
        {
            get { return Path.Combine(PathUtils.AppDataPath, "UseExportNum.dat"); }
        }
    }
}
