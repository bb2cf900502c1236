/*
 * Declares the part of Outlook's COM mail item interface that is used here, identified by its
 * GUID: the Attachments collection and the Display call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	[ComImport]
	[TypeIdentifier]
	[Guid("00063034-0000-0000-C000-000000000046")]
	public interface _MailItem
	{
		[DispId(63509)]
		Attachments Attachments
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(63509)]
			get;
		}

		/// <summary>
		/// Modal is optional and is marshalled as a VARIANT.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(61606)]
		void Display([Optional][In][MarshalAs(UnmanagedType.Struct)] object Modal);
	}
}
