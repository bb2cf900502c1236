/*
 * A per-format export step that skips chosen paths, labels its errors with a prefix and writes
 * each item to a file stream.
 */
using System.IO;
using Evvovik.ExportModule.ExportItemChooser;

namespace Evvovik.ExportModule;

internal interface IExportScriptStrategy
{
    bool ShouldSkip(string exportFilePath);
    string ErrorPrefix { get; }
    void WriteToStream(IRasterImageExportItem exportItem, FileStream outputStream);
}
