using ZalroDex.Common.Serialization;
using ZalroDex.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroDex.Common.Models
{
	/// <summary>
	/// Stored document of when a menu design shows; unknown fields in stored documents are skipped
	/// on load rather than failing deserialization.
	/// </summary>
	[BsonIgnoreExtraElements]
	public class MenuDesignSchedule
	{
		/// <summary>
		/// Lists start empty so the recurrence code can call Contains and Count without null
		/// checks.
		/// </summary>
		public MenuDesignSchedule()
		{
			OnDays = new List<string>();
            MenusToDisplayOn = new List<string>();
			StartMenuDesign = new List<string>();
			StopMenuDesign = new List<string>();
		}

		[BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
		public string Id { get; set; }
		public string CompanyId { get; set; }
		public string CompanyName { get; set; }
		public string LocationId { get; set; }
		public string LocationName { get; set; }

		public string ScheduleName { get; set; }
		public bool Active { get; set; }
		[PrivateApiData]
		public List<string> MenusToDisplayOn { get; set; }

		public List<string> StartMenuDesign { get; set; }
		public List<string> StopMenuDesign { get; set; }

		public DateTime MenuDesignStartDate { get; set; }
		[BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
		public DateTime MenuDesignStartTime { get; set; }
		public DateTime MenuDesignStopDate { get; set; }
		[BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
		public DateTime MenuDesignStopTime { get; set; }

		public string MenuDesignStartDateString { get; set; }
		public string MenuDesignStartTimeString { get; set; }
		public string MenuDesignStopDateString { get; set; }
		public string MenuDesignStopTimeString { get; set; }

		public string MenuDesignScheduleTimeZone { get; set; }

		public bool UseOpeningForStartTime { get; set; }
		public bool UseClosingForStopTime { get; set; }
		public bool UseSunsetForStartTime { get; set; }
		public bool UseSunsetForStopTime { get; set; }
		public int SunsetMinuteOffset { get; set; }

		public bool Recurring { get; set; }
		public string RecurrencePattern { get; set; }
		public bool MultipleDailyOccurrences { get; set; }
		public int? MinuteFrequency { get; set; }
		public int? MinutelyDuration { get; set; }
		public int? DailyFrequency { get; set; }
		public int? WeeklyFrequency { get; set; }
		public List<string> OnDays { get; set; }
		public int? MonthlyFrequency { get; set; }
		public int? MonthDay { get; set; }
		public string WeekIndex { get; set; }
		public string MonthWeekDay { get; set; }
		public int? YearlyFrequency { get; set; }
		public string YearMonth { get; set; }
        public int? LunarFrequency { get; set; }
        public string LunarPhase { get; set; }
        public string RecurrenceRange { get; set; }
		public DateTime? EndByDate { get; set; }
		public int? EndAfterOccurrences { get; set; }
		public bool NoEndDate { get; set; }

		[PrivateApiData]
		public DateTime DateAdded { get; set; }
		[PrivateApiData]
		public string AddedById { get; set; }
		[PrivateApiData]
		public string AddedBy { get; set; }
		[PrivateApiData]
		public DateTime DateUpdated { get; set; }
		[PrivateApiData]
		public string UpdatedById { get; set; }
		[PrivateApiData]
		public string UpdatedBy { get; set; }

		/// <summary>
		/// Returns the next occurrence after currentDate for the current RecurrencePattern; an
		/// unrecognised pattern returns DateTime.Now.
		/// </summary>
		public DateTime GetNextMenuDesignDate(DateTime currentDate)
		{
			var nextDate = DateTime.Now;

			if ( RecurrencePattern == "Daily" )
			{
				nextDate = currentDate.AddDays(DailyFrequency ?? 1);
			}
			else if ( RecurrencePattern == "Weekly" )
			{
				// A listed day later in the same week (weeks start on Monday) comes next. After the
				// week's last listed day, the skipped weeks are jumped then one day on, e.g.
				// WeeklyFrequency 2 from a Monday gives the following Tuesday of next week (8 days).
				var laterThisWeek = currentDate.HasListedDayLaterInWeek(OnDays);
				nextDate = currentDate.AddDays(laterThisWeek ? 1 : (7 * (WeeklyFrequency - 1 ?? 0)) + 1);
				// With OnDays empty the loop never runs, so the date stays at the jump result.
				while ( !OnDays.Contains(nextDate.DayOfWeek.ToString()) && OnDays.Count > 0 )
				{
					nextDate = nextDate.AddDays(1);
				}
			}
			else if ( RecurrencePattern == "Monthly" )
			{
				// Stays false on the first pass so a current date of today or earlier can land in
				// the current month.
				bool justStartedNewMonth = false;

				do
				{
					nextDate = currentDate.StartOfMonth();

					// Only do this if we're NOT entering a new month
					// If we're entering a new month we don't want to
					// skip a month by mistake
					if ( (currentDate > DateTime.Now.Date) || justStartedNewMonth )
					{
						nextDate = nextDate.AddMonths(MonthlyFrequency ?? 1);
					}

					bool hasMonthDay = MonthDay != null;
					if ( hasMonthDay )
					{
						// Clamped to the month's length, e.g. 31 in April gives the 30th.
						nextDate = new DateTime(nextDate.Year, nextDate.Month, Math.Min((int)MonthDay, DateTime.DaysInMonth(nextDate.Year, nextDate.Month)));
					}
					else
					{
						DayOfWeek monthWeekDay;
						// On a failed parse monthWeekDay stays Sunday, the enum's zero value.
						Enum.TryParse(MonthWeekDay, out monthWeekDay);

						int week;
						switch ( WeekIndex )
						{
							case "first":
								week = 1;
								break;
							case "second":
								week = 2;
								break;
							case "third":
								week = 3;
								break;
							case "fourth":
								week = 4;
								break;
							case "last":
								week = -1;
								break;
							default:
								week = 1;
								break;
						}

						if ( week > 0 )
						{
							for ( int i = 1; i <= week; i++ )
							{
								// Only the first step may return the start day itself, so "second"
								// is the first match plus one more week.
								nextDate = ExtensionMethods.Following(nextDate, monthWeekDay, i == 1);
							}
						}
						else
						{
							// "last" walks back from month end, allowing the end day itself.
							nextDate = ExtensionMethods.Previous(ExtensionMethods.EndOfMonth(nextDate), monthWeekDay, true);
						}
					}

					justStartedNewMonth = true;
				} while ( nextDate <= currentDate );
			}
			else if ( RecurrencePattern == "Yearly" )
			{
				int monthNumber = 1;
				bool justStartedNewYear = false;

				string yearMonth = YearMonth;

				switch ( yearMonth )
				{
					case "January":
						monthNumber = 1;
						break;
					case "February":
						monthNumber = 2;
						break;
					case "March":
						monthNumber = 3;
						break;
					case "April":
						monthNumber = 4;
						break;
					case "May":
						monthNumber = 5;
						break;
					case "June":
						monthNumber = 6;
						break;
					case "July":
						monthNumber = 7;
						break;
					case "August":
						monthNumber = 8;
						break;
					case "September":
						monthNumber = 9;
						break;
					case "October":
						monthNumber = 10;
						break;
					case "November":
						monthNumber = 11;
						break;
					case "December":
						monthNumber = 12;
						break;
				}

				// Same scheme as Monthly but stepping in years within YearMonth; an unmatched
				// month name falls back to January.
				do
				{
					nextDate = new DateTime(currentDate.Year, monthNumber, 1);

					// Only do this if we're NOT entering a new year
					// If we're entering a new year we don't want to
					// skip a year by mistake
					if ( (currentDate > DateTime.Now.Date) || justStartedNewYear )
					{
						nextDate = nextDate.AddYears(YearlyFrequency ?? 1);
					}

					bool hasMonthDay = MonthDay != null;
					if ( hasMonthDay )
					{
						// Also clamped for a day the month lacks, e.g. 29 February in a non-leap
						// year.
						nextDate = new DateTime(nextDate.Year, nextDate.Month, Math.Min((int)MonthDay, DateTime.DaysInMonth(nextDate.Year, nextDate.Month)));
					}
					else
					{
						DayOfWeek monthWeekDay;
						Enum.TryParse(MonthWeekDay, out monthWeekDay);

						int week;
						switch ( WeekIndex )
						{
							case "first":
								week = 1;
								break;
							case "second":
								week = 2;
								break;
							case "third":
								week = 3;
								break;
							case "fourth":
								week = 4;
								break;
							case "last":
								week = -1;
								break;
							default:
								week = 1;
								break;
						}

						if ( week > 0 )
						{
							for ( int i = 1; i <= week; i++ )
							{
								nextDate = ExtensionMethods.Following(nextDate, monthWeekDay, i == 1);
							}
						}
						else
						{
							nextDate = ExtensionMethods.Previous(ExtensionMethods.EndOfMonth(nextDate), monthWeekDay, true);
						}
					}

					justStartedNewYear = true;
				} while ( nextDate <= currentDate );
			}
			else if ( RecurrencePattern == "Lunar" )
			{
				nextDate = currentDate;

				// Advances LunarFrequency phases, e.g. 2 gives the second matching phase after
				// currentDate.
				for (var i = 0; i < (LunarFrequency ?? 1); ++i )
				{
					nextDate = MoonPhaseCalculator.NextPhaseDate(nextDate, LunarPhase);
				}
			}

            return nextDate;
		}

		/// <summary>
		/// Builds the UTC start times for upcoming occurrences; storeHours is indexed Monday=0
		/// through Sunday=6.
		/// </summary>
		public List<DateTime> GetRecurringMenuDesignDates(List<StoreHours> storeHours)
		{
			var menuDesignDates = new List<DateTime>();

			// Stays null when neither NoEndDate nor EndAfterOccurrences is set, so only the first date can
			// be produced unless RecurrenceRange is EndByDate.
			int? numberOfOccurrences = null;
			if ( NoEndDate )
			{
				// Open-ended schedules are capped at 14 dates; with multiple daily occurrences the
				// intra-day times count toward this cap.
				numberOfOccurrences = 14;
			}
			else if ( EndAfterOccurrences != null )
			{
				numberOfOccurrences = EndAfterOccurrences;
			}

			// get the start date specified in the form
			DateTime menuDesignStartDate = DateTime.SpecifyKind(DateTime.Parse(this.MenuDesignStartDateString), DateTimeKind.Local);

			// create a new datetime for the menu design start
			DateTime menuDesignStart = menuDesignStartDate;

			// Maps DayOfWeek (Sunday=0) to the Monday-based index, e.g. Sunday gives (0+6)%7 = 6.
			DateTime storeOrMenuStartTime = DateTime.Parse(UseOpeningForStartTime ? storeHours[((int)menuDesignStart.DayOfWeek + 6) % 7].TimeOpen : this.MenuDesignStartTimeString);

			// add the hour and minute from the original parsed menu design start time
			menuDesignStart = menuDesignStart.AddHours(storeOrMenuStartTime.Hour).AddMinutes(storeOrMenuStartTime.Minute);

			// Actually, this will translate the time back to the selected timezone
			var menuDesignTimeZone = TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(tz => tz.DisplayName == MenuDesignScheduleTimeZone);
			if ( menuDesignTimeZone != null )
			{
				// get the location's utc offset
				var zoneUtcOffset = menuDesignTimeZone.GetUtcOffset(menuDesignStartDate);

				// add the local offset back to the menu design start date to get what was originally entered
				var localOffset = TimeZoneInfo.Local.GetUtcOffset(menuDesignStartDate);

				menuDesignStart = menuDesignStart.Add(localOffset);

				// now subtract the location's offset to convert the stored start date to UTC
				menuDesignStart = menuDesignStart.Subtract(zoneUtcOffset);
			}

			// Occurrences dated before today are skipped but still used as the base for the next
			// step.
			if ( menuDesignStart.Date >= System.DateTime.Today )
			{
				menuDesignDates.Add(menuDesignStart.ToUniversalTime());

				// The first day gets its times within the day too, as each later day does below.
				if ( MultipleDailyOccurrences )
				{
					var firstStopTime = DateTime.Parse(UseClosingForStopTime ? storeHours[((int)menuDesignStartDate.DayOfWeek + 6) % 7].TimeClose : MenuDesignStopTimeString);
					var firstStopDate = (MenuDesignStopDate.Date > MenuDesignStartDate.Date || (MenuDesignStopDate.Date == MenuDesignStartDate.Date && firstStopTime < storeOrMenuStartTime))
						? menuDesignStartDate.AddDays(1) : menuDesignStartDate;
					var firstStopDateTime = new DateTime(firstStopDate.Year, firstStopDate.Month, firstStopDate.Day, firstStopTime.Hour, firstStopTime.Minute, 0, DateTimeKind.Local);
					if ( menuDesignTimeZone != null )
					{
						firstStopDateTime = firstStopDateTime.Add(TimeZoneInfo.Local.GetUtcOffset(firstStopDateTime)).Subtract(menuDesignTimeZone.GetUtcOffset(menuDesignStartDate));
					}

					for ( var firstDayTime = menuDesignStart.AddMinutes(MinuteFrequency ?? 60); firstDayTime <= firstStopDateTime; firstDayTime = firstDayTime.AddMinutes(MinuteFrequency ?? 60) )
					{
						menuDesignDates.Add(firstDayTime.ToUniversalTime());
					}
				}
			}

			var menuDesignNextStartDate = menuDesignStart;

			// Count mode stops after numberOfOccurrences dates; EndByDate mode stops once the next
			// start passes EndByDate.
			while ( (RecurrenceRange != "EndByDate" && numberOfOccurrences != null && menuDesignDates.Count < numberOfOccurrences) || (RecurrenceRange == "EndByDate" && EndByDate != null && menuDesignNextStartDate < EndByDate) )
			{
				menuDesignNextStartDate = GetNextMenuDesignDate(menuDesignNextStartDate);

				var nextStoreOrMenuStartTime = DateTime.Parse(UseOpeningForStartTime ? storeHours[((int)menuDesignNextStartDate.DayOfWeek + 6) % 7].TimeOpen : this.MenuDesignStartTimeString);

				var nextDateTime = new DateTime(menuDesignNextStartDate.Year, menuDesignNextStartDate.Month, menuDesignNextStartDate.Day, nextStoreOrMenuStartTime.Hour, nextStoreOrMenuStartTime.Minute, 0, DateTimeKind.Local);

				// Actually, this will translate the time back to the selected timezone
				if ( menuDesignTimeZone != null )
				{
					// get the location's utc offset
					var zoneUtcOffset = menuDesignTimeZone.GetUtcOffset(menuDesignNextStartDate);

					// add the local offset back to the menu design start date to get what was originally entered
					var localOffset = TimeZoneInfo.Local.GetUtcOffset(menuDesignNextStartDate);

					nextDateTime = nextDateTime.Add(localOffset);

					// now subtract the location's offset to convert the stored start date to UTC
					nextDateTime = nextDateTime.Subtract(zoneUtcOffset);
				}

				// if the menu design is still available, add it to the list!
				if ( nextDateTime.Date >= System.DateTime.Today )
				{
					menuDesignDates.Add(nextDateTime.ToUniversalTime());

					if ( MultipleDailyOccurrences )
					{
						// Add times until stop time is met!
						var menuDesignStopTimeString = UseClosingForStopTime ? storeHours[((int)menuDesignNextStartDate.DayOfWeek + 6) % 7].TimeClose : MenuDesignStopTimeString;
						var menuDesignStopTime = DateTime.Parse(menuDesignStopTimeString);

						// Get the menuDesign Stop date
						var menuDesignNextStopDate = (MenuDesignStopDate.Date > MenuDesignStartDate.Date || (MenuDesignStopDate.Date == MenuDesignStartDate.Date && menuDesignStopTime < nextStoreOrMenuStartTime))
							? menuDesignNextStartDate.AddDays(1) : menuDesignNextStartDate;

						var nextMenuDesignStopDateTime = new DateTime(menuDesignNextStopDate.Year, menuDesignNextStopDate.Month, menuDesignNextStopDate.Day, menuDesignStopTime.Hour, menuDesignStopTime.Minute, 0, DateTimeKind.Local);

						if ( menuDesignTimeZone != null )
						{
							var zoneUtcOffset = menuDesignTimeZone.GetUtcOffset(menuDesignNextStartDate);
							nextMenuDesignStopDateTime = nextMenuDesignStopDateTime.Add(TimeZoneInfo.Local.GetUtcOffset(nextMenuDesignStopDateTime));
							nextMenuDesignStopDateTime = nextMenuDesignStopDateTime.Subtract(zoneUtcOffset);
						}

						// Without MinuteFrequency times repeat hourly until the stop time,
						// inclusive.
						int numberOfMinutes = (MinuteFrequency ?? 60);

						nextDateTime = nextDateTime.AddMinutes(numberOfMinutes);

						while ( nextDateTime <= nextMenuDesignStopDateTime )
						{
							menuDesignDates.Add(nextDateTime.ToUniversalTime());
							numberOfMinutes = (MinuteFrequency ?? 60);
							nextDateTime = nextDateTime.AddMinutes(numberOfMinutes);
						}
					}
				}
			}

			return menuDesignDates;
		}
	}
}
