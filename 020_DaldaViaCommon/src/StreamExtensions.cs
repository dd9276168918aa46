/*
 * Reads a stream to its end without blocking and hands the whole content to a callback.
 * ReadAllBytesAsync creates one ReadAllBytesState, which issues BeginRead into its 16 KB buffer.
 * Each completion copies the bytes read into a new chunk and starts the next read. A read of zero
 * bytes ends the loop, and the chunks are joined into one array for the callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DaldaVia.Common
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads all bytes of a stream asynchronously and passes them to <paramref name="completed"/>.
        /// </summary>
        public static void ReadAllBytesAsync(this Stream stream, Action<byte[]> completed)
        {
            var state = new ReadAllBytesState(stream, completed);
            state.ContinueRead();
        }

        private class ReadAllBytesState
        {
            static int bufferSize = 1024 * 16;
            Stream stream;
            /// <summary>
            /// One buffer is reused for every read, so each read's bytes must be copied out before
            /// the next read begins.
            /// </summary>
            byte[] readBuffer = new byte[bufferSize];
            List<byte[]> readChunks = new List<byte[]>();
            Action<byte[]> completed;

            public ReadAllBytesState(Stream stream, Action<byte[]> completed)
            {
                this.stream = stream;
                this.completed = completed;
            }

            internal void ContinueRead()
            {
                stream.BeginRead(readBuffer, 0, bufferSize, AsyncCallback, this);
            }

            /// <summary>
            /// The callback is static and recovers its state object from AsyncState, which
            /// ContinueRead passes as this.
            /// </summary>
            static void AsyncCallback(IAsyncResult asyncResult)
            {
                var state = (ReadAllBytesState)asyncResult.AsyncState;
                int read;
                try
                {
                    read = state.stream.EndRead(asyncResult);
                }
                catch (IOException)
                {
                    // A failed read passes null to the callback.
                    state.completed.Invoke(null);
                    return;
                }
                // Zero bytes read means the stream has ended.
                if (read > 0)
                {
                    var chunk = new byte[read];
                    // Only the first read bytes are valid, since a read may return fewer than
                    // bufferSize.
                    Array.Copy(state.readBuffer, chunk, chunk.Length);
                    state.readChunks.Add(chunk);
                    state.ContinueRead();
                }
                else
                {
                    state.OnCompleted();
                }
            }

            private void OnCompleted()
            {
                // For example, chunks of 16384 and 100 bytes give 16484, and the second chunk is
                // copied starting at index 16384.
                int length = readChunks.Sum(x => x.Length);
                var resultBuffer = new byte[length];
                int index = 0;
                foreach (var chunk in readChunks)
                {
                    chunk.CopyTo(resultBuffer, index);
                    index += chunk.Length;
                }

                completed.Invoke(resultBuffer);
            }
        }
    }
}
