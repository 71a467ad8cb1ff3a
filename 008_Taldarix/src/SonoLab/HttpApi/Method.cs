/*
 * Parses one method-call request of the form object.Method(arguments) and invokes it through
 * reflection on an object chosen by name. Execute first runs Parse to fill ObjectName, MethodName
 * and Arguments. It then picks the target: an instance resolved from the Unity container for
 * "instrument", "status" and "api", or the static InstrumentConfiguration type for "config".
 * ExecuteMethodAndUpdateCorrectedText tries each overload with the parsed arguments and rewrites
 * CorrectedText to the call that ran. Failures come back as error strings instead of exceptions,
 * so each becomes the JSON value for its request.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Unity;
using Taldarix.Common;
using System.Collections.Generic;
using Taldarix.Common.Interfaces;
using System.Linq;

namespace Taldarix.SonoLab.HttpApi
{
    public class Method : Request
    {
        #region Private Definitions

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        #endregion

        public string ObjectName { get; set; }
        public string MethodName { get; set; }
        public object[] Arguments { get; set; }

        public Method(string text)
            : base(text)
        { }

        public override object Execute()
        {
            object value = null;
            try
            {
                // Parse returns null on success and an error message otherwise, which is passed
                // back as the request's value.
                string error = Parse();
                if (!String.IsNullOrEmpty(error))
                    return error;

                // Any of the standard "instrument.ShutdownHandler()" methods - these come from the Instrument object
                if (ObjectName == "instrument")
                {
                    IInstrument instrument = UnityContainerSingleton.Instance.Resolve<IInstrument>();
                    value = ExecuteInstanceMethod(instrument);
                }
                else if (ObjectName == "status")
                {
                    IInstrumentStatus instrument = UnityContainerSingleton.Instance.Resolve<IInstrumentStatus>();
                    value = ExecuteInstanceMethod(instrument);
                }
                // config is the only static class we support 
                else if (ObjectName == "config")
                {
                    value = ExecuteStaticMethod(typeof(InstrumentConfiguration));
                }
                // this is the generic api in general
                else if (ObjectName == "api")
                {
                    IRequestHandler api = UnityContainerSingleton.Instance.Resolve<IRequestHandler>();
                    value = ExecuteInstanceMethod(api);
                }
                else
                {
                    value = "Invalid method call - Unknown object: " + ObjectName;
                }
            }
            catch(Exception ex)
            {
                // Reflection wraps exceptions thrown by the invoked code, so the inner message,
                // when present, is the more specific one.
                string exMsg = ex.InnerException == null ? ex.Message : ex.InnerException.Message;
                value = "Invalid method call - Exception: " + exMsg;
            }
            return value;
        }

        private string Parse()
        {
            // This is the cobbled together query string parser for the methods that have been requested
            int indexOfParen = Text.IndexOf('(');
            // indexOfParen below 1 covers both a missing '(' and one at the very start with no
            // name before it.
            if (indexOfParen < 1) return "Invalid method call - missing ("; 

            string methodString = Text.Substring(0, indexOfParen).Trim();
            if (string.IsNullOrEmpty(methodString)) return "Invalid method call - missing object and method names";

            int indexOfPeriod = methodString.IndexOf(".");
            if (indexOfPeriod < 1) return "Invalid method call - invalid object.method text";

            // The object name is lower-cased so "Instrument" and "instrument" both match; the
            // method name keeps its case for the reflection lookup.
            this.ObjectName = methodString.Substring(0, indexOfPeriod).Trim().ToLower();
            this.MethodName = methodString.Substring(indexOfPeriod + 1).Trim();


            int indexOfClosingParen = Text.IndexOf(')');
            if (indexOfClosingParen < 0) return "Invalid method call - missing (";

            // The text between the first '(' and the first ')' is wrapped as a JSON array. For
            // instrument.Move(1, "x") the arguments become [1, "x"], which Json.NET yields as an
            // Int64 and a string; empty parentheses give an empty array.
            string arguments = Text.Substring(indexOfParen + 1, indexOfClosingParen - (indexOfParen + 1)).Trim();
            arguments = "[" + arguments + "]";
            this.Arguments = JsonConvert.DeserializeObject<object[]>(arguments);
            return null;
        }

        private object ExecuteStaticMethod(Type type)
        {   
            return ExecuteMethodAndUpdateCorrectedText(null, ReflectionHelpers.GetMethodInfos(type, MethodName));
        }

        private object ExecuteInstanceMethod(object instance)
        {            
            return ExecuteMethodAndUpdateCorrectedText(instance, ReflectionHelpers.GetMethodInfos(instance, MethodName));
        }

        /// <summary>
        /// This method exists as a workaround for decent method overloading
        /// </summary>
        private object ExecuteMethodAndUpdateCorrectedText(object instance, IEnumerable<MethodInfo> methodInfos)
        {
            object value = null;

            if (methodInfos == null || !methodInfos.Any())
            {
                value = "Invalid method call - Unknown " + ObjectName + " method: " + MethodName;
            }
            else
            {
                bool found = false;

                // Overloads are tried in the order ReflectionHelpers returns them. An
                // InvalidCastException means the arguments did not fit this overload, and the next
                // one is tried.
                foreach (var methodInfo in methodInfos)
                {
                    string typeName = instance != null ? instance.GetType().FullName : methodInfo.DeclaringType.FullName;
                    try
                    {                        
                        value = ReflectionHelpers.ExecuteMethod(instance, Arguments, methodInfo);
                        if (methodInfo.ReturnType == typeof(void))
                        {
                            value = "No return type";
                        }

                        string input = JsonConvert.SerializeObject(Arguments);
                        // Example: arguments 1 and "x" serialize to [1,"x"], so CorrectedText
                        // becomes instrument.Move(1,"x"), built from the lower-cased object name
                        // and the matched method's own name.
                        input = input.Substring(1, input.Length - 2); // need to remove the first and last []
                        CorrectedText = ObjectName + "." + methodInfo.Name + "(" + input + ")";
                        found = true;
                        break;
                    }
                    catch (InvalidCastException iace)
                    {
                        // if it fails because the overload cannot be casted, try the next value
                        _logger.Debug("Overload for method " + typeName + "." + methodInfo.Name + " doesn't match the arguments that were provided", iace);
                    }
                    catch (TargetInvocationException tie)
                    {
                        _logger.Debug("Exception while executing " + typeName + "." + methodInfo.Name, tie);
                        // The method body itself threw, so no other overload is tried, and the
                        // inner exception's message and type are reported.
                        found = true; // even though it's not what we want we did execute this method.
                        value = tie.InnerException == null ? "Method threw unknown exception" : "Method threw exception: " + tie.InnerException.Message + ", exception type: " + tie.InnerException.GetType().FullName;
                        break;
                    }
                    catch (Exception ex)
                    {
                        _logger.Debug("Unknown exception while executing " + typeName + "." + methodInfo.Name, ex);
                        // This case has no break, so the remaining overloads are still tried, and
                        // a later success or failure replaces this value.
                        found = true; // even though it's not what we want we did execute this method.
                        value = "Method threw unknown exception: " + ex.Message + ", exception type: " + ex.GetType().FullName;
                    }

                }

                // Reached only when every overload failed with InvalidCastException.
                if (!found)
                {
                    value = "Invalid method call - No " + ObjectName + " overload found for method: " + MethodName;
                }
            }

            return value;
        }
    }
}
