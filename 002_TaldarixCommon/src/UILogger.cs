/*
 * Writes one Info line per UI command through a single shared logger, optionally followed by a
 * value or a list of key=value pairs. Every call runs inside
 * ExceptionHandler.ExecuteAndLogException with the same logger, so a failure while formatting or
 * writing goes to that helper.
 */
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Taldarix.Common
{
	/// <summary>
	/// Logger used by UI
	/// The difference between the UI logger and other loggers is that it logs at the command level (not methods called
	/// when commands are invoked).
	/// </summary>
	public static class UILogger
	{
		private static readonly ILogger _logger = LoggerManager.GetLogger();


		public static void LogCommand(UICommand cmd)
		{
			ExceptionHandler.ExecuteAndLogException(() => _logger.Info($"{cmd}"), _logger);
		}

		public static void LogValue(UICommand cmd, object value)
		{
			ExceptionHandler.ExecuteAndLogException(() => _logger.Info($"{cmd} {ValueToString(value)}"), _logger);
		}

		public static void LogDictionary(UICommand cmd, Dictionary<string, object> dictionary)
		{
			ExceptionHandler.ExecuteAndLogException(() =>
			{
				string s = DictionaryToString(dictionary);
				_logger.Info($"{cmd} {s}");
			}, _logger);
		}

		private static string DictionaryToString(Dictionary<string, object> dictionary)
		{
			// Pairs follow the dictionary's enumeration order, for example Speed=5, Name="A".
			return string.Join(", ", dictionary.Select(keyValuePair => keyValuePair.Key + "=" + ValueToString(keyValuePair.Value)));
		}

		/// <summary>
		/// Strings are quoted so empty or space-padded text stays visible, e.g. "" for an empty
		/// string; null prints as NULL.
		/// </summary>
		private static string ValueToString(object value)
		{
			if (value == null) return "NULL";
			else if (value is string) return $"\"{value}\"";
			else return value.ToString();
		}
	}
}
