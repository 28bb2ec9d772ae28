/*
 * Tracks how many free exports have been used and keeps the count in the file at
 * PathUtils.UseExportNumFilePath, whose content goes through FTPUtl.DesEncrypt and
 * FTPUtl.DesDecrypt. The constructor loads the count once. LimitExportFreeNum raises the count,
 * writes it back and reports whether it is still under the limit of 3, while LimitFreeNum only
 * reports and changes nothing. A missing file, a read exception or a file whose only attribute is
 * ReadOnly makes the loaded count 3, which reports as outside the free range.
 */
using System;
using System.IO;
using MovieMaker.Common.Utls;
using MovieMaker.Infrastructure.Interfaces;

namespace MovieMaker.Permission
{
    public class FreeRuleImpl : IFreeRule
    {
        /// <summary>
        /// 免费试用次数
        /// </summary>
        private const int LIMIT_FREE_NUM = 3;

        /// <summary>
        /// 当前已经使用的免费次数
        /// </summary>
        private int _UseFreeNum;

        /// <summary>
        /// 免费试用文件
        /// </summary>
        private string _FreeNumFile;

        private ISecurityRole _SecurityRole = null;

        public FreeRuleImpl(ISecurityRole securityRole)
        {
            _SecurityRole = securityRole;
            _FreeNumFile = PathUtils.UseExportNumFilePath;
            // The count is read only here; later calls work on this in-memory value and only push
            // it out to the file.
            _UseFreeNum = this.ReadFile();
        }

        #region IFreeRule Members

        /// <summary>
        /// 导出视频免费验证限制
        /// </summary>
        /// <returns>True: Limit User Use Export Function
        /// False: User Has Right To Use Export Function</returns>
        public bool LimitExportFreeNum()
        {
            // The count stops rising at 4: a stored 3 becomes 4, and a stored 4 stays 4. Starting
            // from 0, the first call gives 1 and true, the second gives 2 and true, and the third
            // gives 3 and false.
            if (_UseFreeNum <= FreeRuleImpl.LIMIT_FREE_NUM)
            {
                _UseFreeNum++;
            }

            this.WriterFile();
            return this.IsWithInFreeNum(_UseFreeNum);
        }

        /// <summary>
        /// 限制免费，步骤 没有其限制
        /// </summary>
        /// <returns></returns>
        public bool LimitFreeNum()
        {
            return (this.IsWithInFreeNum(_UseFreeNum));
        }

        #endregion

        #region 私有函数区

        /// <summary>
        /// 判断是否在免费的范围内(范围是:[0..LIMIT_FREE_NUM))
        /// </summary>
        /// <param name="currentNum"></param>
        /// <returns>true: 在免费范围内 false: 不在免费范围内</returns>
        private bool IsWithInFreeNum(int currentNum)
        {
            return (currentNum < FreeRuleImpl.LIMIT_FREE_NUM);
        }

        private int ReadFile()
        {
            //can't read from the file,consider it to the maximum usage 
            int freeNum = FreeRuleImpl.LIMIT_FREE_NUM;

            // Without a file, freeNum stays at 3, so an instance with no count file starts outside
            // the free range.
            if (File.Exists(_FreeNumFile))
            {
                try
                {
                    string text = File.ReadAllText(_FreeNumFile);
                    string numString = FTPUtl.DesDecrypt(text);
                    int num;
                    if (!string.IsNullOrEmpty(numString) && int.TryParse(numString, out num))
                    {
                        freeNum = num;
                    }
                }
                catch (Exception exception)
                {
                    Console.Write("reader " + _FreeNumFile + " fail." + exception.Message);
                }
                try
                {
                    //check readOnly
                    if (new FileInfo(_FreeNumFile).Attributes == FileAttributes.ReadOnly)
                    {
                        freeNum = FreeRuleImpl.LIMIT_FREE_NUM;
                    }
                }
                catch (Exception exception)
                {
                    Console.Write("reader " + _FreeNumFile + " fail." + exception.Message);
                    freeNum = FreeRuleImpl.LIMIT_FREE_NUM;
                }
            }
            return freeNum;
        }

        private void WriterFile()
        {
            if (_UseFreeNum <= (FreeRuleImpl.LIMIT_FREE_NUM + 1))
            {
                try
                {
                    var content = string.Format("{0}", _UseFreeNum);
                    string result = FTPUtl.DesEncrypt(content);
                    // The file is only overwritten, never created, so without an existing file the
                    // raised count lives only in this instance's memory.
                    if (File.Exists(_FreeNumFile))
                    {
                        File.WriteAllText(_FreeNumFile, result);
                    }
                }
                catch (Exception exception)
                {
                    Console.WriteLine("writer " + _FreeNumFile + " fail." + exception.Message);
                    // A failed write pins the in-memory count at 3, which IsWithInFreeNum reports
                    // as outside the free range.
                    _UseFreeNum = FreeRuleImpl.LIMIT_FREE_NUM;
                }
            }
        }

        #endregion
    }
}
