/*
 * Adds two serializable detail levels, one for condensation and one for map size, to the signal
 * detail settings. Each level changes only through its property setter. The setter skips equal
 * values; otherwise it raises its own name plus the three matching boolean names, so the Low,
 * Medium and High switches stay in step. Setting a switch to true writes that level, and setting
 * it to false does nothing.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace DaldaVia.UI.Common.Settings
{
	[Serializable()]
	[DataContract]
	public class LocationSignalDetailsSettings : SignalDetailsSettings
	{
		#region Properties

		[DataMember]
		public DetailLevel CondensationLevel
		{
			get 
			{ 
				return this.condensationLevel; 
			}
			set
			{
				if (this.condensationLevel != value)
				{
					this.condensationLevel = value;

					OnPropertyChanged("CondensationLevel");
					OnPropertyChanged("CondensationLevelIsLow");
					OnPropertyChanged("CondensationLevelIsMedium");
					OnPropertyChanged("CondensationLevelIsHigh");
				}
			}
		}
		/// <summary>
		/// Starts at DetailLevel's default value, since no initializer is given.
		/// </summary>
		DetailLevel condensationLevel;

		[DataMember]
		public DetailLevel MapSizeLevel
		{
			get
			{
				return this.mapSizeLevel;
			}
			set
			{
				if (this.mapSizeLevel != value)
				{
					this.mapSizeLevel = value;

					OnPropertyChanged("MapSizeLevel");
					OnPropertyChanged("MapSizeLevelIsLow");
					OnPropertyChanged("MapSizeLevelIsMedium");
					OnPropertyChanged("MapSizeLevelIsHigh");
				}
			}
		}
		DetailLevel mapSizeLevel;
		#endregion
		#region Bindings

		/// <summary>
		/// The getter reads through CondensationLevel, so it reflects a change made through the
		/// level property or through either of the other two switches.
		/// </summary>
		public bool CondensationLevelIsLow
		{
			get { return this.CondensationLevel == DetailLevel.Low; }
			set { if (value) CondensationLevel = DetailLevel.Low; }
		}

		public bool CondensationLevelIsMedium
		{
			get { return this.CondensationLevel == DetailLevel.Medium; }
			set { if (value) CondensationLevel = DetailLevel.Medium; }
		}

		public bool CondensationLevelIsHigh
		{
			get { return this.CondensationLevel == DetailLevel.High; }
			set { if (value) CondensationLevel = DetailLevel.High; }
		}

		public bool MapSizeLevelIsLow
		{
			get { return this.MapSizeLevel == DetailLevel.Low; }
			set { if (value) MapSizeLevel = DetailLevel.Low; }
		}

		public bool MapSizeLevelIsMedium
		{
			get { return this.MapSizeLevel == DetailLevel.Medium; }
			set { if (value) MapSizeLevel = DetailLevel.Medium; }
		}

		public bool MapSizeLevelIsHigh
		{
			get { return this.MapSizeLevel == DetailLevel.High; }
			set { if (value) MapSizeLevel = DetailLevel.High; }
		}
		#endregion
	}
}
