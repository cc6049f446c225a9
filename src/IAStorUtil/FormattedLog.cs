/*
 * Each public writer picks a level and passes a resource key, plus any arguments, to Write. Write
 * looks up the text, formats it and hands one line to the Log given at construction.
 */
using System;
using System.Globalization;
using System.Resources;

namespace IAStorUtil
{
    /// <summary>
    /// Writes log entries whose text is looked up by key in ResourceManager and formatted with
    /// the entry's arguments.
    /// </summary>
    public class FormattedLog
    {
        private Log mLog;

        public FormattedLog(Log log)
        {
            mLog = log;
        }

        /// <summary>
        /// This must be set before either of the WriteActionError overloads or WriteActionSuccess
        /// is called, because Write uses it unchecked.
        /// </summary>
        public ResourceManager ResourceManager { get; set; }

        public void WriteActionSuccess(string key)
        {
            Write("INFO", key, new object[0]);
        }

        public void WriteActionError(string key, Exception e)
        {
            Write("ERROR", key, new object[0], e);
        }

        public void WriteActionError(string key, object[] args)
        {
            Write("ERROR", key, args);
        }

        /// <summary>
        /// This skips the resource lookup, so it works before ResourceManager is set.
        /// </summary>
        public void WriteDebugInfo(string text)
        {
            mLog.Write("DEBUG " + text);
        }

        private void Write(string level, string key, object[] args, Exception e = null)
        {
            // string.Format throws FormatException if the text holds a placeholder such as {0} but
            // args is empty. It throws ArgumentNullException if GetString finds no text for the
            // key.
            string text = string.Format(CultureInfo.InvariantCulture, ResourceManager.GetString(key), args);
            // For example, "ERROR DM_x text" is followed by a space and the exception's ToString
            // when one is given; Log adds the time.
            mLog.Write(level + " " + key + " " + text + (e == null ? "" : " " + e));
        }
    }
}
