/*
 * Declares the COM Attachments collection of an Outlook mail item. It is matched to the COM
 * interface by its GUID, and it is enumerable and indexed through its default Item member.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	[ComImport]
	[DefaultMember("Item")]
	[TypeIdentifier]
	[Guid("0006303C-0000-0000-C000-000000000046")]
	public interface Attachments : IEnumerable
	{
		/// <summary>
		/// Add is dispatched by DispId 101. Type, Position and DisplayName may be omitted, and
		/// every argument is marshalled as a VARIANT.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(101)]
		Attachment Add([In][MarshalAs(UnmanagedType.Struct)] object Source, [Optional][In][MarshalAs(UnmanagedType.Struct)] object Type, [Optional][In][MarshalAs(UnmanagedType.Struct)] object Position, [Optional][In][MarshalAs(UnmanagedType.Struct)] object DisplayName);
	}
}
