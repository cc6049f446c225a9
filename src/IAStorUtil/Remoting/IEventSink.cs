namespace IAStorUtil.Remoting
{
    /// <summary>
    /// A client's callback, registered with IServer.Register.
    /// </summary>
    public interface IEventSink
    {
        void StorageDataChanged(SystemData data);
        void UserSettingsChanged(string user);
    }
}
