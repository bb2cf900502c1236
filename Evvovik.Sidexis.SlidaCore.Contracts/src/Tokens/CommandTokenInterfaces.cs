namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// A token: open a medium (or the patient) at the addressed station.
    /// </summary>
    public interface IAToken : IExpiringToken, IStationRelevantToken
    {
        string ImageNumber { get; set; }
    }

    /// <summary>
    /// I token: an image was taken (image data and exposure values).
    /// </summary>
    public interface IIToken : ISlidaToken
    {
        string ImageNumber { get; set; }
        string ImageType { get; set; }
        string DateOfImage { get; set; }
        string TimeOfImage { get; set; }
        string PersonInCharge { get; set; }
        string Reason { get; set; }
        string Diagnosis { get; set; }
        string RadiationDuration { get; set; }
        string TubeVoltage { get; set; }
        string TubeCurrent { get; set; }
    }

    /// <summary>
    /// M token: import an image file for a patient.
    /// </summary>
    public interface IMToken : ISlidaToken
    {
        string ImageType { get; set; }
        string DateOfImage { get; set; }
        string TimeOfImage { get; set; }
        string PersonInCharge { get; set; }
        string ImageFileName { get; set; }
        string ImageNumber { get; set; }
    }

    /// <summary>
    /// N token: create or update a patient.
    /// </summary>
    public interface INToken : ISlidaToken
    {
        string Sex { get; set; }
        string PermanentDentist { get; set; }
    }

    /// <summary>
    /// S token: select a patient at the addressed station.
    /// </summary>
    public interface ISToken : IExpiringToken, IStationRelevantToken
    {
    }

    /// <summary>
    /// T token: an x-ray order was carried out (exposure values).
    /// </summary>
    public interface ITToken : ISlidaToken
    {
        string OrderNumber { get; set; }
        string ImageNumber { get; set; }
        string Sex { get; set; }
        string PregnancyStatement { get; set; }
        string ImageType { get; set; }
        string DateOfImage { get; set; }
        string TimeOfImage { get; set; }
        string PersonInCharge { get; set; }
        string Reason { get; set; }
        string Diagnosis { get; set; }
        string RadiationDuration { get; set; }
        string TubeVoltage { get; set; }
        string TubeCurrent { get; set; }
    }

    /// <summary>
    /// U token: update a patient's identification.
    /// </summary>
    public interface IUToken : ISlidaToken
    {
        string LastName { get; set; }
        string FirstName { get; set; }
        string DateOfBirth { get; set; }
        string ExternalCardId { get; set; }
        string Sex { get; set; }
        string PermanentDentist { get; set; }
    }

    /// <summary>
    /// X token: an x-ray order for the addressed station.
    /// </summary>
    public interface IXToken : IExpiringToken, IStationRelevantToken
    {
        bool IsAutoAccept { get; set; }
        string Sex { get; set; }
        string PregnancyStatement { get; set; }
        string ImageType { get; set; }
        string Reason { get; set; }
        string OrderNumber { get; set; }
    }
}
