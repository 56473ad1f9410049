/*
 * Copies from the source's current position in 4096-byte chunks until Read returns zero, writing
 * only the bytes actually read; neither stream is rewound or closed.
 */
using System.IO;

namespace MSOffice
{
    /// <summary>
    /// ストリーム管理クラスです。
    /// </summary>
    class StreamController
    {
        public static void CopyStream(Stream source, Stream target)
        {
            byte[] buffer = new byte[4096];

            int size = 0;
            while ((size = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                target.Write(buffer, 0, size);
            }
        }
    }
}
