using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Names the scheduled Windows task to delete.
    /// </summary>
    public class DeleteWindowsTaskRequest : IDeleteWindowsTask
    {
        public DeleteWindowsTaskRequest(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
