using System;
using System.Runtime.InteropServices;

namespace VelnoLin.Tools.Messaging.Email
{
    /// <summary>
    /// Simple MAPI declarations (mapi32.dll) used by <see cref="MapiEmailService"/>.
    /// </summary>
    internal static class MapiNative
    {
        public const int SuccessSuccess = 0;
        public const int MapiUserAbort = 1;
        public const int MapiETooManyFiles = 9;
        public const int MapiEAttachmentNotFound = 11;
        public const int MapiEAttachmentOpenFailure = 12;
        public const int MapiEAttachmentWriteFailure = 13;

        public const int MapiLogonUi = 0x00000001;
        public const int MapiDialog = 0x00000008;

        public const int MapiTo = 1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class MapiMessage
        {
            public int Reserved;
            public string Subject;
            public string NoteText;
            public string MessageType;
            public string DateReceived;
            public string ConversationId;
            public int Flags;
            public IntPtr Originator;
            public int RecipCount;
            public IntPtr Recips;
            public int FileCount;
            public IntPtr Files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class MapiFileDesc
        {
            public int Reserved;
            public int Flags;
            // -1: the client places the attachment itself.
            public int Position = -1;
            public string PathName;
            public string FileName;
            public IntPtr FileType;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class MapiRecipDesc
        {
            public int Reserved;
            public int RecipClass;
            public string Name;
            public string Address;
            public int EIDSize;
            public IntPtr EntryID;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        public static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);
    }
}
