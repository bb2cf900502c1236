/*
 * Ties native string buffers to a context's lifetime. Each node owns one native allocation and
 * frees it when disposed. context_node_wchar_ptr copies a managed string into UTF-16 HGlobal
 * memory and writes the pointer to the caller's target. marshal_context keeps nodes in a linked
 * list and disposes every IDisposable entry when it is disposed itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace msclr
{
namespace interop
{
internal class context_node_base
{
public context_node_base()
{
}

public static bool _Needs_Context = true;
}


internal class context_node_char_ptr : context_node_base, IDisposable
{
/// <summary>
/// Freed through Module1.DeleteArray on either dispose path.
/// </summary>
private unsafe sbyte* _ptr;

unsafe private void ReleaseOnDispose()
{
Module1.DeleteArray((void*)_ptr);
// Keeps this object reachable until the native free has completed.
System.GC.KeepAlive(this);
}
unsafe private void ReleaseOnFinalize()
{
Module1.DeleteArray((void*)_ptr);
System.GC.KeepAlive(this);
}
[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
unsafe protected virtual void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
{
if (disposing)
{
Module1.DeleteArray((void*)_ptr);
System.GC.KeepAlive(this);
}
else
{
ReleaseOnFinalize();
}
}

public void Dispose()
{
Dispose(true);
// Suppresses finalization because the buffer has already been freed.
System.GC.SuppressFinalize(this);
}
}


internal class context_node_wchar_ptr : context_node_base, IDisposable
{
unsafe public context_node_wchar_ptr(char** _to_object, System.String _from_object)
{
// Allocates a null-terminated UTF-16 copy in unmanaged memory; a null string gives IntPtr.Zero,
// which is then written to *_to_object.
_ip = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(_from_object);
*((void**)( _to_object )) = _ip.ToPointer();
}
private void ReleaseOnDispose()
{
Release();
}
private void Release()
{
// Skips the free when nothing was allocated, for example when the source string was null.
if (_ip != System.IntPtr.Zero)
System.Runtime.InteropServices.Marshal.FreeHGlobal(_ip);
}
[global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
protected virtual void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
{
if (disposing)
{
Release();
}
else
{
Release();
}
}

public void Dispose()
{
Dispose(true);
System.GC.SuppressFinalize(this);
}

private System.IntPtr _ip;
}


internal class marshal_context : IDisposable
{
public marshal_context()
{
_clean_up_list = new System.Collections.Generic.LinkedList<object>();
}

internal readonly System.Collections.Generic.LinkedList<object> _clean_up_list;
private void DisposeCleanUpList()
{
// Visits entries in insertion order and skips any that are not IDisposable; an empty list does
// nothing.
System.Collections.Generic.LinkedList<object>.Enumerator enumerator = this._clean_up_list.GetEnumerator();
if (enumerator.MoveNext())
{
do
{
System.IDisposable disposable = enumerator.Current as System.IDisposable;
if (disposable != null)
disposable.Dispose();
}
while (enumerator.MoveNext());
}
}
/// <summary>
/// When disposing is false nothing is freed, and the nodes are left to their own disposal.
/// </summary>
protected virtual void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
{
if (disposing)
{
DisposeCleanUpList();
}
}

public void Dispose()
{
Dispose(true);
System.GC.SuppressFinalize(this);
}
}


}
}
