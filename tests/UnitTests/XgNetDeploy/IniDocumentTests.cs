using System;
using System.IO;
using VelnoLin.Tools.Documents;
using Xunit;

namespace UnitTests.XgNetDeploy
{
    public class IniDocumentTests
    {
        private static IniDocument Load(string text)
        {
            // The file is deleted in finally even if Load throws; the document keeps its parsed
            // content after the file is gone.
            var path = Path.Combine(Path.GetTempPath(), "ini-" + Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllText(path, text);
            try
            {
                var document = new IniDocument();
                document.Load(path);
                return document;
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ParsesSectionsKeysAndValuesByTheIniRules()
        {
            // Covers: a key before any section, lines starting with ; or #, a padded header, '='
            // inside a value, a repeated key, a line with no '=', an unclosed header, and a
            // repeated header in other case.
            var document = Load(
                "Orphan=1\n" +
                "; comment\n" +
                "  [ Setup ]  \n" +
                "# also a comment\n" +
                "Path = C:\\a=b \n" +
                "Path=second\n" +
                "no separator here\n" +
                "Empty=\n" +
                "[Broken\n" +
                "Lost=1\n" +
                "[setup]\n" +
                "Merged=yes\n");

            var section = document.FindSection("SETUP");
            Assert.NotNull(section);
            // Keys match case-insensitively, the value splits at the first '=' and is trimmed, and
            // the first Path wins over "second".
            Assert.Equal("C:\\a=b", section.GetValue("path"));
            Assert.Equal(string.Empty, section.GetValue("Empty"));
            Assert.Equal("yes", section.GetValue("Merged"));
            Assert.Null(section.GetValue("Orphan"));
            // Keys after the unclosed header do not land in Setup.
            Assert.Null(section.GetValue("Lost"));
            Assert.Null(section.GetValue("no separator here"));
            Assert.Null(document.FindSection("Missing"));
        }
    }
}
