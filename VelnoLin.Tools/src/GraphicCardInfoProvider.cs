using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace VelnoLin.Tools
{
    /// <summary>
    /// One graphics adapter of the machine as Windows describes it (WMI Win32_VideoController). Values are text; a value
    /// Windows does not give is null.
    /// </summary>
    public class GraphicCardInfo
    {
        public string Name { get; set; }

        /// <summary>
        /// The adapter's dedicated memory in bytes, as text.
        /// </summary>
        public string AdapterRAM { get; set; }

        public string AdapterCompatibility { get; set; }

        public string VideoProcessor { get; set; }

        public string DriverVersion { get; set; }

        public string VideoModeDescription { get; set; }

        /// <summary>
        /// One "Property: value" line per value Windows gave, for reports.
        /// </summary>
        public IEnumerable<string> GetAllAvailable()
        {
            var values = new[]
            {
                new KeyValuePair<string, string>(nameof(Name), Name),
                new KeyValuePair<string, string>(nameof(AdapterRAM), AdapterRAM),
                new KeyValuePair<string, string>(nameof(AdapterCompatibility), AdapterCompatibility),
                new KeyValuePair<string, string>(nameof(VideoProcessor), VideoProcessor),
                new KeyValuePair<string, string>(nameof(DriverVersion), DriverVersion),
                new KeyValuePair<string, string>(nameof(VideoModeDescription), VideoModeDescription)
            };
            return values.Where(value => !string.IsNullOrWhiteSpace(value.Value)).Select(value => $"{value.Key}: {value.Value}").ToList();
        }
    }

    /// <summary>
    /// The graphics adapters of the machine.
    /// </summary>
    public static class GraphicCardInfoProvider
    {
        /// <summary>
        /// Every graphics adapter Windows reports, read anew on each call.
        /// </summary>
        /// <exception cref="ManagementException">The adapters cannot be queried.</exception>
        public static IEnumerable<GraphicCardInfo> AllGraphicCardInfos
        {
            get
            {
                var cards = new List<GraphicCardInfo>();
                using (var searcher = new ManagementObjectSearcher("SELECT Name, AdapterRAM, AdapterCompatibility, VideoProcessor, DriverVersion, VideoModeDescription FROM Win32_VideoController"))
                using (var results = searcher.Get())
                {
                    foreach (ManagementBaseObject controller in results)
                    {
                        using (controller)
                        {
                            cards.Add(new GraphicCardInfo
                            {
                                Name = controller["Name"]?.ToString(),
                                AdapterRAM = controller["AdapterRAM"]?.ToString(),
                                AdapterCompatibility = controller["AdapterCompatibility"]?.ToString(),
                                VideoProcessor = controller["VideoProcessor"]?.ToString(),
                                DriverVersion = controller["DriverVersion"]?.ToString(),
                                VideoModeDescription = controller["VideoModeDescription"]?.ToString()
                            });
                        }
                    }
                }

                return cards;
            }
        }
    }
}
