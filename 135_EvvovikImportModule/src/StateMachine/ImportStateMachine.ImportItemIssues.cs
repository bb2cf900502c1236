/*
 * Issues found for an import item, each a separate bit so several combine with bitwise OR; zero
 * means none.
 */
namespace Evvovik.ImportModule.StateMachine
{
    [System.Flags]
    public enum ImportItemIssues
    {
        NoIssue = 0,
        InvalidFileFormat = 0b1,
        HasDifferentOriginalPatient = 0b10,
        IsDuplicate = 0b100,
        IsSTLImportAdjustmentNecessary = 0b1000,
        ShowDuplicateHint = 0b100_0000_0000,
        IsThirdPartyVolume = 0b1000_0000_0000
    }
}
