using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Messaging.Email.Contracts;

namespace VelnoLin.Tools.Messaging.Email
{
    /// <summary>
    /// Sends mails through Simple MAPI (MAPISendMail), so the user's default mail client composes
    /// or sends them.
    /// </summary>
    public class MapiEmailService : IMapiEmailService
    {
        private const string MessagingSubsystemProfilesKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles";
        private const string OfficeKey = @"Software\Microsoft\Office";

        public bool ForceDetectionOverrule { get; set; }

        public bool IsOutlookProfileConfigured()
        {
            if (ForceDetectionOverrule)
            {
                return true;
            }

            try
            {
                // Outlook up to 2010 keeps its profiles under the messaging subsystem; later
                // versions keep them under the Office version key (Office\<version>\Outlook\Profiles).
                using (var profilesKey = Registry.CurrentUser.OpenSubKey(MessagingSubsystemProfilesKey))
                {
                    if (profilesKey != null && profilesKey.SubKeyCount > 0)
                    {
                        return true;
                    }
                }

                using (var officeKey = Registry.CurrentUser.OpenSubKey(OfficeKey))
                {
                    if (officeKey == null)
                    {
                        return false;
                    }

                    return officeKey.GetSubKeyNames().Any(version =>
                    {
                        using (var versionProfilesKey = officeKey.OpenSubKey(version + @"\Outlook\Profiles"))
                        {
                            return versionProfilesKey != null && versionProfilesKey.SubKeyCount > 0;
                        }
                    });
                }
            }
            catch (Exception)
            {
                // An unreadable registry counts as no profile.
                return false;
            }
        }

        public void WriteMail(IEnumerable<string> attachments, string subject, string body, string recipientAddress, bool sendDirectly)
        {
            var files = (attachments ?? Enumerable.Empty<string>())
                .Select(path => new MapiNative.MapiFileDesc { PathName = path, FileName = Path.GetFileName(path) })
                .ToList();
            var recipients = new List<MapiNative.MapiRecipDesc>();
            if (!string.IsNullOrEmpty(recipientAddress))
            {
                recipients.Add(new MapiNative.MapiRecipDesc
                {
                    RecipClass = MapiNative.MapiTo,
                    Name = recipientAddress,
                    Address = "SMTP:" + recipientAddress
                });
            }

            var message = new MapiNative.MapiMessage
            {
                Subject = subject,
                NoteText = body,
                FileCount = files.Count,
                RecipCount = recipients.Count
            };

            // Without sendDirectly the client logs on if needed and shows the compose window.
            var flags = sendDirectly ? 0 : MapiNative.MapiLogonUi | MapiNative.MapiDialog;

            int result;
            try
            {
                message.Files = AllocateArray(files);
                message.Recips = AllocateArray(recipients);
                result = SendOnStaThread(message, flags);
            }
            catch (Exception exception) when (exception is DllNotFoundException || exception is EntryPointNotFoundException)
            {
                throw new OwsCreateException("MAIL01 - No MAPI mail client is available to create the mail item.", exception);
            }
            finally
            {
                FreeArray<MapiNative.MapiFileDesc>(message.Files, files.Count);
                FreeArray<MapiNative.MapiRecipDesc>(message.Recips, recipients.Count);
            }

            switch (result)
            {
                case MapiNative.SuccessSuccess:
                case MapiNative.MapiUserAbort:
                    // The user closing the compose window without sending is no error.
                    return;
                case MapiNative.MapiETooManyFiles:
                case MapiNative.MapiEAttachmentNotFound:
                case MapiNative.MapiEAttachmentOpenFailure:
                case MapiNative.MapiEAttachmentWriteFailure:
                    throw new OwsCreateException($"MAIL02 - The attachments could not be attached (MAPI error {result}).");
                default:
                    throw new OwsCreateException($"MAIL01 - The mail item could not be created (MAPI error {result}).");
            }
        }

        /// <summary>
        /// MAPI clients expect a single-threaded apartment; callers may come from the thread pool.
        /// </summary>
        private static int SendOnStaThread(MapiNative.MapiMessage message, int flags)
        {
            var result = 0;
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    result = MapiNative.MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, flags, 0);
                }
                catch (Exception exception)
                {
                    error = exception;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            if (error != null)
            {
                throw error;
            }

            return result;
        }

        private static IntPtr AllocateArray<T>(IList<T> items) where T : class
        {
            if (items.Count == 0)
            {
                return IntPtr.Zero;
            }

            var size = Marshal.SizeOf(typeof(T));
            var block = Marshal.AllocHGlobal(size * items.Count);
            for (var i = 0; i < items.Count; i++)
            {
                Marshal.StructureToPtr(items[i], IntPtr.Add(block, i * size), false);
            }

            return block;
        }

        private static void FreeArray<T>(IntPtr block, int count) where T : class
        {
            if (block == IntPtr.Zero)
            {
                return;
            }

            var size = Marshal.SizeOf(typeof(T));
            for (var i = 0; i < count; i++)
            {
                Marshal.DestroyStructure(IntPtr.Add(block, i * size), typeof(T));
            }

            Marshal.FreeHGlobal(block);
        }
    }
}
