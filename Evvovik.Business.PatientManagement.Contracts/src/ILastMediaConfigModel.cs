using System.Threading.Tasks;

namespace Evvovik.Business.PatientManagement.Contracts
{
    /// <summary>
    /// Reads the configuration of how the age of a patient's latest media is coloured.
    /// </summary>
    public interface ILastMediaConfigModel
    {
        Task<LastMediaConfiguration> LoadLastMediaConfigOptionsAsync();
    }
}
