namespace Evvovik.Business.Sidexis3GApp.Contracts.License
{
    public interface IRegNoLicenseModel
    {
        ProductType DetermineProductType();

        /// <summary>
        ///   Prüft, ob das Produkt registriert werden muss (Lizenzierungsmethode: Registrierungsnummer).
        /// </summary>
        /// <returns>
        ///   Gibt <see langword="true"/> zurück, falls das Produkt registriert werden muss,
        ///   andernfalls <see langword="false"/>.
        /// </returns>
        bool RegistrationRequired();

        /// <summary>
        ///   Prüft, ob die übergebene Registrierungsnummer berechtigt ist, das Produkt benutzen zu dürfen.
        /// </summary>
        /// <param name="regNoToCheck">
        ///   Die zu prüfende Registrierungsnummer.
        /// </param>
        /// <returns>
        ///   Gibt <see langword="true"/> zurück, falls der Benutzer die zur Benutzung des Produkts erforderlichen Rechte hat,
        ///   andernfalls <see langword="false"/>.
        /// </returns>
        bool CheckAccess(long regNoToCheck);

        /// <summary>
        /// Stored as long, so any leading zeros in the entered number are not kept. For example,
        /// 00123 is saved as 123.
        /// </summary>
        void SaveRegistrationNumber(long registrationNumber);

        /// <summary>
        /// Returns null when no registration number can be obtained. Callers must handle that case
        /// before calling CheckAccess.
        /// </summary>
        long? TryGetRegistrationNumber();
    }

    public enum ProductType
    {
        Demo,
        Viewer,
        Update,
        Upgrade,
        FullVersion,
    }
}
