/*
 * Clients read the data model and preferences, send actions and setting changes, ping the service,
 * and subscribe their sinks through this contract.
 */
using System.Runtime.Remoting;
using IAStorUtil.Preferences;
using IAStorUtil.StorageAction;

namespace IAStorUtil.Remoting
{
    /// <summary>
    /// What the service publishes to its clients over remoting.
    /// </summary>
    public interface IServer
    {
        SystemData DataModel { get; }
        SystemPreferences Preferences { get; }
        bool OnSystemPreferencesChange(SystemPreferences preferences);
        bool ApplyAction(ref BaseAction action);
        bool OnUserSettingsChange(string user);
        bool Ping();
        /// <summary>
        /// The ObjRef names the client's IEventSink, which the channel admits only at its Full
        /// filter level.
        /// </summary>
        bool Register(ObjRef obj);
        bool Unregister(ObjRef obj);
    }
}
