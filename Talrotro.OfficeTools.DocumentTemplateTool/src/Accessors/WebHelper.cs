/*
 * Reads a whole response body into a byte array of exactly the body's length, whether or not the
 * length is known in advance.
 */
using System.Net;
using System.IO;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    public class WebHelper
    {
        public static byte[] LoadBinaryPayloadFrom(string url)
        {
            return LoadBinaryPayloadFrom(WebRequest.Create(url).GetResponse());
        }

        public static byte[] LoadBinaryPayloadFrom(WebResponse response)
        {
            // ContentLength is -1 when unknown, and 0 also falls back here. In both cases the
            // buffer starts at 4096 bytes.
            var bytesToRead = response.ContentLength > 0 ? (int)response.ContentLength : 4096;
            var bytes = new byte[bytesToRead];
            var totalBytesRead = 0;
            using (var responseStream = response.GetResponseStream())
            {
                int bytesRead = 0;
                while ((bytesRead = responseStream.Read(bytes, totalBytesRead, (bytes.Length - totalBytesRead))) > 0)
                {
                    totalBytesRead += bytesRead;

                    // A full buffer is ambiguous, so one extra byte is read to tell the end of the
                    // data from more data. With a 4096-byte buffer and a 5000-byte body, byte 4097
                    // triggers a resize to 8192 and reading continues.
                    if (totalBytesRead == bytes.Length)
                    {
                        var otherByte = responseStream.ReadByte();
                        if (otherByte == -1)
                        {
                            break;
                        }

                        totalBytesRead++;
                        System.Array.Resize(ref bytes, bytes.Length * 2);
                        bytes[totalBytesRead - 1] = (byte)otherByte;
                    }
                }
            }

            // The buffer is trimmed to the bytes actually read. In the example above it shrinks to
            // 5000, and an empty body gives an empty array.
            if (totalBytesRead < bytes.Length)
            {
                System.Array.Resize(ref bytes, totalBytesRead);
            }

            return bytes;
        }
    }
}
