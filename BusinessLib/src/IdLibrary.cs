using System;
using System.Text;
using System.IO;
using NLog;

namespace BusinessLib
{
	[Serializable]
	public class	IdLibrary
	{
		//Class constants
		public	const string	DEFT_DBNAME = "OfficeDemo";
		public	const string	DEFT_USERID = "OfficeDemoUser";
		public	const string	DEFT_USERPASSWORD = "<password>";
		public static string	CLASS_NAME = typeof(IdLibrary).ToString();

		#region Public Interface(s)

		//Special encoding so a diagnostic message to log file can show utf-8 punctuation encoding
		public class Utf8StringWriter : StringWriter
		{
			public override Encoding Encoding
			{
				get
				{
					return Encoding.UTF8;
				}
			}
		}

		//Target response for an item that was searched.
		public enum TriResult
		{
			SUCCESS    	= 0x00,    //hex 00 == dec 0
			NOTFOUND   	= 0x01,    //hex 01 == dec 1
			FAIL       	= 0x02,    //Etc.
		};

		/// <summary>
		/// Anything other than SUCCESS counts as an error, NOTFOUND included.
		/// </summary>
		public static bool AnyIdError(TriResult aResult)
		{
			if(aResult == TriResult.SUCCESS)
			{
				return false;
			}
			return true;	//some condition not met, typically, FAIL, but could be conditionally OK in other circumstances (ie. NOTFOUND, or Whatever)
		}
		#endregion Public Interface(s)

		#region Logging Methods
		private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Ordered from most to least detail; the numeric value rises as depth falls.
		/// </summary>
		public enum LogDocDepth
		{
			MAX,
			FULL,
			MODERATE,
			MINIMUM,
		}
		/// <summary>
		/// Error always passes regardless of the logger's configuration; Fatal, Off and any other
		/// level always return false.
		/// </summary>
		public static bool WithinLoggerLevel(Logger aLogger, LogLevel aLevel)
		{
			if( (aLevel == LogLevel.Trace )  && (aLogger.IsTraceEnabled == true) )
			{
				return true;
			}
			if( (aLevel == LogLevel.Debug )  && (aLogger.IsDebugEnabled == true) )
			{
				return true;
			}
			if( (aLevel == LogLevel.Info )  && (aLogger.IsInfoEnabled == true) )
			{
				return true;
			}
			if( (aLevel == LogLevel.Warn )  && (aLogger.IsWarnEnabled == true) )
			{
				return true;
			}
			if(aLevel == LogLevel.Error)
			{
				return true;
			}
			return false;
		}
		#endregion Logging methods	
	}
}
