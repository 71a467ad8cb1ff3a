// Stand-in for the Unity.Interception package's call-handler types, which NuGet does not serve here.
using System;
using System.Collections.Generic;
using System.Reflection;
using Unity.Interception.PolicyInjection.Pipeline;

namespace Unity.Interception.PolicyInjection.Pipeline
{
    public delegate IMethodReturn InvokeHandlerDelegate(IMethodInvocation input, GetNextHandlerDelegate getNext);

    public delegate InvokeHandlerDelegate GetNextHandlerDelegate();

    public interface IMethodInvocation
    {
        IList<object> Arguments { get; }

        MethodBase MethodBase { get; }

        object Target { get; }
    }

    public interface IMethodReturn
    {
        Exception Exception { get; }
    }

    public interface ICallHandler
    {
        IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext);

        int Order { get; set; }
    }
}

namespace Unity.Interception.PolicyInjection.Policies
{
    public abstract class HandlerAttribute : Attribute
    {
        public abstract ICallHandler CreateHandler(IUnityContainer container);
    }
}
