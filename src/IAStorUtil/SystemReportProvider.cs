namespace IAStorUtil
{
    public static class SystemReportProvider
    {
        /// <summary>
        /// The service assembly's version, as the project file sets it.
        /// </summary>
        public static string AssemblyVersion
        {
            get { return typeof(SystemReportProvider).Assembly.GetName().Version.ToString(); }
        }
    }
}
