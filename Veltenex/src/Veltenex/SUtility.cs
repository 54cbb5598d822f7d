/*
 * Turns object graphs into bytes and back with BinaryFormatter, using either an in-memory buffer
 * or a caller's file stream, and turns sizes into text. Each call builds its own formatter and
 * sets its filter level to Low, so calls share no formatter state. Output from Serialze(object)
 * can be fed to DeSerialize(byte[]).
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Veltenex
{
    public static class SUtility
    {
        public static byte[] Serialze(object obj)
        {
            MemoryStream Stream = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            bf.FilterLevel =System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
            bf.Serialize(Stream, obj);

            // ToArray copies the whole buffer, whatever position the stream was left at after
            // writing.
            return Stream.ToArray();
        }

     /// <summary>
     /// Writes at the stream's current position and does not close the stream, so the caller still
     /// owns it.
     /// </summary>
     public static void Serialze(object obj, System.IO.FileStream Stream)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.FilterLevel =System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
            bf.Serialize(Stream, obj);
        }

        public static object DeSerialize(byte[] buf)
        {
            MemoryStream Stream = new MemoryStream(buf);
            BinaryFormatter bf = new BinaryFormatter();
            bf.FilterLevel =System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
            return bf.Deserialize(Stream);
        }

        public static object DeSerialize(System.IO.FileStream Stream)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.FilterLevel =System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
            return bf.Deserialize(Stream);
        }

        public static string HumanReadableSize(ulong Size)
        {
            // Gives plain decimal digits with no unit, e.g. 1024 gives "1024".
            return Size.ToString();
        }
        public static string HumanReadableSize(int Size)
        {
            return Size.ToString();
        }
    }
}
