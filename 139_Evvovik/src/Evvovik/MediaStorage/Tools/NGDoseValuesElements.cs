/*
 * Produces DOSEVALUE XML elements for four X-ray dose attributes, each keyed by its DICOM tag. The
 * constructor builds one template per attribute. Each Provide method formats its number with the
 * en-US culture and returns a fresh copy of the matching template carrying that text, so the
 * templates are never changed and repeated calls give independent elements.
 */
using System;
using System.Xml.Linq;

namespace Evvovik.MediaStorage.Tools
{
    public class NGDoseValuesElements
    {
        readonly XElement _dapElement;
        readonly XElement _exposureTimeElement;
        readonly XElement _kvpElement;
        readonly XElement _xrayTubeCurrentElement;
        /// <summary>
        /// A fixed en-US culture keeps a period as decimal separator whatever the machine's locale,
        /// e.g. 12.5 is written "12.5", not "12,5".
        /// </summary>
        readonly System.Globalization.CultureInfo _enUs;

        /// <summary>
        /// One DOSEVALUE template per DICOM attribute, named by its tag as the dose values are read
        /// and updated by tag.
        /// </summary>
        public NGDoseValuesElements()
        {
            _dapElement = new XElement("DOSEVALUE", new XAttribute("tag", "0018,115E"));
            _exposureTimeElement = new XElement("DOSEVALUE", new XAttribute("tag", "0018,1150"));
            _kvpElement = new XElement("DOSEVALUE", new XAttribute("tag", "0018,0060"));
            _xrayTubeCurrentElement = new XElement("DOSEVALUE", new XAttribute("tag", "0018,1151"));
            _enUs = System.Globalization.CultureInfo.GetCultureInfo("en-US");
        }

        public XElement ProvideDapElement(double value)
        {
            return CopyElementAndSetValue(value.ToString(_enUs), _dapElement);
        }

        public XElement ProvideXRayTubeCurrentElement(int value)
        {
            return CopyElementAndSetValue(value.ToString(_enUs), _xrayTubeCurrentElement);
        }

        public XElement ProvideKvpElement(double value)
        {
            return CopyElementAndSetValue(value.ToString((IFormatProvider)_enUs), _kvpElement);
        }

        public XElement ProvideExposureTimeElement(int value)
        {
            return CopyElementAndSetValue(value.ToString(_enUs), _exposureTimeElement);
        }

        static XElement CopyElementAndSetValue(object value, object xElement)
        {
            // The copy constructor copies the template with its tag attribute, so the returned
            // element can be changed or added to a tree without touching the template.
            XElement result = new XElement((XElement)xElement);
            result.SetValue(value);
            return result;
        }
    }
}
