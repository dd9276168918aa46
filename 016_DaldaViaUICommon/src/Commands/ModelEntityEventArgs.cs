using System.Windows;
using DaldaVia.Data;

namespace DaldaVia.UI.Common.Commands
{
	/// <summary>
	/// Derives from FrameworkElement rather than EventArgs, so each setting below is a dependency
	/// property that can be declared and data-bound in XAML.
	/// </summary>
	public class ModelEntityEventArgs : FrameworkElement
	{
		#region public Fields

		/// <summary>
		///     Interpret ModelEntityName
		///     ModelEntityName is for the XamlModularityEngine to open a M_/MW_ Form from a given Model Entity Name.
		///     The Name of a entityModel can be written as "User" or "AttendanceType".
		/// </summary>
		public static readonly DependencyProperty ModelEntityNameProperty =
			DependencyProperty.Register("ModelEntityName", typeof (string), typeof (ModelEntityEventArgs),
				new PropertyMetadata(null));

		/// <summary>
		///     Interpret RawEntityUUID
		///     The responsible instance for loading the entity is determined with the help
		///     of ModelEntityName and an IDataContextConnectionManager instance.
		///     Useful to open a specific form with PreConfigured Values, also the DataContextConnection can be configured.
		/// </summary>
		public static readonly DependencyProperty EntityObjectUuidProperty =
			DependencyProperty.Register("EntityObjectUuid", typeof (string), typeof (ModelEntityEventArgs),
				new PropertyMetadata(null, OnEntityObjectUuidChanged));

		/// <summary>
		///     Used by the XamlModularityEngine,
		///     if defined it will show a M_/MW_ with the given EntityObject.
		///     If EntityObjectUuid is set this will be overriden by the entity
		///     behind the EntityObjectUuid.
		///     Its useful for a pre loaded Forms. Like seen in AttendanceType->ManageView.xaml
		///     When EntityObject is defined the DataContextConnection Property cannot be used anymore.
		/// </summary>
		public static readonly DependencyProperty EntityObjectProperty =
			DependencyProperty.Register("EntityObject", typeof (EntityObject), typeof (ModelEntityEventArgs),
				new PropertyMetadata(null));

		/// <summary>
		///     Shown as Header in M_/MW_ Form.
		/// </summary>
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof (string), typeof (ModelEntityEventArgs),
				new PropertyMetadata(null));

		/// <summary>
		///     Interpret FormName
		///     The Name of the M_/MW_ Form.
		///     The actual name of a XAML File can be used to show a MW_ with a Significant Name
		///     Ex. MoveToAttendenceTypeViewItemCommand has FormName "MW_MoveToAttendenceTypeXamlButtonView"
		///     Also a complete Name can be used ("View/Moveto/MoveTo_AttendenceType_Detail/MW_MoveToAttendenceTypeXamlButtonView").
		/// </summary>
		public static readonly DependencyProperty FormNameProperty =
			DependencyProperty.Register("FormName", typeof (string), typeof (ModelEntityEventArgs),
				new PropertyMetadata(null));

		/// <summary>
		///     Holds the Source Presenter of the Form Calling.
		/// </summary>
		public static readonly DependencyProperty CommandSourceProperty =
			DependencyProperty.Register("CommandSource", typeof (object), typeof (ModelEntityEventArgs),
				new PropertyMetadata(null));

		/// <summary>
		///     Holds the Name of the DataContextConnection to open the Entity with.
		/// </summary>
		public static readonly DependencyProperty DataContextConnectionProperty =
			DependencyProperty.Register("DataContextConnectionName", typeof (string), typeof (ModelEntityEventArgs),
				new PropertyMetadata(null));

		#endregion

		#region public Properties

		/// <summary>
		///     Interpret ModelEntityName
		///     ModelEntityName is for the XamlModularityEngine to open a M_/MW_ Form from a given Model Entity Name.
		///     The Name of a entityModel can be written as "User" or "AttendanceType".
		/// </summary>
		public string ModelEntityName
		{
			// SetValue rejects values of the wrong type for a dependency property, so this cast
			// only ever sees a string or null.
			get { return (string) GetValue(ModelEntityNameProperty); }
			// Keep these wrappers to a bare GetValue and SetValue: XAML loading and bindings write
			// the dependency property directly and skip the CLR setter, so extra logic here would
			// not run.
			set { SetValue(ModelEntityNameProperty, value); }
		}

		/// <summary>
		///     Interpret RawEntityUUID
		///     The responsible instance for loading the entity is determined with the help
		///     of ModelEntityName and an IDataContextConnectionManager instance.
		///     Useful to open a specific form with PreConfigured Values, also the DataContextConnection can be configured.
		/// </summary>
		public string EntityObjectUuid
		{
			get { return (string) GetValue(EntityObjectUuidProperty); }
			set { SetValue(EntityObjectUuidProperty, value); }
		}

		/// <summary>
		///     Used by the XamlModularityEngine,
		///     if defined it will show a M_/MW_ with the given EntityObject.
		///     If EntityObjectUuid is set this will be overriden by the entity
		///     behind the EntityObjectUuid.
		///     Its useful for a pre loaded Forms. Like seen in AttendanceType->ManageView.xaml
		///     When EntityObject is defined the DataContextConnection Property cannot be used anymore.
		/// </summary>
		public EntityObject EntityObject
		{
			// Null when unset, as the default metadata is null for every reference-typed property
			// here.
			get { return (EntityObject) GetValue(EntityObjectProperty); }
			set { SetValue(EntityObjectProperty, value); }
		}

		/// <summary>
		///     Shown as Header in M_/MW_ Form.
		/// </summary>
		public string Title
		{
			get { return (string) GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		/// <summary>
		///     Interpret FormName
		///     The Name of the M_/MW_ Form.
		///     The actual name of a XAML File can be used to show a MW_ with a Significant Name
		///     Ex. MoveToAttendenceTypeViewItemCommand has FormName "MW_MoveToAttendenceTypeXamlButtonView"
		///     Also a complete Name can be used ("View/Moveto/MoveTo_AttendenceType_Detail/MW_MoveToAttendenceTypeXamlButtonView").
		/// </summary>
		public string FormName
		{
			get { return (string) GetValue(FormNameProperty); }
			set { SetValue(FormNameProperty, value); }
		}

		/// <summary>
		///     Holds the Source Presenter of the Form Calling.
		/// </summary>
		public object CommandSource
		{
			// Typed object, so no cast is needed and any value can be stored.
			get { return GetValue(CommandSourceProperty); }
			set { SetValue(CommandSourceProperty, value); }
		}

		/// <summary>
		///     Holds the Name of the DataContextConnection to open the Entity with.
		/// </summary>
		public string DataContextConnectionName
		{
			// Registered as "DataContextConnectionName", the wrapper's name, not the name the
			// field suggests.
			get { return (string) GetValue(DataContextConnectionProperty); }
			set { SetValue(DataContextConnectionProperty, value); }
		}

		/// <summary>
		/// Registered with default false, so Silent reads false unless explicitly set.
		/// </summary>
		public static readonly DependencyProperty SilentProperty =
			DependencyProperty.Register("Silent", typeof (bool), typeof (ModelEntityEventArgs),
				new PropertyMetadata(false));

		public bool Silent
		{
			// Unboxing never meets null: the default is false and SetValue rejects null for a bool
			// property.
			get { return (bool) GetValue(SilentProperty); }
			set { SetValue(SilentProperty, value); }
		}

		#endregion

		#region Events

		private static void OnEntityObjectUuidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		#endregion
	}
}
