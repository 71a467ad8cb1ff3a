/*
 * Declares the Windows Firewall COM interfaces needed here. Each interface is matched to its COM
 * type by its Guid, and TypeIdentifier marks it as an embedded, type-equivalent interop type. The
 * runtime supplies member bodies, hence InternalCall. Control runs from INetFwMgr.LocalPolicy to
 * INetFwPolicy.CurrentProfile to INetFwProfile.FirewallEnabled. Separately, INetFwPolicy2.Rules
 * yields INetFwRules, whose items are INetFwRule objects exposing Name and Enabled.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NetFwTypeLib;

[Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
[ComImport]
[TypeIdentifier]
public interface INetFwPolicy
{
    /// <summary>
    /// DispId gives the dispatch number COM uses to find each member, so it must keep its exact
    /// value.
    /// </summary>
    [DispId(1)]
    INetFwProfile CurrentProfile
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        get;
    }
}

[Guid("174A0DDA-E9F9-449D-993B-21AB667CA456")]
[ComImport]
[TypeIdentifier]
public interface INetFwProfile
{
    [DispId(2)]
    bool FirewallEnabled
    {
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
        // The In attribute marshals the setter value one way, into COM.
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [param: In]
        set;
    }
}

[Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
[ComImport]
[TypeIdentifier]
public interface INetFwMgr
{
    [DispId(1)]
    INetFwPolicy LocalPolicy
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        get;
    }
}

[Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2")]
[ComImport]
[TypeIdentifier]
public interface INetFwRule
{
    /// <summary>
    /// BStr marshals the name as a COM BSTR string in both directions.
    /// </summary>
    [DispId(1)]
    string Name
    {
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [param: In]
        [param: MarshalAs(UnmanagedType.BStr)]
        set;
    }

    [DispId(14)]
    bool Enabled
    {
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [param: In]
        set;
    }
}

[Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
[ComImport]
[TypeIdentifier]
public interface INetFwPolicy2
{
    [DispId(7)]
    INetFwRules Rules
    {
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }
}

[Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009")]
[ComImport]
[TypeIdentifier]
public interface INetFwRules : IEnumerable
{
    /// <summary>
    /// DispId -4 is the standard COM new-enum member. The custom marshaler turns the returned
    /// IEnumVARIANT into a .NET IEnumerator, so foreach over the rules works. The new modifier
    /// hides IEnumerable.GetEnumerator.
    /// </summary>
    [DispId(-4)]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [MethodImpl(MethodImplOptions.InternalCall)]
    new IEnumerator GetEnumerator();
}
