/*
 * Mutable triple of a message code and two integer parameters. It follows the msg, wParam and
 * lParam shape of a Windows window message.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    public class RemoteControlWindowMessage
    {
        public RemoteControlWindowMessage(uint msg, int wparam, int lparam)
        {
            Msg = msg;
            WParam = wparam;
            LParam = lparam;
        }

        public uint Msg { get; set; }

        public int WParam { get; set; }

        public int LParam { get; set; }
    }
}
