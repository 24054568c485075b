/*
 * Update-check reply as deserialized from JSON: version, description and download address.
 */
using System;

namespace Drabelor.HybridizerExtension.Professional.Models.Updates
{
    public class ResponseData
    {
        public string Description { get; set; }
        public string Version { get; set; }
        public string DownloadUrl { get; set; }
    }
}
