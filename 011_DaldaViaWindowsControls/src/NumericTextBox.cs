/*
 * Edits a nullable decimal through a text field, keeping the Text and Value dependency properties
 * in step. User text goes through OnTextChanged into ParseValue, which accepts k/m multipliers and
 * percent signs; the result is stored in Value and written back formatted by PrintValue. Value
 * changes flow the other way through OnValueChanged. The updatingText flag marks text the control
 * writes itself so it is not parsed again, templateApplied blocks all syncing until
 * OnApplyTemplate, and parse failures are kept as a message exposed through IDataErrorInfo.
 */
namespace DaldaVia.Windows.Controls
{
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// OnApplyTemplate looks this part up only to select all its text on focus; a template without
	/// it still works, just without that behaviour.
	/// </summary>
	[TemplatePart(Name = "PART_InputTextBox", Type = typeof(TextBox))]
	public class NumericTextBox : Control, IDataErrorInfo
	{
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal?), typeof(NumericTextBox), new PropertyMetadata(null, OnValueChanged));
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(NumericTextBox), new PropertyMetadata(null, OnTextChanged));

		// This is only used fro the editor to correctly format the displayed value. Must not influence the way the value is stored in the database.
		public static readonly DependencyProperty FormatPatternProperty = DependencyProperty.Register("FormatPattern", typeof(string), typeof(NumericTextBox), new PropertyMetadata(null, OnFormatPatternChanged));
		public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(NumericTextBox), new PropertyMetadata(true));
		public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(NumericTextBox), new PropertyMetadata(TextAlignment.Left));

		/// <summary>
		/// The lazy Value group leaves a trailing k, K, m, M or percent sign to Postfix, so "2.5k"
		/// splits into "2.5" and "k".
		/// </summary>
		private static Regex numberParseRegex = new Regex(@"^\s*(?<Value>.*?)\s*(?<Postfix>[mMkK%\u066A]?)\s*$");
		/// <summary>
		/// In currency mode only k or m preceded by whitespace counts as a postfix: "5 k" yields
		/// Value "5" and Postfix " k", while "5k" stays whole in Value and then fails the currency
		/// parse. Percent signs are not recognised here.
		/// </summary>
		private static Regex currencyParseRegex = new Regex(@"^\s*(?<Value>.*?)\s*(?<Postfix>(\s[mMkK])?)\s*$");

		/// <summary>
		/// Message from the last failed update, or null after a successful one; the IDataErrorInfo
		/// members return it for every column.
		/// </summary>
		private string error;
		private bool templateApplied = false;
		/// <summary>
		/// True while the control writes Text itself, telling OnTextChanged not to parse that text.
		/// </summary>
		private bool updatingText = false;

		static NumericTextBox()
		{
			// Points the default style key at this type so its theme style and template are found.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericTextBox), new FrameworkPropertyMetadata(typeof(NumericTextBox)));
		}

		public NumericTextBox()
		{
		}

		public decimal? Value
		{
			get { return (decimal?)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public string FormatPattern
		{
			get { return (string)GetValue(FormatPatternProperty); }
			set { SetValue(FormatPatternProperty, value); }
		}

		public bool IsEditable
		{
			get { return (bool)GetValue(IsEditableProperty); }
			set { SetValue(IsEditableProperty, value); }
		}

		public TextAlignment TextAlignment
		{
			get { return (TextAlignment)GetValue(TextAlignmentProperty); }
			set { SetValue(TextAlignmentProperty, value); }
		}

		public string Error { get { return this.error; } }

		public string this[string columnName]
		{
			get { return this.error; }
		}

		/// <summary>
		/// Formats with the current culture; without a pattern it uses grouping and no decimals, so
		/// 1234.6 becomes "1,235" where the comma is the group separator. Null yields an empty
		/// string.
		/// </summary>
		public static string PrintValue(string formatPattern, decimal? value)
		{
			if (value.HasValue)
			{
				if (!String.IsNullOrEmpty(formatPattern))
				{
					return value.Value.ToString(formatPattern);
				}
				return value.Value.ToString("#,##0");
			}
			return String.Empty;
		}

		public static decimal? ParseValue(string formatPattern, string text)
		{
			if (String.IsNullOrEmpty(text))
			{
				return null;
			}
			// A pattern starting with c or C, as the standard currency format does, switches to
			// currency parsing.
			bool parseMoney = !String.IsNullOrEmpty(formatPattern) && formatPattern.StartsWith("c", StringComparison.InvariantCultureIgnoreCase);
			Match match = parseMoney ? currencyParseRegex.Match(text) : numberParseRegex.Match(text);
			if (!match.Success)
			{
				throw new Exception(Properties.Resources.NumericTextBox_InvalidNumber);
			}
			string value = match.Groups["Value"].Value;
			string postfix = match.Groups["Postfix"].Value.Trim();
			decimal? factor = null;
			switch (postfix)
			{
				case "k":
				case "K":
					factor = 1000.0m;
					break;

				case "m":
				case "M":
					factor = 1000000.0m;
					break;

				case "%":
				case "٪":
					factor = 0.01m;
					break;
			}

			decimal decimalValue;
			if (parseMoney)
			{
				if (!decimal.TryParse(value, NumberStyles.Currency, Thread.CurrentThread.CurrentCulture.NumberFormat, out decimalValue))
				{
					throw new Exception(Properties.Resources.NumericTextBox_InvalidNumber);
				}
			}
			else
			{
				// Tries the default number style first, then falls back to NumberStyles.Any, both
				// with the current culture.
				if (!decimal.TryParse(value, out decimalValue) && !decimal.TryParse(value, NumberStyles.Any, Thread.CurrentThread.CurrentCulture.NumberFormat, out decimalValue))
				{
					throw new Exception(Properties.Resources.NumericTextBox_InvalidNumber);
				}
			}
			// The multiplier is applied after parsing: "12%" gives 12 × 0.01 = 0.12, and "2.5k"
			// gives 2500 where '.' is the decimal separator.
			if (factor.HasValue)
			{
				decimalValue *= factor.Value;
			}
			return decimalValue;
		}

		private void SetTextFromValue(string text)
		{
			// The finally block clears the flag even if setting Text throws, so later user edits
			// are still parsed.
			this.updatingText = true;
			try
			{
				this.Text = text;
			}
			finally
			{
				this.updatingText = false;
			}
		}

		/// <summary>
		/// Maps only the exact single letters k/K and m/M to the multipliers ParseValue uses;
		/// percent signs and anything else give null.
		/// </summary>
		public static decimal? FindFactor(string factorText)
		{
			if (factorText == "m" || factorText == "M")
			{
				return 1000000.0m;
			}
			if (factorText == "k" || factorText == "K")
			{
				return 1000.0m;
			}
			return null;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			TextBox textBox = this.GetTemplateChild("PART_InputTextBox") as TextBox;
			if (textBox != null)
			{
				textBox.GotFocus += (sender, e) => ((TextBox)sender).SelectAll();
			}
			this.templateApplied = true;
			// Text set before the template was applied is replaced here by the formatted current
			// Value.
			this.SetTextFromValue(NumericTextBox.PrintValue(this.FormatPattern, this.Value));
		}

		protected static void OnValueChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
		{
			NumericTextBox ctrl = source as NumericTextBox;
			try
			{
				if (ctrl != null && ctrl.templateApplied)
				{
					decimal? value = (decimal?)eventArgs.NewValue;
					if (value.HasValue)
					{
						ctrl.SetTextFromValue(NumericTextBox.PrintValue(ctrl.FormatPattern, value.Value));
					}
					else
					{
						// This assignment bypasses the updatingText guard, so OnTextChanged parses
						// the empty text to null, which matches Value and leaves it unchanged.
						ctrl.Text = String.Empty;
					}
				}
				ctrl.error = null;
			}
			catch (Exception ex)
			{
				ctrl.error = ex.Message;
			}
		}

		protected static void OnTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
		{
			NumericTextBox ctrl = source as NumericTextBox;
			try
			{
				if (ctrl != null && ctrl.templateApplied && !ctrl.updatingText)
				{
					ctrl.Value = NumericTextBox.ParseValue(ctrl.FormatPattern, eventArgs.NewValue as string);
					// Writing the formatted text back re-enters this callback, which leaves Value as it is.
					// A failed parse leaves Value unchanged and only records the message.
					ctrl.SetTextFromValue(NumericTextBox.PrintValue(ctrl.FormatPattern, ctrl.Value));
				}
				ctrl.error = null;
			}
			catch (Exception ex)
			{
				// On a failed parse Text keeps what the user typed, so the message stands beside
				// the invalid input.
				ctrl.error = ex.Message;
			}
		}

		protected static void OnFormatPatternChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
		{
			NumericTextBox ctrl = source as NumericTextBox;
			if (ctrl != null && ctrl.templateApplied)
			{
				// Only a non-null Value is reformatted, so an empty field stays empty; the new
				// pattern is taken from the event arguments.
				if (ctrl.Value.HasValue)
				{
					string formatPattern = eventArgs.NewValue as string;
					ctrl.SetTextFromValue(NumericTextBox.PrintValue(formatPattern, ctrl.Value));
				}
			}
		}
	}

}
