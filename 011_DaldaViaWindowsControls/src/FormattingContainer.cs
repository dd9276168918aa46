/*
 * Applies rule-driven background, caption and footer to a content control from the record it is
 * bound to. Rules live in one static list of named groups that every instance shares; each group
 * holds per-property formatting entries. SetFormattingExpression and SetFormattingValue fill those
 * entries and publish a change event. On that event, every subscribed container recomputes its
 * look through UpdateValues. A container also recomputes when its record, its group name, or a
 * record property changes, and it drops its handlers on Unloaded and reattaches them on Loaded.
 */
namespace DaldaVia.Windows.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using DaldaVia.Common;
    using DaldaVia.Data;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.QueryLanguage;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Linq;
    using DaldaVia.UI.Common.Events;
    using DaldaVia.Windows.Controls.Events;

    /// <summary>
    /// Shows its content with a background, caption and footer chosen by the group named in Group
    /// and evaluated against EntityObject.
    /// </summary>
    public class FormattingContainer : ContentControl, IDisposable
    {
        public static readonly DependencyProperty EntityObjectProperty = DependencyProperty.Register(
            "EntityObject", typeof(EntityObject), typeof(FormattingContainer),
                new PropertyMetadata(null, OnEntityObjectPropertyChanged));

        public static readonly DependencyProperty GroupProperty = DependencyProperty.Register(
            "Group", typeof(string), typeof(FormattingContainer),
                new PropertyMetadata(string.Empty, OnGroupChanged));

        /// <summary>
        /// The default brush is looked up in the application resources once, when the type is first
        /// initialized, so Application.Current must already hold a resource with this key by then.
        /// </summary>
        public static readonly DependencyProperty DefaultBackgroundProperty = DependencyProperty.Register(
            "DefaultBackground", typeof(Brush), typeof(FormattingContainer), new PropertyMetadata(Application.Current.FindResource("Color1")));

        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            "Caption", typeof(string), typeof(FormattingContainer),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty FooterProperty = DependencyProperty.Register(
            "Footer", typeof(string), typeof(FormattingContainer),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// The dispose flag.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Holds the rule-change subscription while it is active; Unloaded sets it to null, and
        /// Loaded uses that null to know it must subscribe again.
        /// </summary>
        private SubscriptionToken formattingExpressionHasChangedEventToken;

        static FormattingContainer()
        {
            // The group list is static, so every container in the application reads and writes the
            // same rules.
            Groups = new ObservableCollection<KeyValuePair<string, FormattingGroup>>();
        }

        /// <summary>
        /// Initializes a new instance of the FormattingContainer class.
        /// </summary>
        public FormattingContainer()
        {
            // Subscribing here means a container gets rule changes even before its first Loaded;
            // that Loaded then finds the token set and does not subscribe a second time.
            this.SubscribeFormattingExpressionHasChanged();

            // Loaded attaches the record handler and the rule-change subscription again after an
            // unload, and refreshes the values.
            this.Loaded += new RoutedEventHandler(
                (sender, e) =>
                {
                    if (this.EntityObject != null)
                    {
                        // The handler may already be attached by OnEntityObjectPropertyChanged, so
                        // removing it first keeps it from being attached twice and firing twice
                        // per change.
                        this.EntityObject.PropertyChanged -= new PropertyChangedEventHandler(FormattingContainer_EntityObjectChanged);
                        this.EntityObject.PropertyChanged += new PropertyChangedEventHandler(FormattingContainer_EntityObjectChanged);
                    }

                    if (formattingExpressionHasChangedEventToken == null)
                    {
                        this.SubscribeFormattingExpressionHasChanged();
                    }

                    UpdateValues();
                });

            this.Unloaded += new RoutedEventHandler(
                (sender, e) =>
                {
                    if (this.EntityObject != null)
                    {
                        this.EntityObject.PropertyChanged -= new PropertyChangedEventHandler(FormattingContainer_EntityObjectChanged);
                    }

                    // After this, rule changes no longer reach an unloaded container until Loaded
                    // runs again.
                    EventAggregator.Instance.GetEvent<FormattingExpressionHasChangedEvent>().Unsubscribe(formattingExpressionHasChangedEventToken);
                    formattingExpressionHasChangedEventToken = null;
                });
        }

        private void SubscribeFormattingExpressionHasChanged()
        {
            // The handler ignores the published property and always recomputes all three values.
            formattingExpressionHasChangedEventToken = EventAggregator.Instance.GetEvent<FormattingExpressionHasChangedEvent>().
                Subscribe(o =>
                {
                    UpdateValues();
                });
        }

        public static ObservableCollection<KeyValuePair<string, FormattingGroup>> Groups { get; private set; }

        public EntityObject EntityObject
        {
            get { return (EntityObject)GetValue(EntityObjectProperty); }
            set { SetValue(EntityObjectProperty, value); }
        }

        public string Group
        {
            get { return (string)GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }

        public Brush DefaultBackground
        {
            get { return (Brush)GetValue(DefaultBackgroundProperty); }
            set { SetValue(DefaultBackgroundProperty, value); }
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public string Footer
        {
            get { return (string)GetValue(FooterProperty); }
            set { SetValue(FooterProperty, value); }
        }

        /// <summary>
        /// Looks the name up in the shared static list; an unknown name yields the default pair,
        /// whose Value is null.
        /// </summary>
        public FormattingGroup this[string groupName]
        {
            get
            {
                return Groups.FirstOrDefault(p => p.Key == groupName).Value;
            }
        }

        /// <summary>
        /// Empties the shared rules without publishing a change, so containers keep their current
        /// values until something else makes them recompute.
        /// </summary>
        public static void Clear()
        {
            Groups.Clear();
        }

        /// <summary>
        /// Attaches a compiled expression to one property of a group and creates the group or
        /// property entry if it is missing. An empty or null expression clears the rule. A compile
        /// error is logged and also clears the rule, so a bad expression leaves the property with
        /// no expression instead of keeping the old one.
        /// </summary>
        public static void SetFormattingExpression(string groupName, FormattingProperties property,
            ModelEntityBase modelEntity, string expression)
        {
            FormattingGroup group;
            FormattingProperty formattingProperty;
            CompiledExpression<object> compiledExpression;

            // Create group if it doesn't exist already.
            if (Groups.Count(p => p.Key == groupName) == 0)
            {
                group = new FormattingGroup(groupName);
                Groups.Add(new KeyValuePair<string, FormattingGroup>(groupName, group));
            }
            else
            {
                group = Groups.FirstOrDefault(p => p.Key == groupName).Value;
            }

            try
            {
                formattingProperty = group[property];

                // Create formatting property if it doesn't exist already.
                if (formattingProperty == null)
                {
                    formattingProperty = new FormattingProperty(property);
                    group.Properties.Add(formattingProperty);
                }

                if (string.IsNullOrEmpty(expression))
                {
                    formattingProperty.CompiledExpression = null;
                    formattingProperty.Expression = null;
                }
                else
                {
                    try
                    {
                        // The expression is compiled against the model entity passed in, and only
                        // the resulting function and the source text are kept.
                        compiledExpression = ExpressionCompiler.CompileExpression<object>(expression, modelEntity, false);

                        formattingProperty.CompiledExpression = compiledExpression.Function;
                        formattingProperty.Expression = expression;
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Error, ex.ToString());
                        formattingProperty.CompiledExpression = null;
                        formattingProperty.Expression = null;
                    }
                }

                // The event is published even after a compile failure, so containers recompute and
                // fall back to whatever the cleared rule gives.
                EventAggregator.Instance.GetEvent<FormattingExpressionHasChangedEvent>().Publish(property);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Maps one source value to one formatting value for a property in a group, creating the
        /// group and property entries when needed. An existing mapping for the same key is
        /// replaced, so each key appears at most once.
        /// </summary>
        public static void SetFormattingValue(string groupName, FormattingProperties property, object value, object formattingValue)
        {
            FormattingGroup group;
            FormattingProperty formattingProperty;
            FormattingPropertyValue fp;

            // Create group if it doesn't exist already.
            if (Groups.Count(p => p.Key == groupName) == 0)
            {
                group = new FormattingGroup(groupName);
                Groups.Add(new KeyValuePair<string, FormattingGroup>(groupName, group));
            }
            else
            {
                group = Groups.FirstOrDefault(p => p.Key == groupName).Value;
            }

            try
            {
                formattingProperty = group[property];

                // Create formatting property if it doesn't exist already.
                if (formattingProperty == null)
                {
                    formattingProperty = new FormattingProperty(property);
                    group.Properties.Add(formattingProperty);
                }

                // Remove existing value.
                fp = formattingProperty.MappedValues.FirstOrDefault(m => m.Key.Equals(value));
                if (fp != null)
                {
                    formattingProperty.MappedValues.Remove(fp);
                }

                // Add new value.
                formattingProperty.MappedValues.Add(new FormattingPropertyValue(value, formattingValue, false));

                // Failures here are logged and not rethrown, so a caller gets no sign that the
                // mapping was not stored.
                EventAggregator.Instance.GetEvent<FormattingExpressionHasChangedEvent>().Publish(property);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Calls the Dispose method.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called when [entity object property changed].
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs.</param>
        private static void OnEntityObjectPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The dependency property already holds the new record at this point, so UpdateValues
            // reads it before the handlers are rewired.
            FormattingContainer c = (FormattingContainer)d;

            c.UpdateValues();

            // Moving the handler from the old record to the new one keeps a replaced record from
            // driving this container's formatting.
            if (e.OldValue != null)
            {
                ((EntityObject)e.OldValue).PropertyChanged -= new PropertyChangedEventHandler(c.FormattingContainer_EntityObjectChanged);
            }

            if (e.NewValue != null)
            {
                ((EntityObject)e.NewValue).PropertyChanged += new PropertyChangedEventHandler(c.FormattingContainer_EntityObjectChanged);
            }
        }

        private static void OnGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FormattingContainer c = (FormattingContainer)d;

            c.UpdateValues();
        }

        /// <summary>
        /// Recomputes background, caption and footer from the current record and group. Without a
        /// record, group name or matching group, all three reset to their defaults. Inside a group,
        /// a property without a rule keeps its current value. For example, a group with only a
        /// Background rule changes the brush but leaves Caption and Footer as they were.
        /// </summary>
        private void UpdateValues()
        {
            object value;

            if (this.EntityObject != null && !string.IsNullOrEmpty(this.Group))
            {
                FormattingGroup group = this[this.Group];

                if (group != null)
                {
                    FormattingProperty fp = group[FormattingProperties.Background];

                    if (fp != null)
                    {
                        // The background comes from the mapped-value lookup, while caption and
                        // footer below come from GetValue.
                        value = fp.GetMappedValue(this.EntityObject);

                        if (value != null)
                        {
                            this.Background = (Brush)value;
                        }
                        else
                        {
                            // A null mapped value means no mapping applied, so the default brush
                            // is shown.
                            this.Background = this.DefaultBackground;
                        }
                    }

                    fp = group[FormattingProperties.Caption];

                    if (fp != null)
                    {
                        value = fp.GetValue(this.EntityObject);

                        if (value != null)
                        {
                            // Any non-null result is shown through ToString, so a number such as
                            // 42 appears as "42".
                            this.Caption = value.ToString();
                        }
                        else
                        {
                            this.Caption = string.Empty;
                        }
                    }

                    fp = group[FormattingProperties.Footer];

                    if (fp != null)
                    {
                        value = fp.GetValue(this.EntityObject);

                        if (value != null)
                        {
                            this.Footer = value.ToString();
                        }
                        else
                        {
                            this.Footer = string.Empty;
                        }
                    }
                }
                else
                {
                    this.Background = this.DefaultBackground;
                    this.Caption = string.Empty;
                    this.Footer = string.Empty;
                }
            }
            else
            {
                this.Background = this.DefaultBackground;
                this.Caption = string.Empty;
                this.Footer = string.Empty;
            }
        }

        /// <summary>
        /// Called when [entity object changed].
        /// </summary>
        private void FormattingContainer_EntityObjectChanged(object sender, PropertyChangedEventArgs e)
        {

            // Changes to these three bookkeeping properties do not cause a recompute, which avoids
            // a redraw for each status flag update on the record.
            if (e.PropertyName != "IsChanged" && e.PropertyName != "IsDeleted" && e.PropertyName != "Me")
            {
                UpdateValues();
            }
        }

        /// <summary>
        /// Disposes the objects of this container.
        /// </summary>
        /// <param name="disposing">Indicates whether the objects should be disposed or not.</param>
        private void Dispose(bool disposing)
        {            
            // prevents dispose to be called twice
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }
    }
}
