using Taldarix.Common;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Taldarix.SonoLab.MethodManager
{
  public class MethodSerializer
  {
    private static readonly ILogger _logger = LoggerManager.GetLogger();

    /// <summary>
    /// The version in which we started writing a different method signature with this class.
    /// 1.0: Signs method with just name, version, name of every step
    /// 1.1: Adds GlobalName to signature
    /// 2.0: Method duration is now a float value
    /// 3.0: TreatmentTemp and related properties are removed, AutoTuneFreq is added, ColWTemp is renamed to Temp, ColADuration is
    ///      renamed to TreatmentDuration, ColAPulseLength is renamed to PIP, ColAPulsesPerBurst is renamed to CPB,
    ///      ColS1Duration is renamed to A_DitherDuration, ColAS7Start is renamed to A_DitherAmplitude,
    ///      ColAS5Rate is renamed to A_DitherSpeed, ColS2PostDitherDelay is renamed to A_PostDitherDelay,
    ///      SonicationCode is now an enum and SetpointTemperature is an int, we now validate instrument specific items like PIP during deserialization.
    /// 4.0: Scans have three axes of dither now instead of two: A, B, C
    /// </summary>
    public const float V1_VERSION = 1F;

    public const float V2_VERSION = 2F;
    public const float V3_VERSION = 3F;
    public const float V4_VERSION = 4F;
    public const float LAST_VERSION_FOR_SIGNATURE = V3_VERSION;
    public const float LATEST_VERSION = V4_VERSION;

    /// <summary>
    /// Divide milliseconds by this to get seconds
    /// </summary>
    private const int MILLISECONDS_TO_SECONDS = 1000;

    /// <summary>
    /// If adjusting the method overlaps the min/max running temp by less than this,
    /// set the min/max resume temps to the current running temp.
    /// </summary>
    private const float MIN_RESUME_TEMP_OFFSET = 1.0F;

    /// <summary>
    /// Serialize to XML
    /// </summary>
    /// <param name="method">Method to serialize</param>
    /// <param name="writer">Destination</param>
    public void Serialize(Method method, TextWriter writer)
    {
      if (method == null)
        throw new ArgumentNullException("method");
      if (writer == null)
        throw new ArgumentNullException("writer");

      var serializer = new XmlSerializer(typeof(Method));

      Retryer.DoWithRetries("Serialize method",
                            () => serializer.Serialize(writer, method));
    }

    /// <summary>
    /// Serialize to XML
    /// </summary>
    /// <param name="method">Method to serialize</param>
    /// <param name="writer">Destination</param>
    public void Serialize(IMethod method, TextWriter writer)
    {
      Serialize((Method)method, writer);
    }

    /// <summary>
    /// Serialize to
    /// </summary>
    /// <param name="method">Method to serialize</param>
    /// <param name="filePath">Destination</param>
    public void Serialize(Method method, string filePath)
    {
      if (method == null)
        throw new ArgumentNullException("method");
      if (filePath == null)
        throw new ArgumentNullException("filePath");

      Retryer.DoWithRetries("Create StreamWriter and serialize method",
                            () =>
                            {
                              using (var writer = new StreamWriter(filePath))
                              {
                                Serialize(method, writer);
                              }
                            });
    }

    /// <summary>
    /// Serialize to
    /// </summary>
    /// <param name="method">Method to serialize</param>
    /// <param name="filePath">Destination</param>
    public void Serialize(IMethod method, string filePath)
    {
      Serialize((Method)method, filePath);
    }

    /// <summary>
    /// Serialize to XML
    /// </summary>
    /// <param name="method">Method to serialize</param>
    /// <returns>Method XML text</returns>
    public string Serialize(Method method)
    {
      using (var writer = new StringWriter())
      {
        Serialize(method, writer);
        return writer.ToString();
      }
    }

    /// <summary>
    /// Deserialize from XML
    /// </summary>
    /// <param name="reader">Source</param>
    /// <param name="method">Resulting method if returns "valid"</param>
    /// <returns>Whether returned method is valid or not (and if not, then why)</returns>
    public MethodValidationResult Deserialize(TextReader reader, out IMethod method)
    {
      method = null;

      if (reader == null)
        throw new ArgumentNullException("reader");

      var deserializer = new XmlSerializer(typeof(Method));
      try
      {
        method = (Method)deserializer.Deserialize(reader);
      }
      catch
      {
        return MethodValidationResult.InvalidMethodFile;
      }

      method.HasValidSignature = MethodSigner.VerifySignature((Method)method);
      if (InstrumentConfiguration.Instrument.UsesPlates() && method.HolderName != null && method.HolderName.Contains("\\"))
      {
        method.IsSonoLab8Method = true;
      }

      UpdateToLatestVersion(method);
      AdjustParametersIfNeeded(method);
      return MethodValidationResult.NoError;
    }

    /// <summary>
    /// Deserialize from XML
    /// </summary>
    /// <param name="methodText">XML text to deserialize</param>
    /// <param name="method">Resulting method if returns "valid"</param>
    /// <returns>Whether returned method is valid or not (and if not, then why)</returns>
    public MethodValidationResult Deserialize(string methodText, out IMethod method)
    {
      using (var reader = new StringReader(methodText))
      {
        return Deserialize(reader, out method);
      }
    }

    /// <summary>
    /// Deserialize from file
    /// </summary>
    /// <param name="filePath">File to deserialize</param>
    /// <param name="method">Resulting method if returns "valid"</param>
    /// <returns>Whether returned method is valid or not (and if not, then why)</returns>
    public MethodValidationResult DeserializeFromPath(string filePath, out IMethod method)
    {
      method = null;

      if (filePath == null)
        throw new ArgumentNullException("filePath");

      if (!File.Exists(filePath))
        throw new FileNotFoundException(string.Format("Method file not found: {0}", filePath));

      IMethod result = null;
      MethodValidationResult methodCeck = MethodValidationResult.InvalidMethodFile;

      Retryer.DoWithRetries("Create StreamReader",
                            () =>
                            {
                              using (var reader = new StreamReader(filePath))
                              {
                                methodCeck = Deserialize(reader, out result);
                              }
                            }, 5, 50, 1.8);
      method = result;

      return methodCeck;
    }

    /// <summary>
    /// Deserialize from an XmlDocument.
    /// This is useful when we've loaded a method from a file and conditionally modified some things
    /// before validating and using it.
    /// </summary>
    /// <param name="xmlDoc"></param>
    /// <param name="updateVersion"></param>
    /// <returns></returns>
    public Method DeserializeFromXMLDoc(XmlDocument xmlDoc, bool updateVersion = true)
    {
      if (xmlDoc == null)
        throw new ArgumentNullException("xmlDoc");

      // If deserialization fails, we will explicitly throw an error.  This will help
      // with determining if the XML was ill-formed
      Method method;
      try
      {
        using (var reader = XmlReader.Create(new StringReader(xmlDoc.InnerXml)))
        {
          var deserializer = new XmlSerializer(typeof(Method));
          method = (Method)deserializer.Deserialize(reader);
        }
      }
      catch (Exception e)
      {
        throw new SonoLabMethodValidationException(MethodValidationResult.InvalidMethodFile, e);
      }

      method.HasValidSignature = MethodSigner.VerifySignature(method);
      if (updateVersion)
      {
        UpdateToLatestVersion(method);
      }
      AdjustParametersIfNeeded(method);
      return method;
    }

    private void UpdateToLatestVersion(IMethod method)
    {
      // Make sure we preserve the signed state so that other code doesn't have to worry about this, because they
      // may not know that we have updated the signature, for example.
      bool sign = method.HasValidSignature;

      float methodVersion;
      if (!MethodSigner.TryGetVersionNumber((Method)method, out methodVersion))
      {
        methodVersion = 0;
      }

      switch (methodVersion)
      {
        case 0:
        case 1:
          UpgradeFromV0OrV1toV2(method);
          goto case 2;

        case 2:
          UpgradeFromV2toV3(method);
          goto case 3;

        case 3:
          UpgradeFromV3toV4(method);
          goto case 4;

        case 4:
          // Nothing to do here now, we just need the AdjustParametersIfNeeded() step see below
          break;
      }

      if (sign)
        MethodSigner.Sign(method, V4_VERSION);
    }

    private void UpgradeFromV0OrV1toV2(IMethod method)
    {
      method.VisitSteps(step =>
                        {
                          var treatmentStep = step as TreatmentStep;
                          if (treatmentStep != null)
                          {
                            // Need to round to avoid issues with converting from ms to seconds producing lots of 
                            // decimal digits which starts causing failures in the signatures
                            treatmentStep.Duration = (float) Math.Round(treatmentStep.Duration / MILLISECONDS_TO_SECONDS, 1);
                            return false;
                          }

                          var delayStep = step as DelayStep;
                          if (delayStep != null)
                          {
                            // Need to round to avoid issues with converting from ms to seconds producing lots of 
                            // decimal digits which starts causing failures in the signatures
                            delayStep.Duration = (float) Math.Round(delayStep.Duration / MILLISECONDS_TO_SECONDS, 1);
                          }
                          return false;
                        });
    }

    private void UpgradeFromV2toV3(IMethod method)
    {
      method.RunDegas = true;
    }

    private void UpgradeFromV3toV4(IMethod method)
    {
      method.AdjustWaterDuringMethod = Convert.ToBoolean(TagLookup.Singleton.GetTag("Method.AdjustWaterDuringMethod").Default);
      method.MinWaterAdjustmentInterval = Convert.ToSingle(TagLookup.Singleton.GetTag("Method.MinWaterAdjustmentInterval").Default);
      method.WaterAdjustmentLevelThreshold = Convert.ToSingle(TagLookup.Singleton.GetTag("Method.WaterAdjustmentLevelThreshold").Default);
    }

    /// <summary>
    /// If the method resume temps merely overlap the running temp range, adjust them to the curren running temp.
    /// Needed because even in Development, users were running methods that were half prod half dev but one of the two
    /// temp tolerances was higher or lower than 1 degree.
    /// </summary>
    /// <param name="method"></param>
    private void AdjustParametersIfNeeded(IMethod method)
    {
      var oldMinTempResumeValue = method.MinTempResumeValue;
      var oldMaxTempResumeValue = method.MaxTempResumeValue;
      method.MinTempResumeValue = NumberHelpers.CoerceToRange(method.MinTempResumeValue, method.MinRunningTemp, method.TempSetpoint - MIN_RESUME_TEMP_OFFSET, true);
      method.MaxTempResumeValue = NumberHelpers.CoerceToRange(method.MaxTempResumeValue, method.TempSetpoint + MIN_RESUME_TEMP_OFFSET, method.MaxRunningTemp, true);

      if (method.MinTempResumeValue != oldMinTempResumeValue)
      {
        _logger.Info($"Adjusted MinTempResumeValue from {oldMinTempResumeValue} to {method.MinTempResumeValue} for method {method.Name}");
      }

      if (method.MaxTempResumeValue != oldMaxTempResumeValue)
      {
        _logger.Info($"Adjusted MaxTempResumeValue from {oldMaxTempResumeValue} to {method.MaxTempResumeValue} for method {method.Name}");
      }
    }
  }
}
