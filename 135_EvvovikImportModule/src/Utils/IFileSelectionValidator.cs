/*
 * Checks a list of chosen paths and file names, returning a validation result.
 */
using System.Collections.Generic;

namespace Evvovik.ImportModule.Utils;

public interface IFileSelectionValidator
{
    FileSelectionValidationResult Validate(IList<string> pathesAndFileNames);
}
