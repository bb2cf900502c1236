/*
 * Pairs one drive name with its health state, both filled through setters after the empty
 * constructor; SystemHealthNotification holds a list of these.
 */
namespace VelnoLin.Data.Notifications.Dto.V1.SystemHealth
{
    public class PartitionInfo
    {
        private string drive;
        private SystemHealthState state;


        public PartitionInfo()
        {
        }

        public string Drive { 
            get => this.drive;
            set => this.drive = value; }
        public SystemHealthState State { 
            get => this.state;
            set => this.state = value; }
    }
}
