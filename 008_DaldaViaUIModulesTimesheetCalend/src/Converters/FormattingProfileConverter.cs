/*
 * Turns an entity object into a caption, a footer or a background brush for data binding, chosen
 * by a FormattingProperties name passed as the converter parameter. All instances read one static
 * configuration, which must be assigned before conversions produce anything but defaults. Caption
 * and footer are the raw results of configured expressions evaluated against the entity. For the
 * background, an expression result becomes a text key, and a brush is found or assigned for it. A
 * newly assigned entry is inserted into the visible and loaded background lists, so later calls
 * with the same key reuse its brush. Exceptions are logged and turned into null.
 */
using System.Linq;
using System;
using System.Windows;
using System.Windows.Data;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.UI.Modules.TimesheetCalendar.Configuration;
using FormattingPropertyValue = DaldaVia.UI.Modules.TimesheetCalendar.Configuration.FormattingPropertyValue;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using DaldaVia.UI.Common;
using DaldaVia.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using Expression = System.Linq.Expressions.Expression;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Converters
{
    public class FormattingProfileConverter : IValueConverter
    {
        /// <summary>
        /// Static, so assigning it changes formatting for every converter instance at once.
        /// </summary>
        private static FormattingProfileConfiguration formattingProfileConfiguration;

        public static FormattingProfileConfiguration FormattingProfileConfiguration
        {
            set { formattingProfileConfiguration = value; }
            get { return formattingProfileConfiguration; }
        }

        /// <summary>
        /// Visible entries that have a real brush, excluding the OutlookBarBorder resource, which
        /// is compared by reference. Their count picks the next palette colour.
        /// </summary>
        private static IEnumerable<FormattingPropertyValue> VisibleBackgroundValuesWithoutOutlookBorder
        {
            get
            {
                return FormattingProfileConfiguration.VisibleBackgroundValues.Where(b => b.Brush != null && b.Brush != (Brush)ApplicationResources.FindResource("OutlookBarBorder"));
            }
        }

        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                EntityObject entityObject = value as EntityObject;
                FormattingProperties parameterValue;
                // If parsing fails, hasValidParameter is false and parameterValue keeps the enum's
                // default. The flag is only used to decide on the neutral fallback below.
                bool hasValidParameter = Enum.TryParse(parameter.ToString(), out parameterValue);

                // Without an entity or a configuration, a background request still gets the
                // neutral brush, and every other property gets null.
                if (entityObject == null || FormattingProfileConfiguration == null)
                {
                    if (hasValidParameter && parameterValue == FormattingProperties.Background) //Neutral brush default
                        return (Brush)Application.Current.Resources["ColorNeutral"];
                    else
                        return null;
                }

               
                switch (parameterValue)
                {
                    case FormattingProperties.Caption:
                        return EvaluateExpression(entityObject, FormattingProfileConfiguration.CaptionExpression);
                    case FormattingProperties.Footer:
                        return EvaluateExpression(entityObject, FormattingProfileConfiguration.FooterExpression);
                    case FormattingProperties.Background:
                        string backgroundValueEvaluated = null;
                        object result = EvaluateExpression(entityObject, FormattingProfileConfiguration.BackgroundExpression);

                        if(result != null)
                            backgroundValueEvaluated = result.ToString();
                        // A null result and an empty string both lead to the neutral brush, so a
                        // missing or failing background expression shows as neutral.
                        if (backgroundValueEvaluated == null || string.IsNullOrEmpty(backgroundValueEvaluated))
                            return (Brush)Application.Current.Resources["ColorNeutral"];

                        // This block runs only when no visible entry has this key with a usable
                        // brush. Otherwise control goes straight to the final lookup, which reuses
                        // the existing brush.
                        if (FormattingProfileConfiguration.VisibleBackgroundValues.Where(b => b.EvaluatedKey.ToString().Equals(backgroundValueEvaluated) && b.Brush != null && b.Brush != (Brush)ApplicationResources.FindResource("OutlookBarBorder")).Count() == 0)
                        {
                            SolidColorBrush newColor = null;

                            // dohvati FormattingValue po key-u od stvarnih vrijednosti formatiranja
                            var backgroundValue = FormattingProfileConfiguration.LoadedBackgroundValues.FirstOrDefault(b => b.EvaluatedKey.ToString() == backgroundValueEvaluated);

                            // The first match wins. Its Value then decides the brush: a Color is
                            // wrapped in a new SolidColorBrush, a Brush is cast to
                            // SolidColorBrush, and null takes the next palette colour.
                            if(backgroundValue == null)
                            {
                                // ako ne postoji, dohvati FormattingValue po key-u od svih od sve opcije formatiranja
                                backgroundValue = FormattingProfileConfiguration.BackgroundValues.FirstOrDefault(b => b.EvaluatedKey.ToString() == backgroundValueEvaluated);

                                if(backgroundValue == null)
                                {
                                    // ako ne postoji, dohvati FormattingValue po key-u od trenutno vidljivih opcija formatiranja
                                    backgroundValue = FormattingProfileConfiguration.VisibleBackgroundValues.FirstOrDefault(b => b.EvaluatedKey.ToString() == backgroundValueEvaluated);
                                }
                            }

                            // Palette names run Color1 to Color32 in a cycle. With 0 usable
                            // visible entries it is Color2, with 30 it is Color32, and with 31 it
                            // is (32 % 32) + 1, which is Color1.
                            if (backgroundValue == null)
                            {
                                // ako ne postoji FormattingValue od trenutnih i od svih vrijednosti, kreiraj novu
                                newColor = (SolidColorBrush)Application.Current.Resources["Color" + ((VisibleBackgroundValuesWithoutOutlookBorder.Count() + 1) % 32 + 1)];
                                // The new entry stores the key text and the palette colour, so it
                                // has a Color value if it is resolved again.
                                backgroundValue = new FormattingPropertyValue(backgroundValueEvaluated, newColor.Color, null, null);
                            }
                            else if (backgroundValue.Value is Color)
                                newColor = new SolidColorBrush((Color)backgroundValue.Value);
                            else if (backgroundValue.Value is Brush)
                                newColor = (SolidColorBrush)backgroundValue.Value;
                            else if (backgroundValue.Value == null) // ako je veličina, ne pišemo boju u key, nego ju nastavljamo birati sekvenciono, kroz palletu boja u App.xaml
                                newColor = (SolidColorBrush)Application.Current.Resources["Color" + ((VisibleBackgroundValuesWithoutOutlookBorder.Count() + 1) % 32 + 1)];

                            // This assignment also changes an entry that already sits in a
                            // configuration list. A visible entry whose brush was null or the
                            // border brush is repaired in place rather than inserted again.
                            backgroundValue.Brush = newColor;

                            // Insertion is by position rather than by sorting afterwards.
                            if (!FormattingProfileConfiguration.VisibleBackgroundValues.Contains(backgroundValue))
                            {
                                int index = 0;
                                // The index is the number of entries that must come before the new
                                // one. With OrderByValue, larger KeyFigureValue comes first, then
                                // greater HasValue, then ascending key text. Otherwise the order
                                // is key text ascending, then larger KeyFigureValue, then greater
                                // HasValue. For example, if the visible keys are "A" and "C", a
                                // new "B" gets index 1 under key ordering.
                                if (DaldaViaApplication.Current.ApplicationSettings.FormattingProfilesSettings.OrderByValue)
                                    index = FormattingProfileConfiguration.VisibleBackgroundValues.Where(b => b.KeyFigureValue.CompareTo(backgroundValue.KeyFigureValue) > 0 || (b.KeyFigureValue.CompareTo(backgroundValue.KeyFigureValue) == 0 && b.HasValue.CompareTo(backgroundValue.HasValue) > 0) || (b.KeyFigureValue.CompareTo(backgroundValue.KeyFigureValue) == 0 && b.HasValue.CompareTo(backgroundValue.HasValue) == 0 && b.EvaluatedKey.ToString().CompareTo(backgroundValueEvaluated.ToString()) < 0)).Count();
                                else
                                    index = FormattingProfileConfiguration.VisibleBackgroundValues.Where(b => b.EvaluatedKey.ToString().CompareTo(backgroundValueEvaluated.ToString()) < 0 || (b.EvaluatedKey.ToString().CompareTo(backgroundValueEvaluated.ToString()) == 0 && b.KeyFigureValue.CompareTo(backgroundValue.KeyFigureValue) > 0) || (b.EvaluatedKey.ToString().CompareTo(backgroundValueEvaluated.ToString()) == 0 && b.KeyFigureValue.CompareTo(backgroundValue.KeyFigureValue) == 0 && b.HasValue.CompareTo(backgroundValue.HasValue) > 0)).Count();
                                FormattingProfileConfiguration.VisibleBackgroundValues.Insert(index, backgroundValue);
                                // Adding the entry to the loaded list lets the first lookup above
                                // find it on later calls.
                                FormattingProfileConfiguration.LoadedBackgroundValues.Add(backgroundValue);
                            }
                        }
                        // Both paths end here. The returned brush belongs to the first visible
                        // entry whose key text equals the evaluated value.
                        return FormattingProfileConfiguration.VisibleBackgroundValues.FirstOrDefault(b => b.EvaluatedKey.ToString().Equals(backgroundValueEvaluated)).Brush;
                }
            }
            catch (Exception e)
            {
                Logger.Write(LogLevel.Error, e);
                return null;
            }

            // Reached for parsed parameter values other than Caption, Footer and Background.
            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IValueConverter Members

        /// <summary>
        /// Returns null for an empty expression. With no selected data context connection, the
        /// entity evaluates the expression on its own. With a connection, that connection's
        /// environment is passed and the query parameters are null. Evaluation errors are logged
        /// here and give null, so Convert treats them like an empty result.
        /// </summary>
        private object EvaluateExpression(EntityObject entityObject, string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return null;
            }

            try
            {
                if(FormattingProfileConfiguration.SelectedDataContextConnection == null)
                     return entityObject.Evaluate<object>(expression);
                else
                     return entityObject.Evaluate<object>(expression, FormattingProfileConfiguration.SelectedDataContextConnection.DataContext.Environment, (IEnumerable<QueryParameter>)null);
            }
            catch(Exception e)
            {
                Logger.Write(LogLevel.Error, e);
                return null;
            }
        }
    }
}
