/*
 * Holds a user's Guid, first and last name, and degree as plain settable properties.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class UserImExport
    {
        public Guid Guid { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Degree { get; set; }
    }
}
