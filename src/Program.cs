using System;
using IAStorUtil;

namespace IAStorDataMgr
{
    /// <summary>
    /// Starts the service; Enter or the end of input stops it.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (Manager manager = new Manager(new FormattedLog(Log.Instance)))
            {
                manager.Start();
                Console.ReadLine();
                manager.Stop();
            }
        }
    }
}
