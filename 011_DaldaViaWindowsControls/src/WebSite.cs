/*
 * Shows a web page inside a docked application part by turning the configured Uri string into an
 * absolute address and giving it to the template's frame. UpdateFrame runs when the template is
 * applied and whenever Uri changes, so a Uri set before the template exists takes effect once the
 * frame is found. Failures while setting the source or while navigating log the exception,
 * collapse the frame and put a formatted message into Error. Each new update clears Error.
 */
using System;
using DaldaVia.Common;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.Windows.Controls.Properties;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls
{
  [PartCreationPolicy(CreationPolicy.NonShared)]
  [ApplicationPartMetadata(Type = typeof(WebSite), InvariantFriendlyName = "Web Site", ApplicationPartConfigurationType = typeof(WebSiteConfiguration), ApplicationPartConfigurationViewType = typeof(WebSiteConfigurationView))]
  [TemplatePart(Name = "PART_Frame", Type = typeof(Frame))]  
  public class WebSite : ApplicationPart
  {
    public static readonly DependencyProperty UriProperty =
      DependencyProperty.Register("Uri", typeof(string), typeof(WebSite), new PropertyMetadata(null, OnUriChanged)); 

    public static readonly DependencyProperty ErrorProperty =
      DependencyProperty.Register("Error", typeof(string), typeof(WebSite), new PropertyMetadata(null));

    private Frame frame;

    static WebSite()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(WebSite), new FrameworkPropertyMetadata(typeof(WebSite)));
    }

    public WebSite()
    {
      DefaultDockPosition = DockPosition.Top;
    }

    public string Uri
    {
      get { return (string)GetValue(UriProperty); }
      set { SetValue(UriProperty, value); }
    }

    public string Error
    {
      get { return (string)GetValue(ErrorProperty); }
      set { SetValue(ErrorProperty, value); }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      frame = GetTemplateChild("PART_Frame") as Frame;

      // Marking the failure handled stops the navigation exception from propagating after it has
      // been logged and shown through Error.
      frame.NavigationFailed += (sender, e) =>
      {
        ShowException(e.Exception);
        e.Handled = true;
      };

      UpdateFrame();
    }

    public override void LoadConfiguration(ConfigurationViewModel configuration)
    {
      base.LoadConfiguration(configuration);

      // Only a WebSiteConfiguration supplies a Uri, and other configuration types leave the
      // current address as it is; assigning Uri reloads the frame through OnUriChanged.
      WebSiteConfiguration webSiteConfig = configuration as WebSiteConfiguration;

      if (webSiteConfig != null)
      {
        Uri = webSiteConfig.Uri;
      }
    }

    private static void OnUriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      WebSite control = (WebSite)d;

      control.UpdateFrame();
    }

    private async void UpdateFrame()
    {
      try
      {
        Error = string.Empty;

        if (frame != null)
        { 
          // A null Uri clears the frame but does not change its visibility, so a frame collapsed
          // by an earlier error stays collapsed.
          if (Uri == null)
          {
            frame.Source = null;
          }
          else
          {
            // A relative or malformed string makes the Uri constructor throw, and the catch below
            // turns that into an Error message.
            frame.Source = new System.Uri(Uri, UriKind.Absolute);
            frame.Visibility = Visibility.Visible;
          }
        }
      }
      catch (Exception ex)
      {
        ShowException(ex);
      }
    }

    private void ShowException(Exception ex)
    {
      Logger.Write(LogLevel.Error, ex);

      if (frame != null)
      {
        frame.Visibility = Visibility.Collapsed;
      }

      Error = string.Format(Properties.Resources.WebSite_SiteNotAvailable, Uri, ex.Message);
    }

    private void ShowException(ValidationError e)
    {
      Logger.Write(LogLevel.Error, e.Exception);

      if (frame != null)
      {
        frame.Visibility = Visibility.Collapsed;
      }

      Error = string.Format(Properties.Resources.WebSite_SiteNotAvailable, Uri, e.ErrorContent);
    }
  }
}
