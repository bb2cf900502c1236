/*
 * Carries order data as four get/set properties backed by private fields: a reason text, a request
 * identifier, a pregnancy flag and an optional indicating doctor.
 */
using VelnoLin.Business.UserManagement.Contracts;

namespace Evvovik.MediaImExport;

public class ReadOrderData
{
    private string _reason;

    public string Reason
    {
        get
        {
            return _reason;
        }
        set
        {
            _reason = value;
        }
    }

    /// <summary>
    /// Like the reason, this holds null until it is set, as no constructor assigns it.
    /// </summary>
    private string _requestId;

    public string RequestID
    {
        get
        {
            return _requestId;
        }
        set
        {
            _requestId = value;
        }
    }

    private bool _isPatientPregnant;

    public bool IsPatientPregnant
    {
        get
        {
            return _isPatientPregnant;
        }
        set
        {
            _isPatientPregnant = value;
        }
    }

    /// <summary>
    /// Null until assigned, so readers must handle an order without an indicating doctor.
    /// </summary>
    private UserImportInfo? _indicatingDoctor;

    public UserImportInfo? IndicatingDoctor
    {
        get
        {
            return _indicatingDoctor;
        }
        set
        {
            _indicatingDoctor = value;
        }
    }
}
