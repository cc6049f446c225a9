using System;
using IAStorCommon;

namespace IAStorUtil.StorageAction
{
    /// <summary>
    /// A storage action that a client asks the service to apply; it travels by value and comes
    /// back with its Error set.
    /// </summary>
    [Serializable]
    public abstract class BaseAction
    {
        public SdiError Error { get; set; }
    }

    /// <summary>
    /// An action on one device, named by its handle.
    /// </summary>
    [Serializable]
    public abstract class HandleAction : BaseAction
    {
        public uint Handle { get; set; }
    }

    public interface IStorageAction
    {
        bool ApplyAction(BaseAction action);
    }
}
