/*
 * Unity interception call handler that first runs the intercepted call, then writes the target's
 * ToString, the method name and each argument to the console, and returns the call's result
 * unchanged.
 */
using System;
using Unity.Interception.PolicyInjection.Pipeline;

namespace Taldarix.Common
{
    public class LoggerCallHandler : ICallHandler
    {
        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            // The call proceeds before any output, so the console lines appear only after the
            // method has finished.
            IMethodReturn methodReturn = getNext()(input, getNext);
            string methodName = input.MethodBase.Name;
            string className = input.Target.ToString();
            Console.Write(className + "." + methodName + " Parameters:");
            // With no arguments the header ends with " none"; otherwise each argument's ToString
            // goes on its own line.
            if (input.Arguments.Count == 0)
            {
                Console.WriteLine(" none");
            }
            else
            {
                Console.WriteLine();
                foreach (var param in input.Arguments)
                {
                    Console.WriteLine(param.ToString());
                }
            }

            Console.WriteLine();
            return methodReturn;
        }

        public int Order { get; set; }
    }
}
