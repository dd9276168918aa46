/*
 * Frames dialog content with a header, the content itself, and a footer that can be replaced by a
 * custom element or hidden. Most members are dependency properties with no logic of their own,
 * holding brushes, texts, styles, an icon and flags for the control's default style to bind to.
 * The constructor gives each instance a save caption for CommitContent and a cancel command that
 * calls SetDialogResult with false. Two change paths keep derived state current: a new Footer
 * updates the private UseDefaultFooter flag, and every new non-null Content records its runtime
 * type in ContentType.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Represents a Dialog control.
    /// This control can be shown by a <see cref="DialogHelpers.DialogService">Dialog Service</see>.
    /// The content of the dialog is set by the Content property.
    /// To create a custom Footer for this control the <see cref="Footer" /> property can be used to set a custom Footer control.
    /// The Footer provided by this control can be cleared by setting the <see cref="ShowFooter" /> property to False.
    /// </summary>
    public class Dialog : ContentControl
    {
        /// <summary>
        /// Identifies the <see cref="HeaderBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(Dialog), new PropertyMetadata(null));

       /// <summary>
        /// Identifies the <see cref="FooterBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FooterBackgroundProperty = DependencyProperty.Register("FooterBackground", typeof(Brush), typeof(Dialog), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="HeaderTitle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderTitleProperty = DependencyProperty.Register("HeaderTitle", typeof(string), typeof(Dialog), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="HeaderDescription"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderDescriptionProperty = DependencyProperty.Register("HeaderDescription", typeof(string), typeof(Dialog), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="HeaderTitleStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderTitleStyleProperty = DependencyProperty.Register("HeaderTitleStyle", typeof(Style), typeof(Dialog), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="HeaderDescriptionStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderDescriptionStyleProperty = DependencyProperty.Register("HeaderDescriptionStyle", typeof(Style), typeof(Dialog), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="HeaderIcon"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderIconProperty = DependencyProperty.Register("HeaderIcon", typeof(ImageSource), typeof(Dialog), new PropertyMetadata(null));
        
        /// <summary>
        /// Identifies the <see cref="PaddingHeader"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PaddingHeaderProperty = DependencyProperty.Register("PaddingHeader", typeof(Thickness), typeof(Dialog), new PropertyMetadata(default(Thickness)));
        
        /// <summary>
        /// Identifies the <see cref="ShowHeader"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowHeaderProperty = DependencyProperty.Register("ShowHeader", typeof(bool), typeof(Dialog), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="Footer"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FooterProperty = DependencyProperty.Register("Footer", typeof(UIElement), typeof(Dialog), new PropertyMetadata(null, OnFooterChanged));

        /// <summary>
        /// Identifies the <see cref="ShowFooter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowFooterProperty = DependencyProperty.Register("ShowFooter", typeof(bool), typeof(Dialog), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="ContentType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTypeProperty = DependencyProperty.Register("ContentType", typeof(Type), typeof(Dialog), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="CommitContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommitContentProperty = DependencyProperty.Register("CommitContent", typeof(object), typeof(Dialog), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="FooterMinHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FooterMinHeightProperty = DependencyProperty.Register("FooterMinHeight", typeof(double), typeof(Dialog), new PropertyMetadata(60d));

        /// <summary>
        /// Identifies the <see cref="CancelDialogCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CancelDialogCommandProperty = DependencyProperty.Register("CancelDialogCommand", typeof(ICommand), typeof(Dialog), new PropertyMetadata(null));
        
        /// <summary>
        /// Identifies the <see cref="UseDefaultFooter"/> dependency property.
        /// </summary>
        static readonly DependencyProperty UseDefaultFooterProperty = DependencyProperty.Register("UseDefaultFooter", typeof(bool), typeof(Dialog), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="ShowHelpButton"/> dependency property.
        /// </summary>
        static readonly DependencyProperty ShowHelpButtonProperty = DependencyProperty.Register("ShowHelpButton", typeof(bool), typeof(Dialog), new PropertyMetadata(false));
  
        /// <summary>
        /// Identifies the <see cref="ShowDoNotShowAgainCheckBox"/> dependency property.
        /// </summary>
        static readonly DependencyProperty ShowDoNotShowAgainCheckBoxProperty = DependencyProperty.Register("ShowDoNotShowAgainCheckBox", typeof(bool), typeof(Dialog), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the  <see cref="DoNotShowAgain"/> dependency property.
        /// </summary>
        static readonly DependencyProperty DoNotShowAgainProperty = DependencyProperty.Register("DoNotShowAgain", typeof(bool), typeof(Dialog), new PropertyMetadata(false));
        
        /// <summary>
        /// Initializes the <see cref="Dialog"/> class.
        /// </summary>
        static Dialog()
        {
            // Makes WPF look up the default style and template under this type's key rather than
            // the base ContentControl's.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(Dialog),
                new FrameworkPropertyMetadata(typeof(Dialog)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Dialog"/> class.
        /// </summary>
        public Dialog()
        {
            // At construction, CommitContent still holds its registered default of null, so this
            // always stores the save caption from the project resources. Being a local value, it
            // outranks style setters; only a later local assignment, such as a XAML attribute or a
            // binding on the instance, replaces it.
            if (this.CommitContent == null)
                this.CommitContent = Properties.Resources.Form_Save;
            // The cancel command calls SetDialogResult with false on this dialog and can always
            // execute; it is created once per instance here, and the CLR setter is private.
            this.CancelDialogCommand = new DelegateCommand(o => this.SetDialogResult(false), o => true);
        }

        /// <summary>
        /// Gets or sets the brush for the header background
        /// </summary>
        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush for the footer background
        /// </summary>
        public Brush FooterBackground
        {
            get { return (Brush)GetValue(FooterBackgroundProperty); }
            set { SetValue(FooterBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the header title.
        /// </summary>
        /// <value>The header title.</value>
        public string HeaderTitle
        {
            get { return (string)GetValue(HeaderTitleProperty); }
            set { SetValue(HeaderTitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the header description.
        /// </summary>
        /// <value>The header description.</value>
        public string HeaderDescription
        {
            get { return (string)GetValue(HeaderDescriptionProperty); }
            set { SetValue(HeaderDescriptionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the header title style.
        /// </summary>
        /// <value>The header title style.</value>
        public Style HeaderTitleStyle
        {
            get { return (Style)GetValue(HeaderTitleStyleProperty); }
            set { SetValue(HeaderTitleStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the header description style.
        /// </summary>
        /// <value>The header description style.</value>
        public Style HeaderDescriptionStyle
        {
            get { return (Style)GetValue(HeaderDescriptionStyleProperty); }
            set { SetValue(HeaderDescriptionStyleProperty, value); }
        }

        /// <summary>
        /// The icon that will be shown in the header.
        /// </summary>
        /// <value>The header icon.</value>
        public ImageSource HeaderIcon
        {
            get { return (ImageSource)GetValue(HeaderIconProperty); }
            set { SetValue(HeaderIconProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the padding for the header element
        /// </summary>
        /// <value>The padding header.</value>
        public Thickness PaddingHeader
        {
            get { return (Thickness)this.GetValue(PaddingHeaderProperty); }
            set { this.SetValue(PaddingHeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the show header.
        /// </summary>
        /// <value>The show header.</value>
        public bool ShowHeader
        {
            get { return (bool)GetValue(ShowHeaderProperty); }
            set { SetValue(ShowHeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets a x:Reference to an element to replace the default Footer.
        /// </summary>
        /// <value>The <see cref="UIElement"/> to use as the Footer.</value>
        public UIElement Footer
        {
            // Changes run OnFooterChanged, which keeps the private UseDefaultFooter flag equal to
            // whether Footer is null.
            get { return (UIElement)this.GetValue(FooterProperty); }
            set { this.SetValue(FooterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the show footer.
        /// </summary>
        /// <value>The show footer.</value>
        public bool ShowFooter
        {
            // ShowFooter defaults to true and is independent of Footer: setting a custom Footer
            // does not change it, and changing it does not touch UseDefaultFooter.
            get { return (bool)this.GetValue(ShowFooterProperty); }
            set { this.SetValue(ShowFooterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the type of the content.
        /// </summary>
        /// <value>The type of the content.</value>
        public Type ContentType
        {
            // Written from OnPropertyChanged whenever Content changes to a non-null value; a value
            // set here by hand is overwritten at the next such content change.
            get { return (Type)this.GetValue(ContentTypeProperty); }
            set { this.SetValue(ContentTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the commit content.
        /// </summary>
        /// <value>The commit content.</value>
        public object CommitContent
        {
            // Typed as object so that text or any other content can serve as the commit content;
            // it starts as the save caption stored by the constructor.
            get { return this.GetValue(CommitContentProperty); }
            set { this.SetValue(CommitContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the footer min height.
        /// </summary>
        /// <value>The height of the footer min.</value>
        public double FooterMinHeight
        {
            // Defaults to 60 device-independent units; the registration uses the double literal
            // 60d because WPF requires the default value to match the property type exactly.
            get { return (double)this.GetValue(FooterMinHeightProperty); }
            set { this.SetValue(FooterMinHeightProperty, value); }
        }
        
        /// <summary>
        /// SHow the help button in the header
        /// </summary>
        public bool ShowHelpButton
        {
            // Registered with a default of false, as are ShowDoNotShowAgainCheckBox and
            // DoNotShowAgain; their identifier fields are private, so code outside the class sets
            // them through these CLR properties.
            get { return (bool)this.GetValue(ShowHelpButtonProperty); }
            set { this.SetValue(ShowHelpButtonProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ShowDoNotShowAgainCheckBox dependency property.
        /// </summary>
        public bool ShowDoNotShowAgainCheckBox
        {
            get { return (bool)this.GetValue(ShowDoNotShowAgainCheckBoxProperty); }
            set { this.SetValue(ShowDoNotShowAgainCheckBoxProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DoNotShowAgain dependency property.
        /// </summary>
        public bool DoNotShowAgain
        {
            get { return (bool)this.GetValue(DoNotShowAgainProperty); }
            set { this.SetValue(DoNotShowAgainProperty, value); }
        }
        /// <summary>
        /// Gets the cancel dialog command.
        /// </summary>
        /// <value>The cancel dialog command.</value>
        public DelegateCommand CancelDialogCommand
        {
            // The property is registered as ICommand, while this getter exposes the value as the
            // DelegateCommand that the constructor stores.
            get { return (DelegateCommand)GetValue(CancelDialogCommandProperty); }
            private set { SetValue(CancelDialogCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use default footer].
        /// </summary>
        /// <value><c>true</c> if [use default footer]; otherwise, <c>false</c>.</value>
        bool UseDefaultFooter
        {
            // Private flag maintained only by OnFooterChanged. It is true while Footer is null,
            // which is also its registered default, so a dialog without a custom footer reports
            // true from the start.
            get { return (bool)GetValue(UseDefaultFooterProperty); }
            set { SetValue(UseDefaultFooterProperty, value); }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Only the base behaviour runs; this class looks up no named template parts.
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Called when the value of a dependency property changes; keeps <see cref="ContentType"/> in sync with the content.
        /// </summary>
        /// <param name="e">Event data</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // OnPropertyChanged sees every dependency property change on the dialog, so the base
            // call comes first and the Content test filters out all other properties.
            base.OnPropertyChanged(e);
            // ContentType records the runtime type of the new content, for example typeof(string)
            // for text content; setting Content to null leaves ContentType at the previous type.
            if (e.Property == ContentProperty)
                if (this.Content != null)
                    this.ContentType = this.Content.GetType();
        }

        /// <summary>
        /// Called when [footer changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnFooterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dialog = (Dialog)d;
            // The callback reads Footer from the dialog, which already holds the new value, so
            // assigning an element makes the flag false and assigning null again makes it true.
            dialog.UseDefaultFooter = dialog.Footer == null;
        }
    }
}
