/*
 * Describes one wizard page: the control type to show, its title and description, and whether
 * going back and cancelling are allowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.Windows.Controls.Wizard
{
  public sealed class WizardPageDefinition : DependencyObject
  {
    /// <summary>
    /// Title and description are dependency properties so they can be bound; the other settings are
    /// plain properties without change notification.
    /// </summary>
    public static readonly DependencyProperty PageTitleProperty =
        DependencyProperty.Register("PageTitle", typeof(string), typeof(WizardPageDefinition), new PropertyMetadata(null));

    public static readonly DependencyProperty PageDescriptionProperty =
        DependencyProperty.Register("PageDescription", typeof(string), typeof(WizardPageDefinition), new PropertyMetadata(null));

    public WizardPageDefinition()
    {
      // Going back and cancelling default to enabled, so a page must turn them off explicitly.
      PreviousPageEnabled = true;
      CancelEnabled = true;
    }

    public Type PageControlType { get; set; }

    public string PageTitle
    {
      get { return (string)GetValue(PageTitleProperty); }
      set { SetValue(PageTitleProperty, value); }
    }

    public string PageDescription
    {
      get { return (string)GetValue(PageDescriptionProperty); }
      set { SetValue(PageDescriptionProperty, value); }
    }

    public bool PreviousPageEnabled { get; set; }

    public bool CancelEnabled { get; set; }
  }
}
