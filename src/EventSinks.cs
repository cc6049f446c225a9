using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using IAStorUtil.Remoting;

namespace IAStorDataMgr
{
    // This enumarable class is used as a list of IEventSinks whos elements are
    // delegates to the actual ClientAppGUIs. Provides iterators to access all
    // the currently known IEventSinks. Enumeration on this class handles the
    // need to lock the underlying list before iterating over the delegates.
    class EventSinks : IEnumerable<IEventSink>
    {
        /// <summary>
        /// Checks for the existance of a given client object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>
        /// true if the client is already registered,
        /// false otherwise
        /// </returns>
        public Boolean Contains(ObjRef obj)
        {
            // Reads the map without taking the lock, so it is only consistent when the caller
            // already holds the lock on mSinks, as Add does. A null ObjRef is never registered.
            return obj != null && mObjToClient.ContainsKey(obj.URI);
        }

        /// <summary>
        /// Adds a new client object that can be used to invoke remote methods
        /// on this object
        /// </summary>
        /// <param name="obj">client from which to obtain an EventSink</param>
        /// <returns></returns>
        public Boolean Add(ObjRef obj)
        {
            // Contains, UnMarshall and the slot search must run as one step under the lock, or two
            // callers could add the same URI or fill the same empty slot.
            lock (mSinks)
            {
                // check if this sink already exists
                if (Contains(obj))
                {
                    // A client that is already registered counts as success, so registering twice
                    // leaves one entry.
                    return true;
                }

                // convert the ObjRef to a callable object
                IEventSink sink = UnMarshall(obj);

                // check that the conversion worked
                if (sink == null)
                {
                    // A null ObjRef, or one that fails to unmarshal or is not an IEventSink, is
                    // not registered and leaves both collections unchanged.
                    return false;
                }

                // find the first open spot
                for (int i = 0; i < mSinks.Count; i++)
                {
                    // Removal sets a slot to null instead of shrinking the list, so the indices
                    // stored in mObjToClient stay valid. Nulls are reused here first.
                    if (mSinks[i] == null)
                    {
                        mSinks[i] = sink;
                        mObjToClient[obj.URI] = i;
                        return true;
                    }
                }

                // none found, add it to the end
                mObjToClient[obj.URI] = mSinks.Count;
                mSinks.Add(sink);
                return true;
            }
        }

        /// <summary>
        /// Removes a previously registered client.  Cannot be called
        /// within a lock(); the lock is specified on the mSinks
        /// variable
        /// </summary>
        /// <param name="obj"></param>
        public Boolean Remove(ObjRef obj)
        {
            lock (mSinks)
            {
                int client;
                if (mObjToClient.TryGetValue(obj.URI, out client))
                {
                    mObjToClient.Remove(obj.URI);
                    // The slot is cleared rather than removed, so every other client's stored
                    // index still points at its own sink.
                    mSinks[client] = null;

                    return true;
                }
            }

            // Reached when the URI was never registered or was already removed.
            return false;
        }

        /// <summary>
        /// Removes a previously registered client.  Cannot be called
        /// within a lock(); the lock is specified on the mSinks
        /// variable
        /// </summary>
        /// <param name="sink"></param>
        public void Remove(IEventSink sink)
        {
            lock (mSinks)
            {
                int i = 0;
                for (; i < mSinks.Count; i++)
                {
                    if (mSinks[i] == sink)
                    {
                        break;
                    }
                }

                // If i equals Count, the sink was not found and nothing changes.
                if (i < mSinks.Count)
                {
                    mSinks[i] = null;

                    foreach (KeyValuePair<string, int> pair in mObjToClient)
                    {
                        if (pair.Value == i)
                        {
                            // The break is needed: changing a Dictionary while a foreach runs over
                            // it makes the next MoveNext throw. Each index belongs to only one
                            // URI, so stopping at the first match is enough.
                            mObjToClient.Remove(pair.Key);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the marshalled ObjRef into a callable object.  Note this
        /// creates a network bound EventSink object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private static IEventSink UnMarshall(ObjRef obj)
        {
            IEventSink sink = null;

            try
            {
                if (obj != null)
                {
                    // Unmarshalling creates a proxy bound to the network. The "as" cast gives null
                    // when the object is not an IEventSink.
                    sink = RemotingServices.Unmarshal(obj) as IEventSink;
                }
            }
            catch (ArgumentException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }

            // Null here means the ObjRef was null, could not be unmarshalled, or did not implement
            // IEventSink.
            return sink;
        }

        /// <summary>
        /// Enumeration based upon delegates in the mSinks list.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<IEventSink> GetEnumerator()
        {
            // This is an iterator, so the lock is taken on the first MoveNext and released only
            // when the enumeration ends or is disposed. Adding or removing sinks from inside the
            // loop body on another thread will block until then.
            lock (mSinks)
            {
                foreach (IEventSink sink in mSinks)
                {
                    // Skips slots left empty by Remove.
                    if (sink != null)
                    {
                        yield return sink;
                    }
                }
            }
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Private members
        /// Maintains a list of valid client IEventSink's
        /// </summary>
        List<IEventSink> mSinks = new List<IEventSink>();
        /// <summary>
        /// Maps an ObjRef URI to its index in mSinks. Every entry points at a slot that is not
        /// null.
        /// </summary>
        Dictionary<String, int> mObjToClient = new Dictionary<String, int>();
    }
}
