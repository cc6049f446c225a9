using System;

namespace IAStorUtil.Preferences
{
    /// <summary>
    /// The system-wide preferences: which kinds of notification the clients show.
    /// </summary>
    [Serializable]
    public class SystemPreferences
    {
        public SystemPreferences()
        {
            NotifyInformation = true;
            NotifyWarning = true;
            NotifyError = true;
        }

        public bool NotifyInformation { get; set; }
        public bool NotifyWarning { get; set; }
        public bool NotifyError { get; set; }
    }
}
