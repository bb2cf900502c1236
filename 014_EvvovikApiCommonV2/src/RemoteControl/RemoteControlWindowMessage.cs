using System.Runtime.InteropServices;

namespace Evvovik.Api.Common.V2.RemoteControl
{
    /// <summary>
    /// 	Message containing all information that is provided by a windows WM_ message
    /// 	([MSDN - Message](http://msdn.microsoft.com/en-us/library/windows/desktop/ms644927%28v=vs.85%29.aspx))
    /// 	([MSDN - MSG](http://msdn.microsoft.com/en-us/library/windows/desktop/ms644958%28v=vs.85%29.aspx))
    /// </summary>
    public class RemoteControlWindowMessage
    {
        /// <summary>
        /// The values are stored as given with no check of the message id.
        /// </summary>
        public RemoteControlWindowMessage(uint msg, int wparam, int lparam)
        {
            Msg = msg;
            WParam = wparam;
            LParam = lparam;
        }

        /// <summary>
        /// 	The message id
        /// </summary>
        public uint Msg { get; private set; }

        /// <summary>
        /// 	A parameter for sending additional message information - preprocessed by Marshal.ReadInt32()
        /// </summary>
        public int WParam { get; private set; }

        ///<summary>
        /// 	A parameter for sending additional message information - preprocessed by Marshal.ReadInt32()
        ///</summary>
        public int LParam { get; private set; }
    }
}
