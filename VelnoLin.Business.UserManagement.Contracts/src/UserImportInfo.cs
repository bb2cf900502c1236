namespace VelnoLin.Business.UserManagement.Contracts
{
    /// <summary>
    /// The data of a user (a doctor) read from imported media.
    /// </summary>
    public struct UserImportInfo
    {
        public string Degree { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
