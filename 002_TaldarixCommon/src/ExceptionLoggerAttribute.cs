/*
 * Logs failures of methods intercepted through Unity policy injection: the attribute supplies a
 * call handler that first runs the rest of the pipeline, then, if the result carries an exception,
 * writes its message, each argument and the stack trace to the console. The result is returned
 * unchanged, so the exception still reaches the caller.
 */
using System;
using Unity.Interception.PolicyInjection.Pipeline;
using Unity.Interception.PolicyInjection.Policies;
using Unity;

namespace Taldarix.Common
{
    public class ExceptionLoggerAttribute : HandlerAttribute
    {
        public override ICallHandler CreateHandler(IUnityContainer container)
        {
            return new ExceptionLoggerCallHandler();
        }
    }
    public class ExceptionLoggerCallHandler : ICallHandler
    {
        public int Order { get; set; }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            var methodReturn = getNext()(input, getNext);

            if (methodReturn.Exception != null)
            {
                // Log the error
                Console.WriteLine("Exception occurred: " + methodReturn.Exception.Message);
                Console.WriteLine("Parameters:");
                foreach (var param in input.Arguments)
                {
                    // A null argument prints as an empty line.
                    Console.WriteLine(param?.ToString());
                }
                Console.WriteLine();
                Console.WriteLine("StackTrace:");
                Console.WriteLine(methodReturn.Exception.StackTrace);
            }

            return methodReturn;
        }
    }
}
