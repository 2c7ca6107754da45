/*
 * Helpers that turn data into byte arrays.
 */
namespace TalraNix.UI.Helpers
{
    using System.IO;

    public static class ByteArraysHelpers
    {
        /// <summary>
        /// Reads the stream from its current position to its end.
        /// </summary>
        public static byte[] ReadToEnd(Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
