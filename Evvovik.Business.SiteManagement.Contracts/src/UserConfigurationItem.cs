using System;
using System.Linq;
using System.Text;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Types;

namespace Evvovik.Business.SiteManagement.Contracts
{
    public class UserConfigurationItem : NotifyPropertyChangedBase, System.ComponentModel.IDataErrorInfo
    {
        private IUserModel _owsUser;
        private bool _isDefault;
        private bool _isNew;
        private bool _allowInactivation;

        public UserConfigurationItem()
        {
            IsNew = true;
        }

        public IUserModel OwsUser
        {
            get => _owsUser;
            private set
            {   
                _owsUser = value;
            }
        }

        public bool IsNew
        {
            get => _isNew;
            set
            {
                if (_isNew == value) return;
                _isNew = value;    
            }
        }

        public bool IsDefault
        {
            get
            {
                // No attached user means never default, whatever the stored flag says.
                if (OwsUser is null )
                    return false;

                return _isDefault;
            }
            set
            {
                // Only a switch from false to true is handled here; setting false is ignored, so
                // clearing goes through SetToNotDefault, which raises no change notification.
                if (!_isDefault && value)
                {
                    if (IsInactive)
                        return;

                    // A user becomes default only while active and holding the all-stations role;
                    // otherwise the request is dropped silently.
                    if (!OwsUser.Roles.Contains(RoleNames.AccessAllStations))
                        return;

                    _isDefault = true;
                    RaisePropertyChanged();
                }
            }
        }

        public string Degree
        {
            get => OwsUser != null ? OwsUser.Degree : string.Empty;
            set
            {
                // Setters assume a user model is attached; with none they throw, while the getters
                // return empty.
                if (value == OwsUser.Degree)
                    return;

                // Any name part changes all three length limits, so each setter raises every
                // MaxLength property.
                OwsUser.Degree = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(MaxLengthDegree));
                RaisePropertyChanged(nameof(MaxLengthFirstName));
                RaisePropertyChanged(nameof(MaxLengthLastName));
            }
        }

        public string FirstName
        {
            get => OwsUser != null ? OwsUser.FirstName : string.Empty;
            set
            {
                if (value == OwsUser.FirstName)
                    return;

                OwsUser.FirstName = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(FullName));
                RaisePropertyChanged(nameof(MaxLengthDegree));
                RaisePropertyChanged(nameof(MaxLengthFirstName));
                RaisePropertyChanged(nameof(MaxLengthLastName));
            }
        }

        public string LastName
        {
            get => OwsUser != null ? OwsUser.LastName : string.Empty;
            set
            {
                if (value == OwsUser.LastName)
                    return;

                OwsUser.LastName = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(FullName));
                RaisePropertyChanged(nameof(MaxLengthDegree));
                RaisePropertyChanged(nameof(MaxLengthFirstName));
                RaisePropertyChanged(nameof(MaxLengthLastName));
            }
        }

        public string FullName => BuildFullname();

        public int MaxLengthDegree => CalculateMaxLengthFor(CalcMaxSizeFor.Degree);
        public int MaxLengthFirstName => CalculateMaxLengthFor(CalcMaxSizeFor.FirstName);
        public int MaxLengthLastName => CalculateMaxLengthFor(CalcMaxSizeFor.LastName);

        public bool IsInactive
        {
            get => OwsUser != null && !OwsUser.IsActive;
            set
            {
                // A default user cannot be deactivated; the request is ignored without
                // notification.
                if (value && IsDefault)
                    return;

                if(IsInactive == value)
                    return;

                OwsUser.IsActive = !value;
                
                RaisePropertyChanged();
            }
        }

        public string InactiveToolTip
        {
            get
            {
                if (IsDefault)
                    return Evvovik.SiteManagement.Resources.Properties.Resources.ToolTip_InactiveUser_NotAllowed;

                return Evvovik.SiteManagement.Resources.Properties.Resources.ToolTip_InactiveUser_Allowed;
            }
        }
        public string DefaultOnAllStationToolTip => Evvovik.SiteManagement.Resources.Properties.Resources.ToolTip_DefaulOnAllStations;


        public bool AllowInactivation
        {
            get => _allowInactivation;
            set
            {
                _allowInactivation = value;
            }
        }

        public string Error => string.Empty;

        /// <summary>
        /// Only LastName is validated, and only while a user is attached; every other column
        /// reports no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "LastName")
                {
                    if (OwsUser != null)
                    {
                        if (string.IsNullOrEmpty(LastName))
                            return Evvovik.SiteManagement.Resources.Properties.Resources.EntryCanNotBeEmpty;
                    }
                }

                return string.Empty;
            }
        }

        public void AttachUserModel(IUserModel userModel)
        {
            OwsUser = userModel;
        }

        public void DetachUserModel()
        {
            OwsUser = null;
        }

        /// <summary>
        /// Roles are rebuilt as a new sequence; Concat keeps duplicates if the role is already
        /// present, while Except removes every occurrence.
        /// </summary>
        public void AssignRole(UserRole role)
        {
            OwsUser.Roles = OwsUser.Roles.Concat(role.RoleModel.AsArray());
        }

        public void RemoveRole(UserRole role)
        {
            OwsUser.Roles = OwsUser.Roles.Except(role.RoleModel.AsArray());
        }

        public void SetToNotDefault()
        {
            _isDefault = false;
        }

        private string BuildFullname()
        {
            StringBuilder stringBuilder = null;

            if (OwsUser is null)
                return string.Empty;

            stringBuilder = new StringBuilder();

            // Blank degree and first name are left out with their trailing space; the last name is
            // appended untrimmed, and the final trim removes only its outer spaces.
            if (!string.IsNullOrWhiteSpace(Degree))
            {
                stringBuilder.Append(Degree.Trim());
                stringBuilder.Append(" ");
            }

            if (!string.IsNullOrWhiteSpace(FirstName))
            {
                stringBuilder.Append(FirstName.Trim());
                stringBuilder.Append(" ");
            }

            stringBuilder.Append(LastName);

            return stringBuilder.ToString().Trim();
        }

        /// <summary>
        /// Degree, first and last name share 64 characters with two separators, so each field's
        /// limit is 64 minus the other two lengths and 2. Example: last name 10, degree 4 gives
        /// first name 64 - 16 = 48. Blank fields count as 1, and the result never drops below 1.
        /// </summary>
        private int CalculateMaxLengthFor(CalcMaxSizeFor prop)
        {
            int lenghtFirstName;
            int lenghtLastName;
            int lenghtDegree;
            int maxlength = 0;

            lenghtFirstName = 1;
            lenghtLastName = 1;
            lenghtDegree = 1;

            maxlength = 1;

            if (!string.IsNullOrWhiteSpace(FirstName))
            {
                lenghtFirstName = FirstName.Length;
            }

            if (!string.IsNullOrWhiteSpace(LastName))
            {
                lenghtLastName = LastName.Length;
            }

            if (!string.IsNullOrWhiteSpace(Degree))
            {
                lenghtDegree = Degree.Length;
            }

            switch (prop)
            {
                case CalcMaxSizeFor.FirstName:
                    maxlength = 64 - (lenghtLastName + lenghtDegree + 2);
                    break;
                case CalcMaxSizeFor.LastName:
                    maxlength = 64 - (lenghtFirstName + lenghtDegree + 2);
                    break;
                case CalcMaxSizeFor.Degree:
                    maxlength = 64 - (lenghtFirstName + lenghtLastName + 2);
                    break;
            }

            if (maxlength > 0)
                return maxlength;

            return 1;
        }
    }
}
