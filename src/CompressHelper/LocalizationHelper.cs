using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;

namespace CompressHelper
{
    /// <summary>
    /// Stores an object in a file as its binary serialisation, compressed; reads it back.
    /// </summary>
    public static class LocalizationHelper
    {
        /// <summary>
        /// 序列化并压缩保存到文件
        /// </summary>
        public static void Write(object obj, string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            using (GZipStream zip = new GZipStream(fs, CompressionMode.Compress))
            {
                new BinaryFormatter().Serialize(zip, obj);
            }
        }

        /// <summary>
        /// 从文件解压并反序列化
        /// </summary>
        public static object Read(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            using (GZipStream zip = new GZipStream(fs, CompressionMode.Decompress))
            {
                return new BinaryFormatter().Deserialize(zip);
            }
        }
    }
}
