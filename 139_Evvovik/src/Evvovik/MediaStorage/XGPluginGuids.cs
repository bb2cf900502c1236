/*
 * Gathers fixed plugin identifiers as shared static Guid values, so callers compare against one
 * parsed instance instead of repeating the literal strings. Each field is parsed once, when the
 * class is first initialized. A malformed literal would make Guid's constructor throw there, and
 * that would surface as a type initialization failure on first use of any field. The class is
 * abstract and has no instance members, so it serves only to group these values.
 */
using System;

namespace Evvovik.MediaStorage;

/// <summary>
/// Plugin GUIDs.
/// </summary>
public abstract class XGPluginGuids
{
    /// <summary>
    /// These are static readonly rather than const, because C# allows const only for built-in
    /// primitive types, strings and enums, not for Guid.
    /// </summary>
    public static readonly Guid GALILEOS = new Guid("bbdacf49-3a13-4494-ab47-ac92a7c69e29");
    public static readonly Guid XG3D = new Guid("f1e0ba7a-2700-4087-ad4c-e9cf7c41d1c3");
    public static readonly Guid XIOS_PLUS_ETHERNET = new Guid("e73dd509-a960-4cfc-8204-f2cc44488ccc");
    public static readonly Guid XIOS_PLUS_USB = new Guid("4ebc6033-0060-487e-8494-5cd5b024c963");
    public static readonly Guid XIOS_USB = new Guid("477477a5-f794-41eb-ad64-3e9c24096683");
    /// <summary>
    /// Guid parsing ignores the case of hex letters, so the upper- and lower-case literals in this
    /// list are compared by value alone.
    /// </summary>
    public static readonly Guid XIOS_XG = new Guid("2F810ED9-5723-4BF8-B9E6-B51BE7263F50");
    public static readonly Guid OPXG = new Guid("D00A07DC-7AED-11D7-BB6F-00E0292C9AA8");
    public static readonly Guid GENERIC = new Guid("EEB18ECE-ECD7-4074-839C-2BB34E6F07C1");
    /// <summary>
    /// Braces are an accepted Guid string format and are not part of the value, so this equals the
    /// same digits written without them.
    /// </summary>
    public static readonly Guid ASTRA = new Guid("{BCAD82E7-4D56-40EC-B50F-756992057AA5}");
    public static readonly Guid XIOS_XG_FILTER = new Guid("{721C51E0-115C-4A2C-ACF3-ECFFE7A07E25}");
    public static readonly Guid XIOS_XG_VIEW = new Guid("{79677C7D-40E1-4E4A-86B3-7CFE2A0DA03F}");
    public static readonly Guid GALAXIS = new Guid("F575D35B-86B4-4245-9E67-29DA54AA46A2");
    public static readonly Guid NORVALIN_SUITE = new Guid("CCCCD35B-86B4-4245-9E67-29DA54AA46A2");
    public static readonly Guid DOLPHIN_CONNECT = new Guid("423D47E6-D211-4812-9959-473A95AAEBED");
    public static readonly Guid FACESCAN_OBJ_EXPORT = new Guid("051DE4B0-4399-4D6C-8FC9-A568D1812C69");
    public static readonly Guid DICOM_WRAP_AND_GO = new Guid("8FC14FD4-32AD-4FFD-B576-3417C97707A9");
    public static readonly Guid DICOM_EXAM_EXPORT = new Guid("EF2565FE-CE23-4073-83F5-8E523F76AAF0");
    public static readonly Guid DICOM_THIRD_PARTY_EXPORT = new Guid("C53DFCF2-E1F3-4896-98C6-7C4B4EE9271B");
    public static readonly Guid DICOM_WLS_SEND_TO_DICOM = new Guid("4016FBFA-7808-4240-8961-2863981B171B");
    public static readonly Guid DICOM_WLS_CREATE_NEW_DICOM_STUDY = new Guid("541F45C3-D197-434E-8B44-CF46AE4B711A");
    public static readonly Guid DICOM_WLS_SEND_VOLUME_FOR_THIRD_PARTY_TO_DICOM = new Guid("89FCCA71-2903-4A9A-8E1F-47DC54CCC8D7");
    public static readonly Guid DICOM_WLS_SEND_VOLUME_TO_DICOM = new Guid("82F8EBAD-9BA3-4313-AA85-4C3F246F6F9C");
    public static readonly Guid DICOM_WLS_SEND_IMAGE_TO_DICOM = new Guid("91055E8C-B025-4228-AF46-25B92DDD150D");
    public static readonly Guid XIOS_SCAN_PLUGIN_GUID = new Guid("E6D7C463-ABE6-4E3C-A112-D714052A7251");
    public static readonly Guid EVVOVIK_CONTROL_ADMIN_PLUGIN_GUID = new Guid("2480C8C6-EBBA-474F-A0CA-F1482A8E91DE");
    public static readonly Guid DICOM_PS_EXAM_PRINTPREVIEW_PLUGIN_GUID = new Guid("C8120789-4191-45F0-AB62-CC59594AC5A3");
    /// <summary>
    /// This differs from the preceding field only in its last hex digit, so any lookup keyed on
    /// these two must compare the whole value.
    /// </summary>
    public static readonly Guid DICOM_PS_IMAGE_PRINTPREVIEW_PLUGIN_GUID = new Guid("C8120789-4191-45F0-AB62-CC59594AC5A1");
    public static readonly Guid DUERR_IMAGE_BRIDGE_XRAY = new Guid("46605ED1-9CAF-48BA-B697-2DB47859BA46");
    public static readonly Guid DUERR_IMAGE_BRIDGE_VIDEO = new Guid("01C835A0-743A-4911-AE5C-0C0B1601833F");
    public static readonly Guid DICOM_QR = new Guid("de2af5e0-af5f-483b-9a79-e3460395941e");
    public static readonly Guid DICOM_MEDIA_EXPORT = new Guid("996262d2-41dd-468e-b369-05232208973b");
    public static readonly Guid DICOM_REPORT_EXPORT = new Guid("548b3c91-8940-4f82-8f9a-0131e4b7bd4a");
    public static readonly Guid DICOM_TRANSMIT_A_EXPORT = new Guid("21B857D7-E6D3-4EFA-A57F-AF0B5712DAA1");
}
