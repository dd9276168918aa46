/*
 * Holds one column mapping's advanced settings as dependency properties, so the dialog can bind to
 * them directly and edits land in the view model. The constructor fills a fixed list of selectable
 * source value types. The view assigns SubmitDialogCommand after construction. Validate overrides
 * a base-class hook that receives either one property name or an empty name. It checks each of the
 * four formula and expression strings it covers with ExpressionCompiler.ValidateExpression and
 * returns an exception message, or an empty string when every check passes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Import;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Import
{
	/// <summary>
	/// NonShared makes MEF create a new instance for every import, so each dialog starts from the
	/// registered defaults and shares no state with other mappings.
	/// </summary>
	[Export, PartCreationPolicy(CreationPolicy.NonShared)]
	public class ColumnAdvancedOptionsViewModel : ViewModel
	{
		/// <summary>
		/// The four string properties default to the empty string, so Validate skips a formula the
		/// user never filled in.
		/// </summary>
		public static readonly DependencyProperty PreprocessFormulaProperty = DependencyProperty.Register("PreprocessFormula", typeof(string), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty PostprocessFormulaProperty = DependencyProperty.Register("PostprocessFormula", typeof(string), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty HandleOnInsertExpressionProperty = DependencyProperty.Register("HandleOnInsertExpression", typeof(string), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty HandleOnUpdateExpressionProperty = DependencyProperty.Register("HandleOnUpdateExpression", typeof(string), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty OptionalProperty = DependencyProperty.Register("Optional", typeof(bool), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(false));
		public static readonly DependencyProperty IsKeyProperty = DependencyProperty.Register("IsKey", typeof(bool), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(false));
		public static readonly DependencyProperty IsPropertyMappingProperty = DependencyProperty.Register("IsPropertyMapping", typeof(bool), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(false));
		/// <summary>
		/// TargetEntity and MappingName are registered without metadata, so they stay null until a
		/// caller sets them.
		/// </summary>
		public static readonly DependencyProperty TargetEntityProperty = DependencyProperty.Register("TargetEntity", typeof(ModelEntityBase), typeof(ColumnAdvancedOptionsViewModel), null);
		public static readonly DependencyProperty MappingNameProperty = DependencyProperty.Register("MappingName", typeof(string), typeof(ColumnAdvancedOptionsViewModel), null);
		/// <summary>
		/// The type is nullable, so null is allowed, but the registered default is Default.
		/// </summary>
		public static readonly DependencyProperty SourceColumnTypeProperty = DependencyProperty.Register("SourceColumnType", typeof(ImportColumnType?), typeof(ColumnAdvancedOptionsViewModel), new PropertyMetadata(ImportColumnType.Default));

		/// <summary>
		/// Created once per instance and filled in the constructor, so the Add calls below set the
		/// order in which the types are listed.
		/// </summary>
		private ObservableCollection<ImportColumnType> sourceColumnTypes = new ObservableCollection<ImportColumnType>();

		public ColumnAdvancedOptionsViewModel()
		{
			// The types the import engine parses (Default: from the target property); integers are Numeric,
			// XML and binary targets are read as Text.
			sourceColumnTypes.Add(ImportColumnType.Default);
			sourceColumnTypes.Add(ImportColumnType.Text);
			sourceColumnTypes.Add(ImportColumnType.Boolean);
			sourceColumnTypes.Add(ImportColumnType.Numeric);
			sourceColumnTypes.Add(ImportColumnType.DateTime);
		}

		public string PostprocessFormula
		{
			get { return (string)this.GetValue(PostprocessFormulaProperty); }
			set { this.SetValue(PostprocessFormulaProperty, value); }
		}

		public string PreprocessFormula
		{
			get { return (string)this.GetValue(PreprocessFormulaProperty); }
			set { this.SetValue(PreprocessFormulaProperty, value); }
		}

		public string HandleOnInsertExpression
		{
			get { return (string)this.GetValue(HandleOnInsertExpressionProperty); }
			set { this.SetValue(HandleOnInsertExpressionProperty, value); }
		}

		public string HandleOnUpdateExpression
		{
			get { return (string)this.GetValue(HandleOnUpdateExpressionProperty); }
			set { this.SetValue(HandleOnUpdateExpressionProperty, value); }
		}

		public bool Optional
		{
			get { return (bool)this.GetValue(OptionalProperty); }
			set { this.SetValue(OptionalProperty, value); }
		}

		public bool IsKey
		{
			get { return (bool)this.GetValue(IsKeyProperty); }
			set { this.SetValue(IsKeyProperty, value); }
		}

		public bool IsPropertyMapping
		{
			get { return (bool)this.GetValue(IsPropertyMappingProperty); }
			set { this.SetValue(IsPropertyMappingProperty, value); }
		}

		public ModelEntityBase TargetEntity
		{
			get { return (ModelEntityBase)this.GetValue(TargetEntityProperty); }
			set { this.SetValue(TargetEntityProperty, value); }
		}

		public string MappingName
		{
			get { return (string)this.GetValue(MappingNameProperty); }
			set { this.SetValue(MappingNameProperty, value); }
		}

		public ImportColumnType? SourceColumnType
		{
			get { return (ImportColumnType?)this.GetValue(SourceColumnTypeProperty); }
			set { this.SetValue(SourceColumnTypeProperty, value); }
		}

		/// <summary>
		/// Always returns the same collection instance, so a bound list keeps its items without
		/// being rebound.
		/// </summary>
		public ObservableCollection<ImportColumnType> SourceColumnTypes => sourceColumnTypes;

		/// <summary>
		/// Stays null until the view assigns it in its constructor.
		/// </summary>
		public ICommand SubmitDialogCommand { get; set; }

		/// <summary>
		/// Runs every check that applies and keeps only the most recent exception message in
		/// result.
		/// </summary>
		protected override string Validate(string property)
		{
			string result = string.Empty;
			// A null or empty property name means validate everything, so all four checks below
			// run in turn.
			if (property == "PreprocessFormula" || string.IsNullOrEmpty(property))
			{
				// An empty formula counts as valid and is never compiled.
				if (!string.IsNullOrEmpty(this.PreprocessFormula))
					try { ExpressionCompiler.ValidateExpression(this.PreprocessFormula); }
					catch (Exception ex) { result = ex.Message; }
			}
			// A later failure overwrites an earlier message: with an empty property name and both
			// the pre- and postprocess formulas invalid, only the postprocess message is returned.
			if (property == "PostprocessFormula" || string.IsNullOrEmpty(property))
			{
				if (!string.IsNullOrEmpty(this.PostprocessFormula))
					try { ExpressionCompiler.ValidateExpression(this.PostprocessFormula); }
					catch (Exception ex) { result = ex.Message; }
			}
			if (property == "HandleOnInsertExpression" || string.IsNullOrEmpty(property))
			{
				if (!string.IsNullOrEmpty(this.HandleOnInsertExpression))
					try { ExpressionCompiler.ValidateExpression(this.HandleOnInsertExpression); }
					catch (Exception ex) { result = ex.Message; }
			}
			if (property == "HandleOnUpdateExpression" || string.IsNullOrEmpty(property))
			{
				if (!string.IsNullOrEmpty(this.HandleOnUpdateExpression))
					try { ExpressionCompiler.ValidateExpression(this.HandleOnUpdateExpression); }
					catch (Exception ex) { result = ex.Message; }
			}
			// An empty string signals that every checked formula compiled without an exception.
			return result;

		}
	}
}
