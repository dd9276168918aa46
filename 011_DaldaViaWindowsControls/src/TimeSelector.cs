/*
 * Provides a WPF control whose template holds two text boxes that both edit one nullable Time
 * value. OnApplyTemplate attaches the same four handlers to each box. Focus selects all text,
 * leaving focus reloads the text from its binding, and arrow keys or the mouse wheel with a
 * modifier step Time by 15 minutes or one hour. Stepping keeps Time at zero or above and under one
 * day, and does nothing while Time is null. IsDuration is only stored here, and nothing in this
 * class reads it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DaldaVia.Windows.Controls
{
  [TemplatePart(Name = "PART_TimeTextBox", Type = typeof(TextBox))]
  [TemplatePart(Name = "PART_TimeTextBoxDuration", Type = typeof(TextBox))]
  public class TimeSelector : Control
  {
    public static readonly DependencyProperty TimeProperty =
        DependencyProperty.Register("Time", typeof(TimeSpan?), typeof(TimeSelector), new PropertyMetadata(null, OnTimeChanged));

    public static readonly DependencyProperty IsDurationProperty =
      DependencyProperty.Register("IsDuration", typeof(bool), typeof(TimeSelector), new PropertyMetadata(false)); 

    private TextBox timeTextBox;
    private TextBox timeTextBoxDuration;

    static TimeSelector()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSelector), new FrameworkPropertyMetadata(typeof(TimeSelector)));
    }

    public TimeSelector()
    {
    }

    public TimeSpan? Time
    {
      get { return (TimeSpan?)GetValue(TimeProperty); }
      set { SetValue(TimeProperty, value); }
    }

    public bool IsDuration
    {
      get { return (bool)GetValue(IsDurationProperty); }
      set { SetValue(IsDurationProperty, value); }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      timeTextBox = GetTemplateChild("PART_TimeTextBox") as TextBox;
      timeTextBox.GotFocus += TextBox_GotFocus;
      timeTextBox.LostFocus += TextBox_LostFocus;
      timeTextBox.PreviewKeyDown += TextBox_PreviewKeyDown;      
      timeTextBox.MouseWheel += TextBox_MouseWheel;

      timeTextBoxDuration = GetTemplateChild("PART_TimeTextBoxDuration") as TextBox;
      timeTextBoxDuration.GotFocus += TextBox_GotFocus;
      timeTextBoxDuration.LostFocus += TextBox_LostFocus;
      timeTextBoxDuration.PreviewKeyDown += TextBox_PreviewKeyDown;
      timeTextBoxDuration.MouseWheel += TextBox_MouseWheel;
    }

    private static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      TimeSelector control = (TimeSelector)d;
    }

    private void TextBox_GotFocus(object sender, RoutedEventArgs e)
    {
      ((TextBox)sender).SelectAll();
    }

    private void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
      // Pulls the current source value back into the text, so the box shows the value as the
      // binding formats it after editing; a box without a Text binding is left alone.
      if (((TextBox)sender).GetBindingExpression(TextBox.TextProperty) != null)
      {
        ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateTarget();
      }
    }

    private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Down || e.Key == Key.Up)
      {
        TimeSpan minutesToAdd = new TimeSpan(0, 15, 0);

        // Modifiers must equal Control alone for the one-hour step; Ctrl+Shift or other
        // combinations keep the 15-minute step.
        if (Keyboard.Modifiers == ModifierKeys.Control)
        {
          minutesToAdd = new TimeSpan(1,0,0);
        }

        if (Time.HasValue)
        {
          if (e.Key == Key.Down)
          {
            // Down never goes below zero: at 00:10 with a 15-minute step the value stays 00:10
            // rather than clamping to zero.
            if (Time.Value >= minutesToAdd)
            {
              Time = Time.Value.Subtract(minutesToAdd);
            }
          }
          else if (e.Key == Key.Up)
          {
            // Up must stay under 24 hours: 23:50 plus 15 minutes gives 24:05, so Time is left at
            // 23:50.
            if (Time.Value.Add(minutesToAdd) < new TimeSpan(1, 0, 0, 0))
            {
              Time = Time.Value.Add(minutesToAdd);
            }
          }
        }
        
        ((TextBox)sender).SelectAll();
        // Marking the key handled keeps the text box from moving the caret, even when Time is null
        // and nothing changed.
        e.Handled = true;
      }
      else if (e.Key == Key.Return)
      {        
        ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
      }
    }

    private void TextBox_MouseWheel(object sender, MouseWheelEventArgs e)
    {      
      // The wheel steps Time only with exactly Control (one hour) or exactly Shift (15 minutes);
      // without a modifier the event passes on untouched.
      if (Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Shift)
      {
        TimeSpan minutesToAdd = new TimeSpan(0, 15, 0);

        if (Keyboard.Modifiers == ModifierKeys.Control)
        {
          minutesToAdd = new TimeSpan(1, 0, 0);
        }

        if (Time.HasValue)
        {
          // Scrolling down (negative Delta) adds time and scrolling up subtracts, which is the
          // reverse of the arrow keys, with the same zero and 24-hour limits.
          if (e.Delta < 0)
          {
            if (Time.Value.Add(minutesToAdd) < new TimeSpan(1, 0, 0, 0))
            {
              Time = Time.Value.Add(minutesToAdd);
            }          
          }
          else if (e.Delta > 0)
          {
            if (Time.Value >= minutesToAdd)
            {
              Time = Time.Value.Subtract(minutesToAdd);
            }          
          }
        }

        ((TextBox)sender).SelectAll();
        e.Handled = true;
      }
    }
  }
}
