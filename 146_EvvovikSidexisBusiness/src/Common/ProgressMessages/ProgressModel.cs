/*
 * Holds a copy of a progress token's values and raises property change notifications when they
 * change. The constructor reads the token once and passes its description, long description, value
 * and id through the property setters. Later updates come only through those setters. Each setter
 * returns early when the new value equals the stored one, so notifications fire only on actual
 * changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.ProgressMessages;

namespace Evvovik.Sidexis.Business.Common.ProgressMessages;

public class ProgressModel : NotifyPropertyChangedBase, IProgressModel
{
    private string _description;
    private string _longDescription;
    private float _progressValue;
    private Guid _id;

    public ProgressModel(IProgressToken progressToken)
    {
        Description = progressToken.Description;
        LongDescription = progressToken.LongDescription;
        ProgressValue = progressToken.ProgressValue;
        Id = progressToken.Id;
    }

    public string Description
    {
        get => _description;
        set
        {
            if (_description == value)
                return;

            _description = value;
            RaisePropertyChanged(nameof(Description));
        }
    }

    public string LongDescription
    {
        get => _longDescription;
        set
        {
            if (_longDescription == value) 
                return;

            _longDescription = value;
            RaisePropertyChanged(nameof(LongDescription));
        }
    }

    public float ProgressValue
    {
        get => _progressValue;
        set
        {
            // The float is compared with the AlmostEqual extension instead of ==, and only a value
            // it reports as different is stored and announced.
            if (_progressValue.AlmostEqual(value))
                return;

            _progressValue = value;
            RaisePropertyChanged(nameof(ProgressValue));
        }
    }

    public Guid Id
    {
        get => _id;
        // Private, so the id is assigned only from the token in the constructor.
        private set
        {
            if (_id == value)
                return;

            _id = value;
            RaisePropertyChanged(nameof(Id));
        }
    }
}
