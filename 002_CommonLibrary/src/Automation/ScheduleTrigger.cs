/*
 * Runs a one-shot System.Threading.Timer that fires at ScheduleDateTime and, for any type other
 * than one_time, again every ScheduleInterval seconds, minutes, hours, days, weeks or months. Arm
 * takes a reference time and computes the delay. If the schedule is at least one second ahead, the
 * delay is ScheduleDateTime minus that time; otherwise getTicks finds the next occurrence. The
 * delay is rounded to a whole second, clamped and handed to startTimer. When the timer fires,
 * timer_Elapsed disarms, calls the public TimerElapsed callback and re-arms, so a repeating
 * schedule is a chain of single fires. The property setters re-arm a running trigger, and XML and
 * Hashtable round-trips write the type as an integer and the date as en-US text.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.Automation
{
	//---------------------------------------------------------------------------
	[XmlRoot("ScheduleTrigger")]
	public class ScheduleTrigger : AutomationBase, ITrigger
	{
		const string className = "ScheduleTrigger";

		const string XML_ScheduleType = "Type";
		const string XML_ScheduleState = "State";
		const string XML_ScheduleInterval = "Interval";

		/// <summary>
		/// Limits for a Timer due time in milliseconds, each found by whole-number division:
		/// 4294967293 ms gives 4294967 s, 71582 min, 1193 h, 49 days, 7 weeks and 1 month (49 /
		/// 31).
		/// </summary>
		public const UInt32 MAX_INTERVAL_MILLISECONDS = UInt32.MaxValue - 2;
		public const UInt32 MAX_INTERVAL_SECONDS = MAX_INTERVAL_MILLISECONDS / 1000;
		public const UInt32 MAX_INTERVAL_MINUTES = MAX_INTERVAL_SECONDS / 60;
		public const UInt32 MAX_INTERVAL_HOURS = MAX_INTERVAL_MINUTES / 60;
		public const UInt32 MAX_INTERVAL_DAYS = MAX_INTERVAL_HOURS / 24;
		public const UInt32 MAX_INTERVAL_WEEKS = MAX_INTERVAL_DAYS / 7;
		public const UInt32 MAX_INTERVAL_MONTHS = MAX_INTERVAL_DAYS / 31;

		//---------------------------------------------------------------------------
		UInt32 _scheduleInterval;
		/// <summary>
		/// First fire time, and the anchor that recurring occurrences are stepped from.
		/// </summary>
		DateTime _scheduleDateTime;
		ScheduleType _scheduleType;
		/// <summary>
		/// Null whenever the trigger is not armed; Armed reads nothing else.
		/// </summary>
		Timer timer;
		/// <summary>
		/// Delay to the next fire, written by Arm and read by startTimer.
		/// </summary>
		TimeSpan timerTimeSpan;
		/// <summary>
		/// Set by Arm when the delay was clamped to MAX_INTERVAL_MILLISECONDS; the fire at the cap
		/// then only re-arms.
		/// </summary>
		bool timerClamped;

		//---------------------------------------------------------------------------
		public TimerCallback TimerElapsed;

		/// <summary>
		/// A one-time schedule that is already past leaves this false after Arm, because startTimer
		/// creates no timer for a delay that is not positive.
		/// </summary>
		[XmlIgnore]
		public bool Armed
		{
			get
			{
				if (timer == null)
					return false;

				return true;
			}
		}

		[XmlElement(XML_ScheduleState, IsNullable = false)]
		public DateTime ScheduleDateTime
		{
			get
			{
				return _scheduleDateTime;
			}
			set
			{
				if (_scheduleDateTime != value)
				{
					_scheduleDateTime = value;
					// Re-arms from the current time so the edit applies to a running timer at
					// once; assigning the same value does nothing. ScheduleType and
					// ScheduleInterval follow the same pattern.
					if (Armed)
						Arm(DateTime.Now);
					OnPropertyChanged("ScheduleDateTime");
				}
			}
		}

		[XmlElement(XML_ScheduleType, IsNullable = false)]
		public ScheduleType ScheduleType
		{
			get
			{
				return _scheduleType;
			}
			set
			{
				if (_scheduleType != value)
				{
					_scheduleType = value;
					if (Armed)
						Arm(DateTime.Now);
					OnPropertyChanged("ScheduleType");
				}
			}
		}

		[XmlElement(XML_ScheduleInterval, IsNullable = false)]
		public UInt32 ScheduleInterval
		{
			get
			{
				return _scheduleInterval;
			}
			set
			{
				if (_scheduleInterval != value)
				{
					_scheduleInterval = value;
					if (Armed)
						Arm(DateTime.Now);
					OnPropertyChanged("ScheduleInterval");
				}
			}
		}

		#region Construction

		//---------------------------------------------------------------------------
		public ScheduleTrigger()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ScheduleTrigger");
			initializeProperties();
		}

		/// <param name="scheduleDateTime"></param>
		/// <param name="scheduleType"></param>
		/// <param name="scheduleInterval"></param>
		public ScheduleTrigger(DateTime scheduleDateTime, ScheduleType scheduleType = ScheduleType.one_time, UInt32 scheduleInterval = 1)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ScheduleTrigger");
			initializeProperties();
			// No timer exists yet, so these setters only store values and raise PropertyChanged.
			this.ScheduleType = scheduleType;
			ScheduleDateTime = scheduleDateTime;
			ScheduleInterval = scheduleInterval;
		}

		/// <param name="name"></param>
		/// <param name="scheduleDateTime"></param>
		/// <param name="scheduleType"></param>
		/// <param name="scheduleInterval"></param>
		public ScheduleTrigger(String name, DateTime scheduleDateTime, ScheduleType scheduleType, UInt32 scheduleInterval = 1)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ScheduleTrigger");
			initializeProperties();
			this.ScheduleType = scheduleType;
			Name = name;
			ScheduleDateTime = scheduleDateTime;
			ScheduleInterval = scheduleInterval;
		}

		#endregion

		#region ITrigger Members

		//---------------------------------------------------------------------------
		public void Dispose()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::Dispose");
			if (timer != null)
				timer.Dispose();
		}

		public override string ToString()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ToString");

			string returnString = string.Empty;
			// For example, one_time gives "Schedule one time at <date> <Name>", and hour with
			// interval 2 gives "Schedule every 2 hours starting at <date> <Name>". Parse reads
			// this same wording back.
			if (this.ScheduleType == ScheduleType.one_time)
				returnString = "Schedule " + this.ScheduleType.ToString().Replace('_', ' ') + " at " + ScheduleDateTime.ToString() + " " + Name;
			else
			{
				if (ScheduleInterval == 1)
					returnString = "Schedule every " + this.ScheduleType.ToString() + " starting at " + ScheduleDateTime.ToString() + " " + Name;
				else
					returnString = "Schedule every " + ScheduleInterval.ToString() + " " + this.ScheduleType.ToString() + "s starting at " + ScheduleDateTime.ToString() + " " + Name;
			}

			// change first character to upper case
			return char.ToUpper(returnString[0]) + returnString.Substring(1);
		}

		/// <summary>
		/// 	Parses a trigger.
		/// </summary>
		/// <param name = "trigger"></param>
		/// <param name = "o"></param>
		public void Parse(string trigger, object o = null)
		{
			const string methodName = "::Parse";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if (string.IsNullOrEmpty(trigger))
			{
				throw new ArgumentNullException(className + methodName + ": invalid trigger: " + trigger);
			}

			// Lower-casing makes the keyword tests below case-insensitive; a string that does not
			// begin with "schedule" throws.
			trigger = trigger.ToLower();

			if (!trigger.StartsWith("schedule"))
			{
				throw new ArgumentNullException(className + methodName + ": invalid trigger: " + trigger);
			}

			// Checked in this order; "daily" and "day" are tested first, and a string holding no
			// known unit becomes one_time.
			if (trigger.Contains("daily") || trigger.Contains("day"))
				this.ScheduleType = ScheduleType.day;
			else if (trigger.Contains("hour"))
				this.ScheduleType = ScheduleType.hour;
			else if (trigger.Contains("month"))
				this.ScheduleType = ScheduleType.month;
			else if (trigger.Contains("week"))
				this.ScheduleType = ScheduleType.week;
			else if (trigger.Contains("minute"))
				this.ScheduleType = ScheduleType.minute;
			else if (trigger.Contains("second"))
				this.ScheduleType = ScheduleType.second;
			else
				this.ScheduleType = ScheduleType.one_time;

			// The date text starts after the first "at " and stops one character before the end of
			// the string.
			int index = trigger.IndexOf("at ") + 3;
			int length = trigger.Length - (index + 1);
			string dateTime = trigger.Substring(index, length);
			ScheduleDateTime = DateTime.Parse(dateTime);
			// Reset first, so a string with no "every <n>" count keeps an interval of 1.
			ScheduleInterval = 1;

			if (this.ScheduleType != ScheduleType.one_time)
			{
				if (trigger.Contains("every"))
				{
					int intervalIndex = trigger.IndexOf("every ") + 6;

					// For example, "schedule every 15 minutes starting at …" yields the text "15 "
					// between "every " and "minute". UInt32.TryParse accepts the trailing space,
					// giving 15. In "every minute" the two indexes coincide, so the interval stays
					// 1.
					int typeIndex = trigger.IndexOf(this.ScheduleType.ToString());
					if (intervalIndex < typeIndex)
					{
						string s = trigger.Substring(intervalIndex, typeIndex - intervalIndex);
						UInt32 value = 1;
						if (!UInt32.TryParse(s, out value))
						{
							throw new ArgumentException(className + methodName + ": invalid interval: " + trigger);
						}
						ScheduleInterval = value;
					}
				}
			}
		}

		/// <returns></returns>
		public ITrigger Clone()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::Clone");
			// Copies only the name and schedule: the clone starts unarmed and has no TimerElapsed
			// callback.
			ScheduleTrigger clone = new ScheduleTrigger(Name, ScheduleDateTime, ScheduleType, ScheduleInterval);
			return clone;
		}

		public void Arm(object o)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::Arm");
			if (timer != null)
				timer.Dispose();

			// Any argument that is not a DateTime is replaced by the current time.
			if (!(o is DateTime))
				o = DateTime.Now;

			timerTimeSpan = new TimeSpan();
			DateTime dateTime = (DateTime)o;

			long ticks;
			ticks = ScheduleDateTime.Ticks - dateTime.Ticks;

			// check edge condition
			if (ticks < 10e6 && ScheduleType != ScheduleType.one_time)
				ticks = getTicks(dateTime);

			timerTimeSpan = new TimeSpan(ticks);
			string msg = ": unknown";

			// round to nearest second
			double fraction = timerTimeSpan.TotalSeconds - (int)(timerTimeSpan.TotalSeconds);
			// Adds one second when the fraction is at least 0.5, and the rebuilt TimeSpan drops
			// milliseconds: 2.6 s becomes 3 s, and 2.4 s becomes 2 s.
			int roundedNumber = (int)(fraction + 0.5);
			timerTimeSpan = new TimeSpan(timerTimeSpan.Days, timerTimeSpan.Hours, timerTimeSpan.Minutes, timerTimeSpan.Seconds + roundedNumber);

			if (timerTimeSpan.TotalSeconds < 1)
				Debugging.TRACE_EVENT(TraceEventType.Warning, 16, className + "::Arm: TotalSeconds < 1");

			// Delays of about 49.7 days or more are clamped; at the cap the timer only re-arms from
			// that time, without raising TimerElapsed.
			timerClamped = timerTimeSpan.TotalMilliseconds >= MAX_INTERVAL_MILLISECONDS;
			if (timerClamped)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::Arm: timer interval out of range: " + timerTimeSpan.TotalMilliseconds.ToString() + ". Setting to max value.");
				timerTimeSpan = TimeSpan.FromMilliseconds(MAX_INTERVAL_MILLISECONDS);
			}

			// Used only for the trace message below.
			DateTime nextFireTime = new DateTime(dateTime.Ticks);
			nextFireTime = nextFireTime.Add(timerTimeSpan);

			msg = ": " + nextFireTime.DayOfWeek.ToString() + ", " + nextFireTime.ToString() + " (" + dateTime.ToString() + " + " + timerTimeSpan.ToString() + "), day initially scheduled: " + ScheduleDateTime.DayOfWeek.ToString();
			Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + "::Arm: " + ToString() + ": next timer" + msg);
			// Disarm nulls the timer so that startTimer creates a fresh one from timerTimeSpan.
			Disarm();
			startTimer();
		}

		public void Disarm()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::Disarm");
			if (timer == null)
				return;

			timer.Dispose();
			timer = null;
			Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + "::Disarm: " + ToString());
		}

		/// <param name="sender"></param>
		/// <param name="o"></param>
		/// <returns></returns>
		public override bool Execute(Object sender, Object o)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::Execute");
			// Has no work of its own and reports success.
			return true;
		}

		#endregion

		#region IXmlSerializable Members

		/// <param name="writer"></param>
		public override void WriteXml(XmlWriter writer)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::WriteXml");
			// The date is written with en-US formatting, and both readers parse it with en-US, so
			// files move between machines with different cultures.
			WriteString(writer, XML_ScheduleType, ((Int32)ScheduleType).ToString());
			WriteString(writer, XML_ScheduleState, ScheduleDateTime.ToString(CultureInfo.CreateSpecificCulture("en-US")));
			WriteString(writer, XML_ScheduleInterval, ScheduleInterval.ToString());
			base.WriteXml(writer);
		}

		/// <summary>
		/// Inherited class should override if they have more to parse.
		/// </summary>
		/// <param name="reader">XML reader.</param>
		protected override void ParseXml(XmlReader reader)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ParseXml");
			string text = string.Empty;

			switch (reader.Name)
			{
				case XML_ScheduleType:
					text = GetXmlText(reader);
					ScheduleType = (ScheduleType)Int32.Parse(text);
					Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + "::ParseXml: " + reader.Name + ": " + text);
					break;

				case XML_ScheduleState:
					// A date that cannot be parsed is logged and skipped, leaving the previous
					// value. A bad type or interval number throws from Parse instead.
					try
					{
						text = GetXmlText(reader);

						DateTime dateTime = DateTime.Parse(text, new CultureInfo("en-US"));
						ScheduleDateTime = dateTime;

						Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + "::ParseXml: " + reader.Name + ": " + text);
					}
					catch (Exception e)
					{
						Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::ParseXml: can't parse DateTime: " + text + ", exception: " + e.Message);
					}
					break;

				case XML_ScheduleInterval:
					text = GetXmlText(reader);
					ScheduleInterval = UInt32.Parse(text);
					Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + "::ParseXml: " + reader.Name + ": " + text);
					break;

				default:
					base.ParseXml(reader);
					break;
			}
		}

		/// <param name="hashtable"></param>
		protected override void ToHashtable(Hashtable hashtable)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ToHashtable");
			hashtable.Add(XML_ScheduleType, (Int32)ScheduleType);
			hashtable.Add(XML_ScheduleState, ScheduleDateTime.ToString(CultureInfo.CreateSpecificCulture("en-US")));
			hashtable.Add(XML_ScheduleInterval, ScheduleInterval);
			base.ToHashtable(hashtable);
		}

		/// <summary>
		/// Inherited class should override if they have more to parse.
		/// </summary>
		/// <param name="entry">Hashtable entry.</param>
		protected override void FromHashtable(DictionaryEntry entry)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::FromHashtable");

			switch ((string)entry.Key)
			{
				case XML_ScheduleType:
					// The unboxing casts need each value to be a boxed double; a boxed integer
					// would throw InvalidCastException.
					ScheduleType = (ScheduleType)(Int32)(double)entry.Value;
					break;

				case XML_ScheduleState:
					try
					{
						DateTime dateTime = DateTime.Parse((string)entry.Value, new CultureInfo("en-US"));
						ScheduleDateTime = dateTime;
					}
					catch (Exception e)
					{
						Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::FromHashtable: can't parse DateTime: " + (string)entry.Value + ", exception: " + e.Message);
					}
					break;

				case XML_ScheduleInterval:
					ScheduleInterval = (UInt32)(double)entry.Value;
					break;

				default:
					base.FromHashtable(entry);
					break;
			}
		}

		#endregion

		//---------------------------------------------------------------------------
		void initializeProperties()
		{
			const string msg = "::initializeProperties";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + msg);
			ReadXmlEndElementName = className;

			ScheduleType = ScheduleType.one_time;
			// Equivalent to DateTime.MinValue.
			ScheduleDateTime = new DateTime();
			ScheduleInterval = 1;
		}

		void startTimer()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::startTimer");

			// Covers a past one-time schedule and the -1 that getTicks returns when no next fire
			// exists, leaving timer null.
			if (timerTimeSpan.TotalMilliseconds <= 0)
			{
				return;
			}

			// A period of -1 ms disables repetition; timer_Elapsed re-arms after each fire
			// instead.
			timer = new Timer(timer_Elapsed, null, timerTimeSpan, new TimeSpan(0, 0, 0, 0, -1));
		}

		void timer_Elapsed(object state)
		{
			Debugging.TRACE_EVENT(TraceEventType.Critical, 16, className + "::timer_Elapsed: " + ToString());
			// Read before Disarm nulls the timer, because afterwards Armed would always be false.
			bool reArm = Armed;
			Disarm();

			// A fire at the clamp cap is only a waypoint, so the callback is skipped and Arm
			// measures the remaining delay again.
			if (TimerElapsed != null && !timerClamped)
				TimerElapsed(this);

			if (reArm)
				Arm(DateTime.Now);
		}

		long getTicks(DateTime dateTime)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::getTicks");
			Int64 ticks;

			// first do a real simple calculation, if it's ok, return it
			ticks = ScheduleDateTime.Ticks - dateTime.Ticks;
			// The schedule is still at least one second ahead, so no stepping is needed.
			if (ticks >= 10e6)
				return ticks;
			// A zero interval never steps the fire time forward, so there is no next fire.
			if (ScheduleInterval == 0)
				return -1;

			DateTime nextFireTime = new DateTime(ScheduleDateTime.Ticks);

			// handle variable months
			if (ScheduleType == ScheduleType.month)
			{
				// Rebuilt without milliseconds, in the reference time's Kind. AddMonths clamps to
				// the month's length: Jan 31 10:00 stepped monthly with the reference at Mar 5
				// gives Feb 28, then Mar 28.
				nextFireTime = new DateTime(ScheduleDateTime.Year, ScheduleDateTime.Month, ScheduleDateTime.Day, ScheduleDateTime.Hour, ScheduleDateTime.Minute, ScheduleDateTime.Second, 0, dateTime.Kind);
				// Steps forward until strictly after now.
				while (nextFireTime.Ticks <= dateTime.Ticks)
					nextFireTime = nextFireTime.AddMonths((int)ScheduleInterval);

				ticks = nextFireTime.Ticks - dateTime.Ticks;
				return ticks;
			}

			TimeSpan timeSpan = new TimeSpan();

			switch (ScheduleType)
			{
				case ScheduleType.second:
					// 10,000,000 ticks make one second; the other units multiply up from this.
					timeSpan = new TimeSpan((long)ScheduleInterval * 10000000);
					break;

				case ScheduleType.minute:
					timeSpan = new TimeSpan((long)ScheduleInterval * 10000000 * 60);
					break;

				case ScheduleType.hour:
					timeSpan = new TimeSpan((long)ScheduleInterval * 10000000 * 60 * 60);
					break;

				case ScheduleType.day:
					timeSpan = new TimeSpan((long)ScheduleInterval * 10000000 * 60 * 60 * 24);
					break;

				case ScheduleType.week:
					timeSpan = new TimeSpan((long)ScheduleInterval * 7 * 10000000 * 60 * 60 * 24);
					break;

				case ScheduleType.month:
					return -1;

				case ScheduleType.one_time:
					Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::getTicks: " + ScheduleType.ToString());
					return -1;

				default:
					Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::getTicks: " + ScheduleType.ToString());
					return -1;
			}

			// round to nearest second
			double fraction = timeSpan.TotalSeconds - (int)(timeSpan.TotalSeconds);
			int roundedNumber = (int)(fraction + 0.5);
			timeSpan = new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds + roundedNumber);

			// A step of a day or more is counted from the original schedule date. A shorter step
			// is counted from today at the schedule's time of day, which keeps occurrences aligned
			// to that time.
			int days = (int)timeSpan.TotalDays;

			if (days > 0)
				nextFireTime = new DateTime(ScheduleDateTime.Year, ScheduleDateTime.Month, ScheduleDateTime.Day, ScheduleDateTime.Hour, ScheduleDateTime.Minute, ScheduleDateTime.Second, 0, dateTime.Kind);
			else
				nextFireTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, ScheduleDateTime.Hour, ScheduleDateTime.Minute, ScheduleDateTime.Second, 0, dateTime.Kind);

			TimeSpan oneDay = new TimeSpan(1, 0, 0, 0);
			// Moves the start back a day at a time until it is not after the reference time.
			while (dateTime < nextFireTime)
				nextFireTime = nextFireTime.Subtract(oneDay);

			// Example: a 2-hour step with time 08:15 and reference 13:40 starts at 08:15 today and
			// steps through 10:15 and 12:15 to 14:15, giving 35 minutes.
			while (nextFireTime.Ticks <= dateTime.Ticks)
				nextFireTime = nextFireTime.Add(timeSpan);

			ticks = nextFireTime.Ticks - dateTime.Ticks;
			// A fire less than a second away would be too close, so one more step is added.
			if (ticks < 10e6)
			{
				nextFireTime = nextFireTime.Add(timeSpan);
				ticks = nextFireTime.Ticks - dateTime.Ticks;
			}
			return ticks;
		}
	}
}
