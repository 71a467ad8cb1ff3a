/*
 * Resolves one property request of the form object.property. The value is read by reflection from
 * the IInstrument or IInstrumentStatus instance in the Unity container, or from the static
 * InstrumentConfiguration type. Errors come back as strings rather than exceptions. On success,
 * CorrectedText is rewritten to the lower-cased object name plus the property's reflected name.
 */
using System;
using System.Reflection;
using Unity;
using Taldarix.Common;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.HttpApi
{
    public class Query: Request
    {
        #region Private Definitions

        private static readonly ILogger _logger = LoggerManager.GetLogger();
        
        #endregion

        public string ObjectName { get; set; }
        public string PropertyName { get; set; }

        public Query(string text)
            : base(text)
        { }

        public override object Execute()
        {
            object value = null;
            try
            {
                string[] nameParts = Text.Split('.');
                // Exactly one period is required, so "status" and "a.b.c" are both rejected;
                // unlike Method, there is no "api" object here.
                if (nameParts.Length != 2)
                {
                    value = "Invalid query - not in the form: object.property";
                }
                else
                {
                    // Lower-casing lets the object name match regardless of case; the property
                    // name is passed on unchanged.
                    this.ObjectName = nameParts[0].Trim().ToLower();
                    this.PropertyName = nameParts[1].Trim();

                    if (ObjectName == "instrument")
                    {
                        IInstrument instrument = UnityContainerSingleton.Instance.Resolve<IInstrument>();
                        value = GetInstanceProperty(instrument);
                    }
                    else if (ObjectName == "status")
                    {
                        IInstrumentStatus instrumentStatus = UnityContainerSingleton.Instance.Resolve<IInstrumentStatus>();
                        value = GetInstanceProperty(instrumentStatus);
                    }
                    else if (ObjectName == "config")
                    {   // parameterless static class
                        value = GetStaticProperty(typeof(InstrumentConfiguration));
                    }
                    else
                    {
                        value = "Invalid query - Unknown object: " + ObjectName;
                    }
                }
            }
            catch(Exception ex)
            {
                // When an exception wraps another, the inner message is reported as the more
                // specific of the two.
                string exMsg = ex.InnerException == null ? ex.Message : ex.InnerException.Message;
                value = "Invalid query - Exception: " + exMsg;
            }

            return value;
        }

        #region Reflection/query methods

        private object GetStaticProperty(Type staticClassType)
        {
            return GetPropertyAndUpdateCorrectedText(null,ReflectionHelpers.GetPropertyInfo(staticClassType, PropertyName));
        }

        private object GetInstanceProperty(object instance)
        {
            return GetPropertyAndUpdateCorrectedText(instance, ReflectionHelpers.GetPropertyInfo(instance, PropertyName));
        }


        private object GetPropertyAndUpdateCorrectedText(Object instance, PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
            {
                // CorrectedText is left as the client's text here, so the error is keyed under
                // what was sent.
                return "Invalid query - Unknown " + ObjectName + " property: " + PropertyName;
            }
            else
            {
                object value = ReflectionHelpers.GetPropertyValue(instance, propertyInfo);
                // The key uses the lower-cased object name and the name from the found
                // PropertyInfo, so it can differ from the client's spelling.
                CorrectedText = ObjectName + "." + propertyInfo.Name;
                return value;
            }
        }

        #endregion
    }
}
