/*
 * Holds one image's descriptive metadata as plain text values, with each public property reading
 * and writing its own private string field and no other behaviour. Nothing is parsed, checked or
 * trimmed on the way in or out, so whatever string a caller assigns, including null or empty, is
 * returned unchanged. Values stay null until set.
 */
namespace Evvovik.MediaStorage.RawConvert
{
    public class DDImageMetadata
    {
        /// <summary>
        /// Every field is a string and starts as null; no field depends on another, so they can be
        /// assigned in any order.
        /// </summary>
        string make;

        string site;

        string hw;

        string sw;

        string xRayParam;

        string autoCorr;

        string regio;

        string type;

        /// <summary>
        /// Kept as text rather than a date type, so its format is whatever the assigning code
        /// supplies and no parsing can fail here.
        /// </summary>
        string timeStamp;

        string title;

        string ngDoseValues;

        string ngDevicePluginData;

        string ngPostProcessing;

        string ngTypeVerbose;

        string ngRequestReason;

        string ngPregnant;

        string ngRequestID;

        string ngResponsible;

        public string Make
        {
            get { return make; }
            set { make = value; }
        }

        public string Site
        {
            get { return site; }
            set { site = value; }
        }

        public string HW
        {
            get { return hw; }
            set { hw = value; }
        }

        public string SW
        {
            get { return sw; }
            set { sw = value; }
        }

        public string XRayParam
        {
            get { return xRayParam; }
            set { xRayParam = value; }
        }

        public string AutoCorr
        {
            get { return autoCorr; }
            set { autoCorr = value; }
        }

        public string Regio
        {
            get { return regio; }
            set { regio = value; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public string TimeStamp
        {
            get { return timeStamp; }
            set { timeStamp = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// The NG-prefixed values follow the same pass-through pattern as the others; setting one
        /// has no effect on any other property.
        /// </summary>
        public string NGDoseValues
        {
            get { return ngDoseValues; }
            set { ngDoseValues = value; }
        }

        public string NGDevicePluginData
        {
            get { return ngDevicePluginData; }
            set { ngDevicePluginData = value; }
        }

        public string NGPostProcessing
        {
            get { return ngPostProcessing; }
            set { ngPostProcessing = value; }
        }

        public string NGTypeVerbose
        {
            get { return ngTypeVerbose; }
            set { ngTypeVerbose = value; }
        }

        public string NGRequestReason
        {
            get { return ngRequestReason; }
            set { ngRequestReason = value; }
        }

        public string NGPregnant
        {
            get { return ngPregnant; }
            set { ngPregnant = value; }
        }

        public string NGRequestID
        {
            get { return ngRequestID; }
            set { ngRequestID = value; }
        }

        public string NGResponsible
        {
            get { return ngResponsible; }
            set { ngResponsible = value; }
        }

        /// <summary>
        /// Leaves every field at null, so readers should treat null as not yet assigned.
        /// </summary>
        public DDImageMetadata()
        {
        }
    }
}
