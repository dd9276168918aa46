/*
 * Reads a stream from its current position to the end into one array, without needing Length, by
 * collecting chunks and then joining them.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DaldaVia.Data
{
    public static class StreamExtensions
    {
        public static async Task<byte[]> ReadAllBytesAsync(this Stream stream)
        {
            const int bufferSize = 16384;
            var bytesRead = 0;

            byte[] buffer = new byte[bufferSize];
            var parts = new System.Collections.Generic.List<byte[]>();

            while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) != 0)
            {
                // Each chunk is copied out at its exact size because the buffer is reused. Reads
                // of 16384 and then 3616 bytes give a 20000-byte result, and an empty stream gives
                // an empty array.
                var extract = new byte[bytesRead];
                System.Array.Copy(buffer, extract, bytesRead);
                parts.Add(extract);
            }

            var res = new byte[parts.Sum(x => x.Length)];
            var offset = 0;

            foreach (var part in parts)
            {
                System.Array.Copy(part, 0, res, offset, part.Length);
                offset += part.Length;
            }

            return res;
        }

    }
}
