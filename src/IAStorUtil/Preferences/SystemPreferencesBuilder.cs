using System;
using System.IO;
using System.Xml.Serialization;

namespace IAStorUtil.Preferences
{
    /// <summary>
    /// Reads and saves the system preferences, as XML in SystemPreferences.xml beside the
    /// executable.
    /// </summary>
    public static class SystemPreferencesBuilder
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SystemPreferences));

        private static string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SystemPreferences.xml"); }
        }

        /// <returns>The saved preferences; the defaults when none are saved or the file is unreadable.</returns>
        public static SystemPreferences Create()
        {
            try
            {
                using (FileStream stream = File.OpenRead(FilePath))
                {
                    return (SystemPreferences)Serializer.Deserialize(stream);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
            {
                return new SystemPreferences();
            }
        }

        /// <returns>false when the preferences cannot be saved.</returns>
        public static bool Write(SystemPreferences preferences)
        {
            try
            {
                using (FileStream stream = File.Create(FilePath))
                {
                    Serializer.Serialize(stream, preferences);
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
