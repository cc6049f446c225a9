// Stand-in for the middleware layer over the RAID driver (a device, not rebuilt here): the state
// CRCs are taken over the state file, and an action changes no state: it checks that each device
// handle it names is in the state file and appends a line to the journal beside it (the state
// file's path plus ".actions").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Hashing;
using System.Linq;

namespace Middleware
{
    public static class Isdi
    {
        // Clients' actions arrive on several threads; their journal lines are appended one at a time.
        private static readonly object JournalLock = new object();

        public static uint getSataStateCrc()
        {
            return StateCrc();
        }

        public static uint getRaidStateCrc()
        {
            return StateCrc();
        }

        public static IsdiError applyAction(ActionType actionType, uint handle)
        {
            return Apply(actionType, "handle=" + handle, handle);
        }

        public static IsdiError applyAction(ref NvcModeActionParams p)
        {
            return Apply(p.actionType, Describe(p), p.deviceHandle);
        }

        public static IsdiError applyAction(ref VolumeActionCreateModify p)
        {
            List<uint> handles = new List<uint> { p.handle, p.sourceHandle, p.cngMaster };
            if (p.diskHandles != null)
                handles.AddRange(p.diskHandles);
            return Apply(p.actionType, Describe(p), handles.ToArray());
        }

        public static IsdiError applyAction(ref VolumeActionVerify p)
        {
            return Apply(p.actionType, Describe(p), p.handle);
        }

        public static IsdiError applyAction(ref VolumeActionRebuild p)
        {
            return Apply(p.actionType, Describe(p), p.handle, p.diskHandle);
        }

        public static IsdiError applyAction(ref DiskActionUnlock p)
        {
            return Apply(p.actionType, Describe(p), p.handle);
        }

        public static IsdiError applyAction(ref VolumeActionCachePolicy p)
        {
            return Apply(p.actionType, Describe(p), p.handle);
        }

        public static IsdiError applyAction(ref VolumeActionCoalescerPolicy p)
        {
            return Apply(p.actionType, Describe(p), p.handle);
        }

        public static IsdiError applyAction(ref SystemActionSetVolCacheSize p)
        {
            return Apply(p.actionType, Describe(p), p.handle);
        }

        private static uint StateCrc()
        {
            try
            {
                return Crc32.HashToUInt32(File.ReadAllBytes(StateStore.StatePath));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return 0;
            }
        }

        private static IsdiError Apply(ActionType actionType, string parameters, params uint[] handles)
        {
            StateStore store = new StateStore();
            store.Load();
            IsdiError error = handles.All(handle => handle == 0 || store.DeviceList.ContainsKey(handle))
                ? IsdiError.None : IsdiError.InvalidHandle;

            lock (JournalLock)
            {
                File.AppendAllText(StateStore.StatePath + ".actions",
                    string.Format(CultureInfo.InvariantCulture, "{0} {1} -> {2}{3}",
                        actionType, parameters, error, Environment.NewLine));
            }
            return error;
        }

        /// <summary>Each field of a parameter structure but its action type, as name=value.</summary>
        private static string Describe(object parameters)
        {
            return string.Join(" ", parameters.GetType().GetFields()
                .Where(field => field.Name != "actionType")
                .Select(field => field.Name + "=" + Text(field.GetValue(parameters))));
        }

        private static string Text(object value)
        {
            IEnumerable list = value as IEnumerable;
            if (list != null && !(value is string))
                return string.Join(",", list.Cast<object>());
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
