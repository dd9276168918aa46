/*
 * Collects the bytes a script writes, decoded as UTF-8 text, and announces each change so an
 * output pane can bind to Text and Dirty. One lock on the StringBuilder guards both the text and
 * the decoder, so writers on different threads do not interleave. Reading, seeking and resizing
 * throw. Disposing does nothing, so the stream can be reused for the next run.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Write-only stream that collects what a script prints (UTF-8) as text for the output pane.
    /// </summary>
    public class ConsoleOutputStream : Stream, INotifyPropertyChanged
    {
        private readonly StringBuilder text = new StringBuilder();
        /// <summary>
        /// A stateful decoder keeps a character split across calls. Example: if the two bytes of
        /// "é" arrive in separate Writes, the first appends nothing and the second appends "é".
        /// </summary>
        private readonly Decoder decoder = Encoding.UTF8.GetDecoder();

        public event PropertyChangedEventHandler PropertyChanged;

        public string Text
        {
            get { lock (this.text) { return this.text.ToString(); } }
        }

        public bool Dirty
        {
            get { lock (this.text) { return this.text.Length > 0; } }
        }

        public override bool CanRead { get { return false; } }

        public override bool CanSeek { get { return false; } }

        public override bool CanWrite { get { return true; } }

        public override long Length
        {
            get { lock (this.text) { return this.text.Length; } }
        }

        public override long Position
        {
            // Counts collected characters, not bytes written.
            get { return this.Length; }
            set { throw new NotSupportedException(); }
        }

        public void Clear()
        {
            lock (this.text)
            {
                this.text.Clear();
                // Drops any partial byte sequence left by the previous run, so it cannot garble
                // the first character of the next output.
                this.decoder.Reset();
            }
            this.OnTextChanged();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            lock (this.text)
            {
                var chars = new char[this.decoder.GetCharCount(buffer, offset, count)];
                this.decoder.GetChars(buffer, offset, count, chars, 0);
                this.text.Append(chars);
            }
            // Raised after the lock is released, on the writer's thread.
            this.OnTextChanged();
        }

        /// <summary>
        /// Write appends at once and nothing is buffered, so there is nothing to flush.
        /// </summary>
        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writers (the script host, StreamWriters over this stream) close it after writing; the
        /// collected text stays readable and the stream stays writable for the next run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }

        private void OnTextChanged()
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(nameof(Text)));
                handler(this, new PropertyChangedEventArgs(nameof(Dirty)));
            }
        }
    }
}
