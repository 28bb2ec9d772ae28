/*
 * Defines the two log levels and the logging interface that callers supply, with an overload that
 * carries an exception beside the message.
 */
using System;

namespace MovieMaker.LogFactory
{
    /// <summary>
    /// 日志类型
    /// </summary>
    public enum LogType
    {
        Info,
        Error,
    }
}

namespace MovieMaker.LogFactory.ITF
{
    /// <summary>
    /// 日志, 由调用方实现并传入
    /// </summary>
    public interface ILog
    {
        void Log(LogType logType, string message);

        void Log(LogType logType, string message, Exception exception);
    }
}
