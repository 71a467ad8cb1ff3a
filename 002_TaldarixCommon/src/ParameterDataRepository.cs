/*
 * Builds an in-memory table of per-parameter metadata keyed by XML element name and answers
 * lookups from it. LoadParameterData clears the table, reads the instrument's base file, following
 * Include elements recursively, and then overlays an optional custom file that may change only
 * Min, Max and Default. Each element becomes or updates one TagInformation, and ProcessAttribute
 * routes each attribute into one of its properties.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Taldarix.Common.Exceptions;
using System;
using Taldarix.Common.Interfaces;
using System.Text;
using System.Linq;

namespace Taldarix.Common
{
	public class ParameterDataRepository
	{
		/// <summary>
		/// Uses the default case-sensitive comparer; a later element with the same name updates the
		/// existing entry instead of adding another.
		/// </summary>
		private Dictionary<string, ITagInformation> _parameterDataDictionary = new Dictionary<string, ITagInformation>();
		private static readonly ILogger _logger = LoggerManager.GetLogger();


		public ParameterDataRepository()
		{
		}

		public ITagInformation GetParameterData(string parameterName)
		{
			ITagInformation parameterData;
			if (_parameterDataDictionary.TryGetValue(parameterName, out parameterData))
				return parameterData;
			else
				return null;
		}

		public void LoadParameterData(InstrumentType instrumentType)
		{
			_parameterDataDictionary.Clear();
			string filename = GetParametersFilename(instrumentType);

			// The base file loads first, with every attribute allowed, so the custom file's Min,
			// Max and Default overwrite base values; a parameter found only in the custom file
			// gets a new entry holding just those.
			LoadParameterFile(filename, minMaxDefaultOnly: false);
			if (File.Exists(Standards.Instance.CustomParametersFile))
			{
				_logger.Info("Loading parameter data from " + Standards.Instance.CustomParametersFile);
				LoadParameterFile(Standards.Instance.CustomParametersFile, minMaxDefaultOnly: true);
			}
		}

		public void LogParameterData()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("ParameterData:");
			var orderedKeys = _parameterDataDictionary.Keys.OrderBy(s => s);
			foreach (string key in orderedKeys)
			{
				ITagInformation parameterData = _parameterDataDictionary[key];
				sb.Append("\n" + key +
								", Default=" + FormatObject(parameterData.Default) +
								", Min=" + FormatObject(parameterData.Min) +
								", Max=" + FormatObject(parameterData.Max) +
								", DisplayName=" + FormatObject(parameterData.DisplayName) +
								", Units=" + FormatObject(parameterData.Units) +
								", Type=" + FormatObject(parameterData.Type) +
								", Keyboard=" + FormatObject(parameterData.Keyboard) +
								", MinimumLength=" + FormatObject(parameterData.MinimumLength) +
								", MaximumLength=" + parameterData.MaximumLength.ToString() +
								", Prompt=" + FormatObject(parameterData.Prompt) +
								string.Format(", InputHint={0}, Validate={1}", FormatObject(parameterData.InputHint), parameterData.Validate));
			}
			_logger.Info(sb);
		}

		/// <summary>
		/// Keeps a missing value (&lt;null&gt;) apart from an empty string (a pair of quotes),
		/// which would otherwise both log as nothing.
		/// </summary>
		private string FormatObject(object value)
		{
			if (value == null) return "<null>";
			else
			{
				if (value is string && ((string)value) == "") return "\"\"";
				else return value.ToString();
			}
		}

		private void LoadParameterFile(string filename, bool minMaxDefaultOnly)
		{
			try
			{
				using (XmlReader reader = XmlReader.Create(filename))
				{
					while (reader.Read())
					{
						switch (reader.NodeType)
						{
							case XmlNodeType.Element:
								string tagName = reader.Name;
								// Include is followed only in base files; in the custom file an
								// Include element falls to the next branch, becomes a parameter
								// named Include, and its Filename attribute is rejected with a
								// warning.
								if (!minMaxDefaultOnly && tagName == "Include")
								{
									string includedFilename = reader.GetAttribute("Filename");
									// If the nested file fails, its own catch wraps the error and
									// this file's catch wraps it again, so the message chain names
									// each file along the include path.
									LoadParameterFile(includedFilename, minMaxDefaultOnly);
								}
								else if (tagName != "ParameterLimits")
								{
									TagInformation parameterData = (TagInformation)GetParameterData(tagName);
									if (parameterData == null)
									{
										parameterData = new TagInformation(tagName);
										_parameterDataDictionary.Add(tagName, parameterData);
									}
									for (int i = 0; i < reader.AttributeCount; i++)
									{
										reader.MoveToAttribute(i);
										try
										{
											string attributeName = reader.Name;
											string attributeValue = reader.Value;

											// In the custom file the first attribute other than
											// Min, Max or Default logs a warning and break leaves
											// the loop, dropping it and every later attribute on
											// that element. Example: <Speed Min="1" Units="rpm"
											// Max="9"/> keeps Min=1 but ignores Units and Max.
											if (minMaxDefaultOnly && attributeName != "Min" && attributeName != "Max" && attributeName != "Default")
											{
												_logger.Warn("Invalid attribute in " + filename +
													": name: " + attributeName + ", value: " + attributeValue);
												break;
											}

											ProcessAttribute(attributeName, attributeValue, parameterData);
										}
										catch (Exception e)
										{
											throw new SonoLabException(e.Message + ", parameter: " + parameterData.Name + ", filename: " + filename, e);
										}
									}

									reader.MoveToElement();
								}
								break;
						}
					}
				}
			}
			catch (Exception e)
			{
				// Any failure, such as a missing file, malformed XML or a bad value, leaves as a
				// SonoLabException, and entries already added stay in the dictionary.
				throw new SonoLabException("Unable to load file " + filename, e);
			}
		}

		/// <summary>
		/// Names match case-sensitively and an unknown name throws, so one misspelled attribute
		/// stops the whole load; Min, Max and Default stay raw strings while the rest are parsed.
		/// </summary>
		private void ProcessAttribute(string attributeName, string attributeValue, TagInformation parameterData)
		{
			switch (attributeName)
			{
				case "DisplayName":
					parameterData.DisplayName = attributeValue;
					break;
				// Keyboard, Type and Units are set-once in TagInformation, so declaring one again
				// in any loaded file throws.
				case "Keyboard":
					KeyboardKind keyboard;
					if (Enum.TryParse(attributeValue, out keyboard))
					{
						parameterData.Keyboard = keyboard;
					}
					else
						throw new Exception("Invalid Keyboard value: " + attributeValue);
					break;
				// Type must come before Min and Max, on this element or an earlier one, for Double
				// limits to become limit expressions, because those setters check Type when
				// assigned.
				case "Type":
					ParameterType type;
					if (Enum.TryParse(attributeValue, out type))
					{
						parameterData.Type = type;
					}
					else
						throw new Exception("Invalid Type value: " + attributeValue);
					break;
				case "Units":
					parameterData.Units = attributeValue;
					break;
				case "Min":
					parameterData.Min = attributeValue;
					break;
				case "Max":
					parameterData.Max = attributeValue;
					break;
				case "Default":
					parameterData.Default = attributeValue;
					break;
				case "Validate":
					if (bool.TryParse(attributeValue, out var validate))
					{
						parameterData.Validate = validate;
					}
					else
					{
						throw new Exception("Invalid Validate value: " + attributeValue);
					}
					break;
				case "Multiline":
					if (bool.TryParse(attributeValue, out var isMultiline))
					{
						parameterData.MultiLine = isMultiline;
					}
					else
					{
						throw new Exception("Invalid Multiline value: " + attributeValue);
					}
					break;
				case "Prompt":
					parameterData.Prompt = attributeValue;
					break;
				case "MinimumLength":
					parameterData.MinimumLength = attributeValue;
					break;
				case "MaximumLength":
					var maxLen = int.MaxValue;
					if (int.TryParse(attributeValue, out maxLen))
					{
						parameterData.MaximumLength = maxLen;
					}
					else
						throw new Exception("Invalid MaximumLength value: " + attributeValue);
					break;
				case "Precision":
					int precision;
					if (int.TryParse(attributeValue, out precision))
					{
						parameterData.Precision = precision;
					}
					else
						throw new SonoLabException("Invalid Precision value: " + attributeValue);
					break;
				case "IsOptional":
					bool isOptional;
					if (bool.TryParse(attributeValue, out isOptional))
					{
						parameterData.IsOptional = isOptional;
					}
					else
						throw new SonoLabException("Invalid IsOptional value: " + attributeValue);
					break;
				default:
					throw new SonoLabException("Unknown parameter data attribute=" + attributeName + ", value=" + attributeValue);
			}
		}

		/// <summary>
		/// Collapses instrument variants onto shared prefixes, testing longer prefixes before the
		/// shorter ones they begin with. Example: a name starting with E220PR gives
		/// E220PRParameters.xml instead of matching E220P; LE220PforSL8x keeps its full name rather
		/// than falling to LE220P; None gives AllParameters.xml; any other name is used as is.
		/// </summary>
		private string GetParametersFilename(InstrumentType instrumentType)
		{
			string pathPrefix = instrumentType.ToString();
			if (pathPrefix == InstrumentType.None.ToString())
			{
				pathPrefix = "All";
			}
			else if (pathPrefix == InstrumentType.LE220PforSL8x.ToString())
			{
			}
			else if (pathPrefix.StartsWith("E220PR", StringComparison.OrdinalIgnoreCase))
			{
				pathPrefix = "E220PR";
			}
			else if (pathPrefix.StartsWith("E220P", StringComparison.OrdinalIgnoreCase))
			{
				pathPrefix = "E220P";
			}
			else if (pathPrefix.StartsWith("LE220PRSC", StringComparison.OrdinalIgnoreCase))
			{
				pathPrefix = "LE220PRSC";
			}
			else if (pathPrefix.StartsWith("LE220P", StringComparison.OrdinalIgnoreCase))
			{
				pathPrefix = "LE220P";
			}

			return pathPrefix + "Parameters.xml";
		}

	}
}
