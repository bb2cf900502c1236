using System.Collections.Generic;
using System.Linq;

namespace Evvovik.ImportModule.Utils;

/// <summary>
/// What an <see cref="IFileSelectionValidator"/> found out about a selection of paths: whether it can be
/// imported and, if not, why.
/// </summary>
public sealed class FileSelectionValidationResult
{
    private FileSelectionValidationResult(bool isValid, IList<string> invalidPaths, string message)
    {
        IsValid = isValid;
        InvalidPaths = invalidPaths ?? new List<string>();
        Message = message ?? string.Empty;
    }

    public bool IsValid { get; }

    /// <summary>
    /// The paths that made the selection invalid; empty for a valid selection.
    /// </summary>
    public IList<string> InvalidPaths { get; }

    /// <summary>
    /// Why the selection cannot be imported; empty for a valid selection.
    /// </summary>
    public string Message { get; }

    public static FileSelectionValidationResult Valid()
    {
        return new FileSelectionValidationResult(true, null, null);
    }

    public static FileSelectionValidationResult Invalid(string message, IEnumerable<string> invalidPaths = null)
    {
        return new FileSelectionValidationResult(false, invalidPaths?.ToList(), message);
    }
}
