using System;
using System.IO;
using System.Text;

namespace BrineLin
{
    /// <summary>
    /// 日志：运行日志和操作日志，按天写入程序目录下的Log文件夹
    /// </summary>
    public class LogClass
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        public enum OperationType
        {
            NORMAL,
            info,
            View,
            SET,
            MODIFY,
            MOD = MODIFY,
            修改 = MODIFY,
            编辑,
            格式或布局,
            点击按钮,
            执行操作,
            SetEvent,
            LC_LOG_E_EVENT_EDITING,
            ProjectOperate
        }

        private static readonly object locker = new object();

        /// <summary>
        /// 记录一条操作：类型、位置、内容
        /// </summary>
        public static void AddLog(OperationType type, string position, string content)
        {
            Write("operate", "[" + type + "] " + position + " " + content);
        }

        /// <summary>
        /// 记录运行信息或异常
        /// </summary>
        public static void RuningLog(string message)
        {
            Write("run", message);
        }

        private static void Write(string kind, string message)
        {
            try
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                Directory.CreateDirectory(dir);
                string file = Path.Combine(dir, kind + DateTime.Now.ToString("yyyyMMdd") + ".txt");
                lock (locker)
                {
                    File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + "\r\n", Encoding.UTF8);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
