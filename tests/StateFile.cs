using System;
using System.IO;
using System.Xml.Serialization;
using Middleware;

namespace IAStorDataMgrSvc.Tests
{
    /// <summary>
    /// A state file for the middleware stand-in, named by IASTOR_STATE while the test runs.
    /// </summary>
    sealed class StateFile : IDisposable
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(StorageState));

        public StateFile(StorageState state)
        {
            Path = System.IO.Path.GetTempFileName();
            Write(state);
            Environment.SetEnvironmentVariable("IASTOR_STATE", Path);
        }

        public string Path { get; private set; }

        /// <summary>The lines that the stand-in's actions wrote.</summary>
        public string[] Journal
        {
            get { return File.Exists(Path + ".actions") ? File.ReadAllLines(Path + ".actions") : new string[0]; }
        }

        /// <summary>The sample state that the service starts on.</summary>
        public static StorageState Sample()
        {
            using (FileStream stream = File.OpenRead(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "storage.xml")))
            {
                return (StorageState)Serializer.Deserialize(stream);
            }
        }

        /// <summary>Replaces the state at once, so no reader sees it half written.</summary>
        public void Write(StorageState state)
        {
            using (FileStream stream = File.Create(Path + ".new"))
            {
                Serializer.Serialize(stream, state);
            }
            File.Replace(Path + ".new", Path, null);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("IASTOR_STATE", null);
            File.Delete(Path);
            File.Delete(Path + ".actions");
        }
    }
}
