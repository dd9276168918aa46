namespace DaldaVia.Data
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Threading.Tasks;

  /// <summary>
  /// Extensions for streams.
  /// </summary>
  public static class StreamExtensions
  {
    /// <summary>
    /// Asynchronously reads the bytes from the current stream and writes them to a byte array.
    /// </summary>
    /// <param name="stream">Equals the stream to read from.</param>
    /// <returns>Returns a task returning a byte array.</returns>
    public static async Task<byte[]> ReadAllBytesAsync(this Stream stream)
    {
      // Reads go into a 16 KB buffer; each chunk is copied out, because the buffer is reused on
      // the next read.
      int capacity = 16384;
      int bytes = 0;
      byte[] buffer = new byte[capacity];

      List<byte[]> parts = new List<byte[]>();

      // ReadAsync returning 0 marks the end of the stream; an empty stream gives an empty array.
      while ((bytes = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) != 0)
      {
        byte[] currentBuffer = new byte[bytes];

        Array.Copy(buffer, currentBuffer, bytes);

        parts.Add(currentBuffer);
      }

      // Combine buffers.
      var result = new byte[parts.Sum(x => x.Length)];
      int offset = 0;
      foreach (byte[] buf in parts)
      {
        Array.Copy(buf, 0, result, offset, buf.Length);
        offset += buf.Length;
      }

      return result;
    }
  }
}
