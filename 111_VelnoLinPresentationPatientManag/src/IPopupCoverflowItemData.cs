namespace VelnoLin.Presentation.PatientManagement.Contracts
{
  /// <summary>
  /// An item of a popup cover flow list.
  /// </summary>
  public interface IPopupCoverflowItemData
  {
    #region Properties

    /// <summary>
    /// The content of the item.
    /// </summary>
    string Content { get; set; }

    /// <summary>
    /// The count of the content.
    /// </summary>
    int Count { get; set; }

    #endregion
  }
}
