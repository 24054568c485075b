/*
 * Plain settings object whose two public properties are marked to serialize as XML elements.
 */
namespace Drabelor.Hybridizer
{
    public class HybridizerConfiguration
    {
        [System.Xml.Serialization.XmlElement]
        public bool ReconstructLoops
        {
            get;
            set;
        }


        [System.Xml.Serialization.XmlElement]
        public string LicenseFile { get; set; }
      
    }
}
