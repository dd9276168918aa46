/*
 * Lets visual elements carry an attached help Keyword and handles the WPF Help command for
 * RadWindow, RadRibbonView and RadRibbonWindow. On Help it looks for the nearest element with a
 * keyword, walking up the visual tree from the keyboard-focused element, then from the command
 * sender, then from the sender's logical focus element. The keyword is started as a process when
 * it begins with HelpBase and is a well-formed absolute URI; otherwise HelpBase itself is started.
 * HelpBase must be set before Help runs, because a null HelpBase makes the StartsWith check throw,
 * and that error is only logged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using DaldaVia.Common;

namespace DaldaVia.UI.Common.Help
{
    /// <summary>
    /// Provides help on a Visual Element.
    /// </summary>
    public static class HelpProvider
    {
        /// <summary>
        /// Holds no default value, so elements without a keyword return null, and the tree walks
        /// below treat null as a reason to keep climbing.
        /// </summary>
        public static readonly DependencyProperty KeywordProperty
            = DependencyProperty.RegisterAttached("Keyword", typeof(string), typeof(HelpProvider));

        private static bool showHelp = false;

        public static string HelpBase { get; set; }

        /// <summary>
        /// Matters only when no element in the tree has a keyword; it then decides whether HelpBase
        /// opens anyway.
        /// </summary>
        public static bool ShowHelp
        {
            get { return showHelp; }
            set { showHelp = value; }
        }

        public static string GetKeyword(DependencyObject obj)
        {
            return (string)obj.GetValue(KeywordProperty);
        }

        public static void SetKeyword(DependencyObject obj, string value)
        {
            obj.SetValue(KeywordProperty, value);
        }

        public static void OnHelpCanExecute(object sender, CanExecuteRoutedEventArgs eventArgs)
        {
            eventArgs.CanExecute = CanExecuteHelp((DependencyObject)sender);
        }

        public static bool CanExecuteHelp(DependencyObject sender)
        {
            // Recurses through VisualTreeHelper.GetParent until an element with a non-null keyword
            // is found (true) or the parent becomes null (false); an empty-string keyword still
            // counts as set.
            return sender != null && (GetKeyword(sender) != null || CanExecuteHelp(VisualTreeHelper.GetParent(sender)));
        }

        public static DependencyObject GetHelp(DependencyObject sender)
        {

            // Uses the same upward walk as CanExecuteHelp but returns the first element whose
            // keyword is non-null, or null at the root.
            return sender == null ? null : (GetKeyword(sender) != null ? sender : (GetHelp(VisualTreeHelper.GetParent(sender))));
        }

        public static void OnHelpExecuted(object sender)
        {
            System.Windows.Forms.Control control = new System.Windows.Forms.Control();
            try
            {
                var showhelp = false;
                
                // Tries the keyboard focus first, so help follows the control being typed in
                // rather than the window that raised the command.
                var helpObject = GetHelp(Keyboard.FocusedElement as DependencyObject);
                if (helpObject == null)
                {
                    helpObject = GetHelp(sender as DependencyObject);
                    if (helpObject == null)
                    {
                        helpObject = GetHelp(FocusManager.GetFocusedElement(sender as DependencyObject) as DependencyObject);
                    }
                }

                if (helpObject != null)
                {
                    var help = GetKeyword(helpObject);

                    // A keyword is used only if it is HelpBase followed by a page and forms an
                    // absolute URI; a relative keyword such as a bare page name falls through and
                    // opens HelpBase instead.
                    if (!showhelp && !string.IsNullOrEmpty(help) && help.StartsWith(HelpBase) && Uri.IsWellFormedUriString(help, UriKind.Absolute))
                    {
                        System.Diagnostics.Process.Start(help);
                        showhelp = true;
                    }
                    if (!showhelp)
                    {
                        System.Diagnostics.Process.Start(HelpBase);
                        showhelp = true;
                    }
                }
                else if (ShowHelp)
                {
                    System.Diagnostics.Process.Start(HelpBase);
                    showhelp = true;
                }
            }
            catch (Exception ex)
            {
                // Failures from Process.Start or from the keyword checks are logged and not
                // rethrown, so pressing Help never breaks the UI.
                Logger.Write(LogLevel.Error, "Could not open Help: {0}", ex);
            }
        }

        /// <summary>
        /// Runs once, before the first access to any HelpProvider member, so the class command
        /// bindings exist only after some code touches HelpProvider.
        /// </summary>
        static HelpProvider()
        {
            // Routes Executed and CanExecute to the methods above; CanExecute casts the sender to
            // DependencyObject.
            CommandBinding helpCommand = new CommandBinding(ApplicationCommands.Help, (o, e) => OnHelpExecuted(o), (o, e) => OnHelpCanExecute(o, e));
            CommandManager.RegisterClassCommandBinding(typeof(RadWindow), helpCommand);
            CommandManager.RegisterClassCommandBinding(typeof(RadRibbonView), helpCommand);
            CommandManager.RegisterClassCommandBinding(typeof(RadRibbonWindow), helpCommand);
        }
    }
}
