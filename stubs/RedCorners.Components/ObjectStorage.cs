// Stand-in for RedCorners.Components.ObjectStorage<T> (package not served here): keeps one object
// of type T in an XML file in the app's data folder.
using System;
using System.IO;
using System.Xml.Serialization;

namespace RedCorners.Components
{
    public class ObjectStorage<T> where T : new()
    {
        readonly string path = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            typeof(T).FullName + ".xml");

        public T Data { get; set; }

        public ObjectStorage()
        {
            if (!File.Exists(path))
            {
                Data = new T();
                return;
            }
            using (var stream = File.OpenRead(path))
                Data = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        public void Save()
        {
            using (var stream = File.Create(path))
                new XmlSerializer(typeof(T)).Serialize(stream, Data);
        }
    }
}
