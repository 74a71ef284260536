/*
 * Holds the settings of one I/O line: name, mode, source, inversion, a delay in microseconds and a
 * flag that decides whether that delay takes effect. The mode string "Input" separates input lines
 * from output lines, and the source string "Off" marks an undriven line; the trigger and
 * delayed-output checks combine these two strings. The static helpers find a line in a list by
 * exact name and copy delays between two lists by matching names. Setters replace null with an
 * empty string, but the four-argument constructor stores its strings as given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
	public class IoLineSettings
	{
		private string _lineName;

		private string _lineMode;

		private string _lineSource;

		private double _lineDelayUs;

		private bool _bLineInverted;

		private bool _bLineDelayingAllowed;

		/// <summary>
		/// The delay starts at 0 and delaying starts disallowed. The strings are stored without the
		/// null-to-empty step the setters apply.
		/// </summary>
		public IoLineSettings(string lineName, string mode, string source, [MarshalAs(UnmanagedType.U1)] bool bInverted)
		{
			this._lineName = lineName;
			this._lineMode = mode;
			this._lineSource = source;
			this._lineDelayUs = 0.0;
			this._bLineInverted = bInverted;
			this._bLineDelayingAllowed = false;
		}

		public IoLineSettings()
		{
			this._lineName = (this._lineMode = (this._lineSource = string.Empty));
			this._lineDelayUs = 0.0;
			this._bLineInverted = false;
			this._bLineDelayingAllowed = false;
		}

		public string getLineName()
		{
			return this._lineName;
		}

		public void setLineName(string name)
		{
			this._lineName = ((name != null) ? name : string.Empty);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isUndefined()
		{
			// Only the name and the mode are checked; each counts as missing when it is null,
			// empty or whitespace. The source is ignored.
			return string.IsNullOrWhiteSpace(this._lineName) || string.IsNullOrWhiteSpace(this._lineMode);
		}

		public string getLineMode()
		{
			return this._lineMode;
		}

		public void setLineMode(string mode)
		{
			this._lineMode = ((mode != null) ? mode : string.Empty);
		}

		public string getLineSource()
		{
			return this._lineSource;
		}

		public void setLineSource(string source)
		{
			this._lineSource = ((source != null) ? source : string.Empty);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isLineInverted()
		{
			return this._bLineInverted;
		}

		public void setLineInverted([MarshalAs(UnmanagedType.U1)] bool bInverted)
		{
			this._bLineInverted = bInverted;
		}

		/// <summary>
		/// All six fields are carried over, including the delay and its allowed flag, so the clone
		/// can be changed without affecting this instance's values.
		/// </summary>
		public IoLineSettings createClone()
		{
			IoLineSettings result = new IoLineSettings();
			result.setLineName(string.Copy(this._lineName));
			result.setLineMode(string.Copy(this._lineMode));
			result.setLineSource(string.Copy(this._lineSource));
			result._lineDelayUs = this._lineDelayUs;
			result._bLineInverted = this._bLineInverted;
			result._bLineDelayingAllowed = this._bLineDelayingAllowed;
			return result;
		}

		/// <summary>
		/// An input line counts as an external trigger when its source is anything other than
		/// exactly "Off". Equals is case-sensitive, so "off" counts as a real source.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool isConfiguredAsExternalTrigger()
		{
			bool flag = this.isInputLine();
			bool flag2;
			if (flag)
			{
				flag2 = !this._lineSource.Equals("Off");
			}
			else
			{
				flag2 = false;
			}
			return flag2;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isInputLine()
		{
			return this._lineMode.Equals("Input");
		}

		/// <summary>
		/// Any mode other than exactly "Input" reports as output, including an empty mode.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool isOutputLine()
		{
			return !this.isInputLine();
		}

		public void setLineSourceToOff()
		{
			this._lineSource = "Off";
		}

		public void setLineDelayUs(double delayUs)
		{
			this._lineDelayUs = delayUs;
		}

		public double getLineDelayUs()
		{
			return this._lineDelayUs;
		}

		/// <summary>
		/// Clamps against the maximum first, then the minimum. For example, a delay of 150 with
		/// range 0..100 gives Min(150,100)=100, then Max(100,0)=100. If minValue exceeds maxValue,
		/// the result is minValue.
		/// </summary>
		public double getClippedLineDelayUs(double minValue, double maxValue)
		{
			return Math.Max(Math.Min(this._lineDelayUs, maxValue), minValue);
		}

		/// <summary>
		/// Gives the stored delay only while delaying is allowed and 0 otherwise. The stored value
		/// is kept, so turning the flag off and on again restores it.
		/// </summary>
		public double getLineDelayUsByLineAllowsState()
		{
			bool bLineDelayingAllowed = this._bLineDelayingAllowed;
			double result;
			if (bLineDelayingAllowed)
			{
				result = this._lineDelayUs;
			}
			else
			{
				result = 0.0;
			}
			return result;
		}

		public void setLineDelayingAllowed([MarshalAs(UnmanagedType.U1)] bool bAllowed)
		{
			this._bLineDelayingAllowed = bAllowed;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isLineDelayingAllowed()
		{
			return this._bLineDelayingAllowed;
		}

		/// <summary>
		/// True for a non-input line whose source is not "Off" and whose delay is strictly
		/// positive. The delaying-allowed flag is not consulted here.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool isDelayedOutputLine()
		{
			return !this.isInputLine() && !this._lineSource.Equals("Off") && this._lineDelayUs > 0.0;
		}

		/// <summary>
		/// The delay is printed with two decimals, so 1.5 becomes "1.50". logToString below uses
		/// the same layout but omits the name and labels the flag "bDelay".
		/// </summary>
		public override string ToString()
		{
			bool lineDelayingAllowed = this._bLineDelayingAllowed;
			bool bLineInverted = this._bLineInverted;
			double lineDelayUs = this._lineDelayUs;
			return string.Concat(new string[]
			{
				this._lineName + ": ",
				this._lineMode,
				", ",
				this._lineSource,
				", delay=",
				lineDelayUs.ToString("F2"),
				", inverted=",
				bLineInverted.ToString(),
				", can delay=",
				lineDelayingAllowed.ToString()
			});
		}

		public string logToString()
		{
			bool lineDelayingAllowed = this._bLineDelayingAllowed;
			bool bLineInverted = this._bLineInverted;
			double lineDelayUs = this._lineDelayUs;
			return string.Concat(new string[]
			{
				this._lineMode + ", ",
				this._lineSource,
				", delay=",
				lineDelayUs.ToString("F2"),
				", inverted=",
				bLineInverted.ToString(),
				", bDelay=",
				lineDelayingAllowed.ToString()
			});
		}

		/// <summary>
		/// Linear search using string.CompareTo, which is a culture-sensitive comparison. Returns
		/// the first match, so later duplicates are never found. Returns null when no name matches.
		/// </summary>
		public static IoLineSettings findByLineName(string lineName, List<IoLineSettings> settings)
		{
			foreach (IoLineSettings ioLineSettings in settings)
			{
				bool flag = ioLineSettings._lineName.CompareTo(lineName) == 0;
				bool flag2 = flag;
				if (flag2)
				{
					return ioLineSettings;
				}
			}
			return null;
		}

		/// <summary>
		/// Copies only the delay and its allowed flag, and only into the first destination line
		/// with the same name. Destination lines without a match, and mode, source and inversion,
		/// stay untouched.
		/// </summary>
		public static void copyLineDelaysTo(List<IoLineSettings> srcSettings, List<IoLineSettings> dstSettings)
		{
			foreach (IoLineSettings ioLineSettings in srcSettings)
			{
				IoLineSettings ioLineSettings2 = IoLineSettings.findByLineName(ioLineSettings._lineName, dstSettings);
				bool flag = ioLineSettings2 != null;
				if (flag)
				{
					ioLineSettings2._lineDelayUs = ioLineSettings._lineDelayUs;
					ioLineSettings2._bLineDelayingAllowed = ioLineSettings._bLineDelayingAllowed;
				}
			}
		}

		private string getStringOrEmpty(string value)
		{
			return (value != null) ? value : string.Empty;
		}
	}
}
