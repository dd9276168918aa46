/*
 * Serves as the base for settings pages. Binding a ConfigurationViewModel makes it the page's
 * DataContext and raises ConfigurationChanged. Binding a DataContextConnection raises
 * DataContextConnectionChanged and then initializes the connection if it is not yet initialized.
 * OnSave saves the current view model, and subclasses may override it and the two protected hooks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.Windows.Controls
{
    public class ConfigurationControl : UserControl
    {
        public event EventHandler<EventArgs> DataContextConnectionChanged;
        public event EventHandler<EventArgs> ConfigurationChanged;

        public static readonly DependencyProperty ConfigurationProperty = DependencyProperty.Register("Configuration", typeof(ConfigurationViewModel), typeof(ConfigurationControl), new PropertyMetadata(null, OnConfigurationChanged));
        public static readonly DependencyProperty DataContextConnectionProperty = DependencyProperty.Register("DataContextConnection", typeof(DataContextConnection), typeof(ConfigurationControl), new PropertyMetadata(null, OnDataContextConnectionDPChanged));

        public ConfigurationViewModel Configuration { get { return (ConfigurationViewModel)GetValue(ConfigurationProperty); } set { SetValue(ConfigurationProperty, value); } }
        public DataContextConnection DataContextConnection { get { return (DataContextConnection)GetValue(DataContextConnectionProperty); } set { SetValue(DataContextConnectionProperty, value); } }

        /// <summary>
        /// Does nothing when no configuration is bound.
        /// </summary>
        public virtual void OnSave()
        {
            if(this.Configuration != null)
            {
                this.Configuration.Save();
            }
        }

        protected virtual void OnDataContextConnectionChanged()
        {
            if (DataContextConnectionChanged != null)
            {
                // Handlers receive null, since default(EventArgs) is null for a class.
                DataContextConnectionChanged(this, default(EventArgs));
            }
        }

        protected virtual void OnConfigurationChanged()
        {
            if (ConfigurationChanged != null)
            {
                ConfigurationChanged(this, default(EventArgs));
            }
        }

        /// <summary>
        /// Sets DataContext before raising the event, so handlers and page bindings already see the
        /// new view model; a null value clears DataContext.
        /// </summary>
        private static void OnConfigurationChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((dependencyObject as ConfigurationControl)).DataContext = e.NewValue;
            ((dependencyObject as ConfigurationControl)).OnConfigurationChanged();
        }

        private static void OnDataContextConnectionDPChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ConfigurationControl)d;
            // An already initialized connection is left as it is, so it is never initialized a
            // second time here.
            if (control.DataContextConnection != null && !control.DataContextConnection.Initialized)
            {
                control.DataContextConnection.Initialize(true, false);
            }
            // Handlers run after initialization, so they see an initialized connection.
            control.OnDataContextConnectionChanged();
        }
    }
}
