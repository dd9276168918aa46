/*
 * Specialises the code editor for the layout markup with XAML highlighting, the search panel, XML
 * folding that follows edits, and completions taken from XAMLCodeCompletion. Each time a new
 * document is assigned, the DocumentChanged handler first tears down the previous folding manager
 * and Rx subscription. It then installs fresh ones for the new document, and the subscription
 * recomputes folds after every change.
 */
using System;
using System.Windows;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Search;
using System.Reactive.Linq;

namespace DaldaVia.Windows.Controls.Editor
{
    public class XAMLEditor : CodeEditor
    {        
        private FoldingManager foldingManager;
        private XmlFoldingStrategy foldingStrategy;
        /// <summary>
        /// Holds the Changed subscription for the current document; disposing it detaches folding
        /// from an old document.
        /// </summary>
        private IDisposable foldingUpdateObservable;

        public XAMLEditor()
        {
            Highlighting.RegisterXAML();
            SyntaxHighlighting = HighlightingManager.Instance.GetDefinition("XAML");

            SearchPanel.Install(this.TextArea);
            this.DocumentChanged += (o, e) =>
            {
                if (this.foldingUpdateObservable != null)
                {
                    // The subscription ends first so the old document's edits stop driving folding
                    // updates before its manager is removed.
                    this.foldingUpdateObservable.Dispose();
                    this.foldingUpdateObservable = null;
                }
                if (this.foldingManager != null)
                {
                    try
                    {
                        this.foldingManager.Clear();
                        FoldingManager.Uninstall(this.foldingManager);
                    }
                    catch (Exception)
                    { }
                    this.foldingManager = null;
                }
                this.foldingStrategy = null;
                try
                {
                    if (this.TextArea.Document != null)
                    {
                        this.foldingManager = FoldingManager.Install(this.TextArea);
                        this.foldingStrategy = new XmlFoldingStrategy();                            
                        this.foldingStrategy.UpdateFoldings(foldingManager, this.Document);
                        this.foldingUpdateObservable = Observable
                                .FromEventPattern<ICSharpCode.AvalonEdit.Document.DocumentChangeEventArgs>(this.Document, "Changed")
                                .ObserveOnDispatcher()                                    
                                .Subscribe(_ =>                                    
                                    {
                                        try
                                        {
                                            int nothing;
                                            // Folding is rebuilt from the whole document after
                                            // each change. The strategy's first error offset is
                                            // passed through, so the manager can keep existing
                                            // folds past a markup error.
                                            var foldings = this.foldingStrategy.CreateNewFoldings(this.Document, out nothing);
                                            this.foldingManager.UpdateFoldings(foldings, nothing);
                                        }
                                        catch (Exception)
                                        {}
                                    });                            
                        }
                }
                catch (Exception)
                { }

            };        

        }

        /// <summary>
        /// '&lt;' asks for element names anywhere, while a space asks only when IsWithinNode finds
        /// the caret inside an unfinished tag, which yields attribute names. CaretOffset already
        /// includes the typed character because this runs from TextEntered.
        /// </summary>
        protected override CodeCompletionData[] GetCompletions(string textEntered)
        {
            if (textEntered == "<")
            {
                return XAMLCodeCompletion.GetTagCompletions(this.Document.Text, this.CaretOffset, textEntered);
            }
            else if (textEntered == " " &&  XAMLCodeCompletion.IsWithinNode(this.Document.Text, this.CaretOffset))
            {
                return XAMLCodeCompletion.GetTagCompletions(this.Document.Text, this.CaretOffset, textEntered);
            }
            return null;
        }
    }

}
