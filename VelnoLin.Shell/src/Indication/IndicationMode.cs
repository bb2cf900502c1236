namespace VelnoLin.Shell.Indication
{
    /// <summary>
    /// How an indicator presents its opened view.
    /// </summary>
    public enum IndicationMode
    {
        NotificationMessage
    }
}
