using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace torneTec.SetupGen.MasterSetup.Helper.PreSelection
{
    /// <summary>
    /// Reads a preselection file:
    /// <code>
    /// &lt;PreSelection&gt;
    ///   &lt;Release Mapping="release mapping name"&gt;
    ///     &lt;ProductSet Name="unique product set name"/&gt;
    ///   &lt;/Release&gt;
    /// &lt;/PreSelection&gt;
    /// </code>
    /// </summary>
    public static class PreSelectionXml
    {
        /// <summary>
        /// The unique product set names the file lists for the release mapping. When the file
        /// cannot be read, is no preselection file or has no entry for the mapping, the result
        /// is empty and <paramref name="reason"/> says why; otherwise reason is left as it is.
        /// </summary>
        public static List<string> GetProductSetNamesFromVeProFile(string file, string releaseMappingName, ref string reason)
        {
            XDocument document;
            try
            {
                document = XDocument.Load(file);
            }
            catch (Exception ex) when (ex is XmlException || ex is System.IO.IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                reason = "The file '" + file + "' could not be read: " + ex.Message;
                return new List<string>();
            }
            if (document.Root == null || document.Root.Name.LocalName != "PreSelection")
            {
                reason = "The file '" + file + "' is not a preselection file.";
                return new List<string>();
            }
            var releases = document.Root.Elements("Release")
                .Where(r => string.Equals((string)r.Attribute("Mapping"), releaseMappingName, StringComparison.OrdinalIgnoreCase))
                .ToList();
            if (releases.Count == 0)
            {
                reason = "The file '" + file + "' holds no preselection for the release '" + releaseMappingName + "'.";
                return new List<string>();
            }
            return releases.Elements("ProductSet")
                .Select(p => ((string)p.Attribute("Name") ?? string.Empty).Trim())
                .Where(name => name.Length > 0)
                .Distinct()
                .ToList();
        }
    }
}
