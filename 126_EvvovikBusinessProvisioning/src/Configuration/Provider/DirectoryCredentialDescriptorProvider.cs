/*
 * Builds the folder permission descriptors for the install location and for the Evvovik folders
 * under the 64-bit and 32-bit program files and under common application data. Both methods are
 * lazy iterators, so paths are computed, and the registry is read, only when a caller enumerates
 * them, and again on every enumeration. These methods only build descriptors; they change no
 * permissions themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core;
using Microsoft.Win32;

namespace Evvovik.Business.Provisioning.Configuration.Provider
{
	internal static class DirectoryCredentialDescriptorProvider
	{
		/// <summary>
		/// The first three descriptors use RemoveIfExists and the last uses AddIfNotExists; each
		/// one asks for its folder to be created if it is missing.
		/// </summary>
		public static IEnumerable<CredentialInheritanceDescriptor> GetDirectoryInheritanceDescriptors(string installLocation)
		{
			yield return new CredentialInheritanceDescriptor()
			{
				Folder = installLocation,
				CreateFolderIfNotExists = true,
				InheritanceAdjustment = CredentialInheritance.RemoveIfExists
			};
			
			// Read from the 64-bit registry view, since in a 32-bit process the SpecialFolder
			// program files path points to the x86 folder instead.
			yield return new CredentialInheritanceDescriptor()
			{
				Folder = Path.Combine(GetProgramFiles64(), "Evvovik"),
				CreateFolderIfNotExists = true,
				InheritanceAdjustment = CredentialInheritance.RemoveIfExists
			};

			yield return new CredentialInheritanceDescriptor()
			{
				Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Evvovik"),
				CreateFolderIfNotExists = true,
				InheritanceAdjustment = CredentialInheritance.RemoveIfExists
			};

			yield return new CredentialInheritanceDescriptor()
			{
				Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvovik"),
				CreateFolderIfNotExists = true,
				InheritanceAdjustment = CredentialInheritance.AddIfNotExists
			};
		}

		/// <summary>
		/// Grants full control on the x86 program files Evvovik folder to the built-in Users group,
		/// and on the common application data Evvovik folder to Everyone (WorldSid).
		/// </summary>
		public static IEnumerable<CredentialDescriptor> GetDirectoryDescriptors()
		{
			yield return new CredentialDescriptor()
			{
				Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Evvovik"),
				FileSystemRights = FileSystemRights.FullControl,
				WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.BuiltinUsersSid),
				CreateFolderIfNotExists = true,
				Action = CredentialAction.Allow
			};

			yield return new CredentialDescriptor()
			{
				Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvovik"),
				FileSystemRights = FileSystemRights.FullControl,
				WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.WorldSid),
				CreateFolderIfNotExists = true,
				Action = CredentialAction.Allow
			};
		}

		/// <summary>
		/// Reads ProgramFilesDir from the 64-bit HKLM view; if the key or the value is missing, it
		/// falls back to the fixed C:\Program Files path.
		/// </summary>
		private static string GetProgramFiles64()
		{
			var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
			var x64RegKey = localKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion");
			var fallbackPath = @"C:\Program Files";
			return x64RegKey?.GetValue("ProgramFilesDir")?.ToString()
			       ?? fallbackPath;
		}
	}
}
