/*
 * Maps each application LoggingLevel one-to-one onto a log4net level; any value without a case,
 * such as an undefined cast integer, throws instead.
 */
using Taldarix.Common.Exceptions;

namespace Taldarix.Common
{
	public static class LoggingLevelExtensionMethods
	{
		public static log4net.Core.Level GetLog4NetLevel(this LoggingLevel loggingLevel)
		{
			switch (loggingLevel)
			{
				case LoggingLevel.Info:
					return log4net.Core.Level.Info;
				case LoggingLevel.Warn:
					return log4net.Core.Level.Warn;
				case LoggingLevel.Error:
					return log4net.Core.Level.Error;
				case LoggingLevel.Debug:
					return log4net.Core.Level.Debug;
			}
			throw new SonoLabException($"Unknown logging level: {loggingLevel}");
		}
	}
}
