/*
 * Holds a serializable calendar view mode and an ordering flag for tile view settings, and raises
 * property-change notifications so bindings refresh. The stored mode is never WorkWeek, because
 * both the getter and the setter fold it into Week. The three boolean properties expose Month,
 * Week and Day as mutually exclusive switches, and each one works through the mode setter.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace DaldaVia.UI.Common.Settings
{
	[Serializable()]
	[DataContract]
	public class FormattingProfileSettings : TileViewSettings
	{
		/// <summary>
		/// Setting WorkWeek stores Week. If Week was already stored, the comparison against
		/// WorkWeek still differs, so all four notifications fire with no visible change.
		/// </summary>
		[DataMember]
		public CalendarViewMode FormattingProfileViewMode
		{
			get 
			{
				if (this.formattingProfileViewMode == CalendarViewMode.WorkWeek)
				{
					return CalendarViewMode.Week;
				}
				return this.formattingProfileViewMode; 
			}
			set
			{
				if (this.formattingProfileViewMode != value)
				{
					this.formattingProfileViewMode = value;
					if (this.formattingProfileViewMode == CalendarViewMode.WorkWeek)
					{
						this.formattingProfileViewMode = CalendarViewMode.Week;
					}

					OnPropertyChanged("FormattingProfileViewMode");
					OnPropertyChanged("ViewModeIsMonth");
					OnPropertyChanged("ViewModeIsWeek");
					OnPropertyChanged("ViewModeIsDay");
				}
			}
		}
		private CalendarViewMode formattingProfileViewMode = CalendarViewMode.Month;

		#region Bindings


		/// <summary>
		/// Setting false is ignored, so unchecking one option leaves the mode as it is until
		/// another option is set to true.
		/// </summary>
		public bool ViewModeIsMonth
		{
			get
			{
				return this.FormattingProfileViewMode == CalendarViewMode.Month;
			}
			set
			{
				if (value) this.FormattingProfileViewMode = CalendarViewMode.Month;
			}
		}

		public bool ViewModeIsWeek
		{
			get
			{
				return this.FormattingProfileViewMode == CalendarViewMode.Week;
			}
			set
			{
				if (value) this.FormattingProfileViewMode = CalendarViewMode.Week;
			}
		}

		public bool ViewModeIsDay
		{
			get
			{
				return this.FormattingProfileViewMode == CalendarViewMode.Day;
			}
			set
			{
				if (value) this.FormattingProfileViewMode = CalendarViewMode.Day;
			}
		}
		#endregion
		public FormattingProfileSettings() { }

		[DataMember]
		public bool OrderByValue
		{
			get
			{
				return this.orderByValue;
			}
			set
			{
				if (this.orderByValue != value)
				{
					this.orderByValue = value;
					OnPropertyChanged("OrderByValue");
				}
			}
		}
		bool orderByValue = true;

	}
}
