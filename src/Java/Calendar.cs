/*
 * Keeps date and time fields in an int array indexed by the class's field constants, filled once
 * at construction from DateTime.Now passed through a System.TimeZone. get, internalGet, set and
 * add read or write single slots directly with no recomputation. Changing one field therefore
 * never updates related ones such as HOUR or DAY_OF_MONTH. Slots with no source value hold -1, and
 * every field index must lie within 0 to 40 or the array access throws.
 */
using System;

namespace Java
{
	public class Calendar
	{
		public const int AM = 0;

		public const int AM_PM = 1;

		public const int DATE = 2;

		public const int DAY_OF_MONTH = 3;

		public const int DAY_OF_WEEK = 4;

		public const int DAY_OF_WEEK_IN_MONTH = 5;

		public const int DAY_OF_YEAR = 6;

		public const int DST_OFFSET = 7;

		public const int ERA = 8;

		public const int FIELD_COUNT = 9;

		public const int HOUR = 10;

		public const int HOUR_OF_DAY = 11;

		public const int JANUARY = 12;

		public const int FEBRUARY = 13;

		public const int MARCH = 14;

		public const int APRIL = 15;

		public const int MAY = 16;

		public const int JUNE = 17;

		public const int JULY = 18;

		public const int AUGUST = 19;

		public const int SEPTEMBER = 20;

		public const int OCTOBER = 21;

		public const int NOVEMBER = 22;

		public const int DECEMBER = 23;

		public const int UNDECIMBER = 24;

		public const int MILLISECOND = 25;

		public const int MINUTE = 26;

		public const int MONTH = 27;

		public const int PM = 28;

		public const int FRIDAY = 29;

		public const int MONDAY = 30;

		public const int SUNDAY = 31;

		public const int THURSDAY = 32;

		public const int TUESDAY = 33;

		public const int SATURDAY = 34;

		public const int WEDNESDAY = 35;

		public const int SECOND = 36;

		public const int WEEK_OF_MONTH = 37;

		public const int WEEK_OF_YEAR = 38;

		public const int YEAR = 39;

		public const int ZONE_OFFSET = 40;

		private bool m_isLenient;

		private System.TimeZone m_zone;

		private Locale m_locale;

		protected bool m_areFieldsSet;

		/// <summary>
		/// 41 slots, one per constant from AM (0) to ZONE_OFFSET (40); dateSet fills it and every
		/// accessor indexes it by constant value.
		/// </summary>
		protected int[] m_fields;

		protected bool[] m_isSet;

		protected bool m_isTimeSet;

		protected ulong m_time;

		protected Calendar()
		{
			// Uses the machine's current time zone and no locale.
			this.dateSet(System.TimeZone.CurrentTimeZone, null);
		}

		protected Calendar(System.TimeZone zone, Locale aLocale)
		{
			this.dateSet(zone, aLocale);
		}

		public void @add(int @field, int amount)
		{
			// Adds to the raw slot with no carry: MINUTE 50 plus 20 stores 70, and HOUR_OF_DAY
			// stays the same.
			this.m_fields[@field] += amount;
		}

		public bool after(Object when)
		{
			Log.incompletion("after");
			return false;
		}

		public bool before(Object when)
		{
			Log.incompletion("before");
			return false;
		}

		public void clear()
		{
			Log.incompletion("clear");
		}

		public void clear(int field)
		{
			Log.incompletion("clear");
		}

		public Object clone()
		{
			Log.incompletion("clone");
			return null;
		}

		public int compareTo(Calendar anotherCalendar)
		{
			Log.incompletion("anotherCalendar");
			return 0;
		}

		protected void complete()
		{
			Log.incompletion("complete");
		}

		protected void computeFields()
		{
			Log.incompletion("computeFields");
		}

		protected void computeTime()
		{
			Log.incompletion("computeTime");
		}

		public bool equals(Object obj)
		{
			Log.incompletion("equals");
			return false;
		}

		public int get(int field)
		{
			// Returns the stored value as is, which is -1 for slots dateSet leaves unfilled, such
			// as ERA or AM_PM.
			return this.m_fields[field];
		}

		public int getActualMaximum(int field)
		{
			Log.incompletion("getActualMaximum");
			return 0;
		}

		public int getActualMinimum(int field)
		{
			Log.incompletion("getActualMaximum");
			return 0;
		}

		public static Locale[] getAvailableLocales()
		{
			Log.incompletion("getAvailableLocales");
			Locale[] result = new Locale[1];
			return result;
		}

		public int getFirstDayOfWeek()
		{
			Log.incompletion("getFirstDayOfWeek");
			return 0;
		}

		public int getGreatestMinimum(int field)
		{
			Log.incompletion("getGreatestMinimum");
			return 0;
		}

		public static Calendar getInstance()
		{
			// Each call builds a new Calendar holding the time of that call.
			return new Calendar();
		}

		public static Calendar getInstance(Locale aLocale)
		{
			return new Calendar(System.TimeZone.CurrentTimeZone, aLocale);
		}

		public static Calendar getInstance(System.TimeZone zone)
		{
			Log.incompletion("getInstance");
			return null;
		}

		public static Calendar getInstance(System.TimeZone zone, Locale aLocale)
		{
			return new Calendar(zone, aLocale);
		}

		public int getLeastMaximum(int field)
		{
			Log.incompletion("getLeastMaximum");
			return 0;
		}

		public int getMaximum(int field)
		{
			Log.incompletion("getMaximum");
			return 0;
		}

		public int getMinimalDaysInFirstWeek()
		{
			Log.incompletion("getMinimalDaysInFirstWeek");
			return 0;
		}

		public int getMinimum(int field)
		{
			Log.incompletion("getMinimum");
			return 0;
		}

		public Date getTime()
		{
			Log.incompletion("getTime");
			return null;
		}

		public long getTimeInMillis()
		{
			Log.incompletion("getTimeInMillis");
			return 0L;
		}

		/// <summary>
		/// Returns the zone given to dateSet at construction.
		/// </summary>
		public System.TimeZone getTimeZone()
		{
			return this.m_zone;
		}

		public int hashCode()
		{
			Log.incompletion("hashCode");
			return 0;
		}

		protected int internalGet(int field)
		{
			return this.m_fields[field];
		}

		public bool isLenient()
		{
			return this.m_isLenient;
		}

		public bool isSet(int field)
		{
			Log.incompletion("isSet");
			return false;
		}

		public void roll(int field, bool up)
		{
			Log.incompletion("roll");
		}

		public void roll(int field, int amount)
		{
			Log.incompletion("roll");
		}

		public void @set(int field, int value)
		{
			// Writes one slot with no check on the value; an index outside 0 to 40 throws
			// IndexOutOfRangeException.
			this.m_fields[field] = value;
		}

		public void @set(int year, int month, int date)
		{
			// Only YEAR (39), MONTH (27) and DATE (2) change; DAY_OF_MONTH (3), DAY_OF_WEEK and
			// DAY_OF_YEAR keep their old values.
			this.m_fields[39] = year;
			this.m_fields[27] = month;
			this.m_fields[2] = date;
		}

		public void @set(int year, int month, int date, int hourOfDay, int minute)
		{
			// Reuses the three-field overload, then writes HOUR_OF_DAY (11) and MINUTE (26); HOUR
			// (10) is left unchanged.
			this.@set(year, month, date);
			this.m_fields[11] = hourOfDay;
			this.m_fields[26] = minute;
		}

		public void @set(int year, int month, int date, int hourOfDay, int minute, int second)
		{
			// Chains to the five-field overload and adds SECOND (36).
			this.@set(year, month, date, hourOfDay, minute);
			this.m_fields[36] = second;
		}

		public void setFirstDayOfWeek(int value)
		{
			Log.incompletion("setFirstDayOfWeek");
		}

		public void setLenient(bool lenient)
		{
			this.m_isLenient = lenient;
		}

		public void setMinimalDaysInFirstWeek(int value)
		{
			Log.incompletion("setMinimalDaysInFirstWeek");
		}

		public void setTime(Date date)
		{
			Log.incompletion("setTime");
		}

		public void setTimeInMillis(long millis)
		{
			Log.incompletion("setTimeInMillis");
		}

		public void setTimeZone(System.TimeZone value)
		{
			Log.incompletion("setTimeZone");
		}

		public string toString()
		{
			Log.incompletion("toString");
			return null;
		}

		protected void dateSet(System.TimeZone zone, Locale aLocale)
		{
			// Stores the zone and snapshots the current time converted through it; later reads see
			// this snapshot, not a live clock.
			this.m_zone = zone;
			DateTime dateTime = this.m_zone.ToLocalTime(DateTime.Now);
			// Element order must follow the constants. Index 27 MONTH takes DateTime.Month (1 to
			// 12), and index 4 DAY_OF_WEEK takes DayOfWeek as 0 for Sunday to 6 for Saturday.
			// Index 10 HOUR takes Hour % 12, so 15:00 stores 3, and both midnight and noon store
			// 0. DATE and DAY_OF_MONTH both take the day of the month.
			this.m_fields = new int[]
			{
				-1,
				-1,
				dateTime.Day,
				dateTime.Day,
				(int)dateTime.DayOfWeek,
				-1,
				dateTime.DayOfYear,
				-1,
				-1,
				-1,
				dateTime.Hour % 12,
				dateTime.Hour,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				dateTime.Millisecond,
				dateTime.Minute,
				dateTime.Month,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				-1,
				dateTime.Second,
				-1,
				-1,
				dateTime.Year,
				-1
			};
		}
	}
}
