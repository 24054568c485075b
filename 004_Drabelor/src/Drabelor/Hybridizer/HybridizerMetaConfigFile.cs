/*
 * Root XML object that pairs one shared configuration with a set of config file entries.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Drabelor.Hybridizer
{
    public class HybridizerMetaConfigFile
    {
        [XmlElement]
        public HybridizerConfiguration Configuration { get; set; }

        /// <summary>
        /// On an array, XmlElement makes each entry a repeated ConfigFile element with no wrapping
        /// element.
        /// </summary>
        [XmlElement]
        public HybridizerConfigFile[] ConfigFile { get; set; }

   
    }
}
