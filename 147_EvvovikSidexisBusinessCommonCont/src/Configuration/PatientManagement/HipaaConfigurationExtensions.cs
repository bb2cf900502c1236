/*
 * Builds a patient display template from $...$ placeholders in a fixed order: patient id, last
 * name, first name and short birth date. Which parts appear depends on the configuration's flags.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement
{
    using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;

    public static class HipaaConfigurationExtensions
    {
        public static string ToHipaaString(this HipaaConfiguration config)
        {
            var delimiter = string.Empty;
            var replacementString = string.Empty;

            // A null config yields an empty string.
            if (config != null)
            {
                // Only an exact true applies the Show flags; any other value takes the else
                // branch, which emits all four parts.
                if (config.UseOnPatientDisplay == true)
                {
                    if (config.ShowCardId)
                    {
                        replacementString += "$PatientID$";
                        // The delimiter holds the separator for the next name part. With
                        // ShowCardId and ShowFirstName only, the result is "$PatientID$ -
                        // $FirstName$". With only the last and first names, it is "$LastName$,
                        // $FirstName$". With only the first name, the delimiter is still empty and
                        // the result is "$FirstName$".
                        delimiter = " - ";
                    }
                    if (config.ShowLastName)
                    {
                        replacementString += delimiter + "$LastName$";
                        delimiter = ", ";
                    }
                    if (config.ShowFirstName)
                    {
                        replacementString += delimiter + "$FirstName$";
                    }
                    if (config.ShowBirthDate)
                    {
                        // The birth date carries its own " *" prefix, so with only ShowBirthDate
                        // the result starts with a space.
                        replacementString += " *$Birthdate_short$";
                    }
                }
                else
                {
                    replacementString += "$PatientID$";
                    delimiter = " - ";
                    replacementString += delimiter + "$LastName$";
                    delimiter = ", ";
                    replacementString += delimiter + "$FirstName$";
                    // The full result is "$PatientID$ - $LastName$, $FirstName$
                    // *$Birthdate_short$".
                    replacementString += " *$Birthdate_short$";
                }
            }

            return replacementString;
        }
    }
}
