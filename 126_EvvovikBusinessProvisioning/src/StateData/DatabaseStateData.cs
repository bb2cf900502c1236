/*
 * Plain state data for database settings. It holds the server name and port, a list of authorized
 * users, whether integrated security credentials are used, the seed user name and password, the
 * current Windows user, and a marker for whether SQL Server instance detection succeeded.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.StateData;
using Evvovik.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.StateData
{
    public class DatabaseStateData : IStateData 
    {
        #region Properties

        //generic
        public ProvisioningMode ProvisioningMode { get; set; }

        //DatabaseSettings

        //normal property
        public string DbServerName { get; set; }
        public int DbServerPort { get; set; }
        public List<string> AuthorizationUserList { get; set; }

        public bool UseIntegratedSecurityCredentials { get; set; }

        public string SeedUserName { get; set; }

        public string SeedPassword { get; set; }

        public string CurrentWindowsUser { get; set; }

        //marker properties
        public bool SqlServerInstanceDetectionSucceeded { get; set; }
       
        #endregion // Properties
    }
}
