/*
 * Extends the AvalonEdit editor with zoom commands that change the font size by one and, when
 * enabled, a completion popup. After each entry TextEntered asks the overridable GetCompletions
 * for items and shows them in a CompletionWindow. While that window is open, TextEntering commits
 * the selected item on a non-alphanumeric key. Both handlers share completionWindow, which is null
 * when no popup is open.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Folding;

namespace DaldaVia.Windows.Controls.Editor
{
    public class CodeEditor : TextEditor
    {
        /// <summary>
        /// The constructor reads this value, so changing it affects only editors created
        /// afterwards; existing editors keep the handlers they already have or lack.
        /// </summary>
        public static bool EnableCodeCompletion { get; set; }
        
        static CodeEditor()
        {
            EnableCodeCompletion = DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.EnableDeveloperTools;
        }

        public CodeEditor()
            : base()
        {
            CommandBinding cbIncrease = new CommandBinding(NavigationCommands.IncreaseZoom,
                (o, e) =>
                    {
                        this.FontSize += 1;
                    },
                (o, e) =>
                    {
                        // With whole-number sizes, zoom-in stops at 50: at 49 one step gives 50,
                        // after which the command is disabled.
                        e.CanExecute = this.FontSize < 50;
                    });
            CommandBinding cbDecrease = new CommandBinding(NavigationCommands.DecreaseZoom,
                (o, e) =>
                    {
                        this.FontSize -= 1;
                    },
                (o, e) =>
                    {
                        // Zoom-out stays enabled while the size is above 1, so stepping down from
                        // a whole number ends at exactly 1.
                        e.CanExecute = this.FontSize > 1;
                    });
            this.CommandBindings.Add(cbIncrease);
            this.CommandBindings.Add(cbDecrease);
            this.TextArea.CommandBindings.Add(cbIncrease);
            this.TextArea.CommandBindings.Add(cbDecrease);

            if (CodeEditor.EnableCodeCompletion)
            {
                this.TextArea.TextEntering += this.TextArea_TextEntering;
                this.TextArea.TextEntered += this.TextArea_TextEntered;
            }
        }

        /// <summary>
        /// Base editors offer nothing, and a null or empty result keeps the popup closed;
        /// subclasses override this to supply items for the text just typed.
        /// </summary>
        protected virtual CodeCompletionData[] GetCompletions(string textEntered)
        {
            return null;
        }

        private CompletionWindow completionWindow;

        private void TextArea_TextEntered(object sender, TextCompositionEventArgs e)
        {
            var completions = GetCompletions(e.Text);       
            if (completions != null && completions.Any())
            {
                completionWindow = new CompletionWindow(this.TextArea);
                IList<ICSharpCode.AvalonEdit.CodeCompletion.ICompletionData> data = completionWindow.CompletionList.CompletionData;
                foreach (var item in completions)
                {
                    data.Add(item);
                }
                completionWindow.Show();
                completionWindow.Closed += delegate
                {
                    completionWindow = null;
                };

            }
        }

        private void TextArea_TextEntering(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.Length > 0 && completionWindow != null)
            {
                if (!char.IsLetterOrDigit(e.Text[0]))
                {
                    // Whenever a non-letter is typed while the completion window is open,
                    // insert the currently selected element.
                    completionWindow.CompletionList.RequestInsertion(e);
                }
            }
        }

    }

}
