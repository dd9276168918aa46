/*
 * Reads a 40,000-byte memory stream through the callback-based async reader and compares the bytes
 * it hands over with the source.
 */
using System.IO;
using System.Linq;
using System.Threading;
using DaldaVia.Common;
using Xunit;

namespace DaldaVia.Tests.Common
{
    public class StreamExtensionsTests
    {
        [Fact]
        public void ReadAllBytesAsync_hands_over_every_chunk_of_a_long_stream()
        {
            // The values cycle through 0–250, so a chunk that is dropped, repeated or out of order
            // changes the result.
            var data = Enumerable.Range(0, 40000).Select(i => (byte)(i % 251)).ToArray();
            byte[] read = null;
            using (var done = new ManualResetEventSlim())
            {
                new MemoryStream(data).ReadAllBytesAsync(bytes => { read = bytes; done.Set(); });
                Assert.True(done.Wait(5000));
            }
            Assert.Equal(data, read);
        }
    }
}
