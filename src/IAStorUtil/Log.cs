using System;
using System.Globalization;

namespace IAStorUtil
{
    /// <summary>
    /// The service's log: each entry is one line, with the time, on standard output.
    /// </summary>
    public class Log
    {
        private static readonly Log instance = new Log();
        private readonly object mLock = new object();

        private Log()
        {
        }

        public static Log Instance
        {
            get { return instance; }
        }

        public void Write(string text)
        {
            lock (mLock)
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, text));
            }
        }
    }
}
