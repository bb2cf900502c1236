namespace Evvovik.Business.Sidexis3GApp.Contracts.License
{
  /// <summary>
  /// DetermineProductType and CheckAccess both throw LicenseNotSetException rather than returning a
  /// default, so callers must handle that exception when no valid license exists.
  /// </summary>
  public interface IRegNoLicenseModel
  {
    /// <summary>
    /// Determines the current product type dependent on the current configuration.
    /// </summary>
    /// <returns>The product type.</returns>
    /// <remarks>Throws <see cref="LicenseNotSetException"/> if the type can't be determined because: a) There is no registration number. b) The license is free
    /// of charge but not set. c) The license has benn deactivated because its licensing period has been exceeded.</remarks>
    ProductType DetermineProductType();

    /// <summary>
    /// Saves the given registration number.
    /// </summary>
    /// <param name="registrationNumber">The registration number.</param>
    /// <remarks>Throws an exception if the given registration number is not valid.</remarks>
    void SaveRegistrationNumber(long registrationNumber);

    /// <summary>
    /// Tries to obtain the current registration number.
    /// </summary>
    /// <returns>If it's not Empty, it's ensured that the registration number is valid.</returns>
    long? TryGetRegistrationNumber();

    /// <summary>
    /// Don't use this method because it represents bad design! Use <see cref="DetermineProductType"/> instead!
    /// Checks the access to the given entity dependent on the current configuration.
    /// </summary>
    /// <param name="regNoToCheck">The registration number to check.</param>
    /// <returns>True on success, otherwise False.</returns>
    /// <remarks>Throws <see cref="LicenseNotSetException"/> if there is no registration number or the license period is invalid.</remarks>
    bool CheckAccess(long regNoToCheck);

    /// <summary>
    /// Not documented here; callers must not assume it matches TryGetRegistrationNumber returning
    /// null.
    /// </summary>
    bool RegistrationRequired();
  }

  /// <summary>
  /// The product types dependent on the configuration.
  /// </summary>
  public enum ProductType
  {
    /// <summary>
    /// Member order sets the underlying values, Demo being 0; reordering changes any stored or
    /// compared numeric values.
    /// </summary>
    Demo,
    Viewer,
    Update,
    Upgrade,
    FullVersion
  }
  }
