/*
 * Provides a user control base that holds a configuration view model and a data context connection
 * as dependency properties. Setting the configuration makes it the control's DataContext and
 * raises ConfigurationChanged. Setting the connection initializes it if needed and then raises
 * DataContextConnectionChanged. OnSave hands saving to the configuration.
 */
namespace DaldaVia.Windows.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Modularity;

    public class ConfigurationControl : UserControl
    {
        public static readonly DependencyProperty ConfigurationProperty =
            DependencyProperty.Register(
                "Configuration",
                typeof(ConfigurationViewModel),
                typeof(ConfigurationControl),
                new PropertyMetadata(null, OnConfigurationChanged));

        public static readonly DependencyProperty DataContextConnectionProperty =
            DependencyProperty.Register(
                "DataContextConnection",
                typeof(DataContextConnection),
                typeof(ConfigurationControl),
                new PropertyMetadata(null, OnDataContextConnectionDPChanged));

        public event EventHandler<EventArgs> DataContextConnectionChanged;

        public event EventHandler<EventArgs> ConfigurationChanged;

        public ConfigurationViewModel Configuration
        {
            get => (ConfigurationViewModel)this.GetValue(ConfigurationProperty);
            set => this.SetValue(ConfigurationProperty, value);
        }

        public DataContextConnection DataContextConnection
        {
            get => (DataContextConnection)this.GetValue(DataContextConnectionProperty);
            set => this.SetValue(DataContextConnectionProperty, value);
        }

        public virtual void OnSave()
        {
            // Does nothing when no configuration is set.
            this.Configuration?.Save();
        }

        protected virtual void OnDataContextConnectionChanged()
        {
            if (this.DataContextConnectionChanged != null)
            {
                // The event is raised with null EventArgs, so handlers must not read e.
                this.DataContextConnectionChanged(this, null);
            }
        }

        protected virtual void OnConfigurationChanged()
        {
            if (this.ConfigurationChanged != null)
            {
                this.ConfigurationChanged(this, null);
            }
        }

        /// <summary>
        /// Makes the new view model the DataContext before ConfigurationChanged is raised, so
        /// subscribers already see the new DataContext; a null value clears the DataContext.
        /// </summary>
        private static void OnConfigurationChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            (dependencyObject as ConfigurationControl).DataContext = e.NewValue;
            (dependencyObject as ConfigurationControl).OnConfigurationChanged();
        }

        private static void OnDataContextConnectionDPChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Initialize runs only while the connection reports Initialized as false, so a
            // connection is initialized once even if it is assigned again; a null connection skips
            // this step, but the event is still raised.
            var configurationControl = (ConfigurationControl)d;

            // As the windows will track changes on composite lifetime scope level, it is not neccessary to begin and end change
            if (configurationControl.DataContextConnection != null
                && !configurationControl.DataContextConnection.Initialized)
            {
                configurationControl.DataContextConnection.Initialize(true, false);
            }
            // Subscribers are notified after the connection is initialized.
            configurationControl.OnDataContextConnectionChanged();
        }
    }
}
