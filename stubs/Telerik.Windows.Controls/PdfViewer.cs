// Stand-in for Telerik's PDF viewer: keeps the document and zoom it is given; a PDF renderer is out of reach, so nothing is drawn.
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Documents.Fixed;

namespace Telerik.Windows.Controls
{
    public class RadPdfViewer : Control
    {
        private PdfDocumentSource documentSource;

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        public PdfDocumentSource DocumentSource
        {
            get { return documentSource; }
            set
            {
                documentSource = value;
                DocumentChanged?.Invoke(this, new DocumentChangedEventArgs());
            }
        }

        public double ScaleFactor { get; set; } = 1;

        public PdfViewerCommandDescriptors CommandDescriptors { get; } = new PdfViewerCommandDescriptors();
    }

    public class PdfViewerCommandDescriptors
    {
        public CommandDescriptor FindCommandDescriptor { get; } = new CommandDescriptor();
    }

    /// <summary>A command that does nothing: the stand-in viewer has no text to search.</summary>
    public class CommandDescriptor
    {
        public ICommand Command { get; } = new DelegateCommand(parameter => { }, parameter => false);
    }
}

namespace Telerik.Windows.Documents.Fixed
{
    public class PdfDocumentSource
    {
        public PdfDocumentSource(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }
    }

    public class DocumentChangedEventArgs : EventArgs { }
}
