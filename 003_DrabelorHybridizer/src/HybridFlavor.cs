/*
 * Describes one output flavor as an XML record. Its scalar settings become attributes, and its
 * declared types and include names become repeated child elements. Arrays of it appear in
 * HybridizerConfigElement, HybridizerConfigFile and HybridizerResultFile.
 */
using System.Xml.Serialization;

namespace Drabelor.Hybridizer
{
    public class HybridFlavor 
    {
        private string _flavorName;
        private string _outputFileName;
        private DeclaredType[] _declaredTypes;
        private bool _generateCWrapper;
        private string[] _intrinsicIncludes = null;
        private string _builtInFileNames;

        [XmlAttribute]
        public string FlavorName
        {
            get { return _flavorName; }
            set { _flavorName = value; }
        }

        [XmlAttribute]
        public string OutputFileName
        {
            get { return _outputFileName; }
            set { _outputFileName = value; }
        }

        /// <summary>
        /// With XmlElement on the array, each DeclaredType is written as its own DeclaredType child
        /// element, with no wrapper element around the set.
        /// </summary>
        [XmlElement]
        public DeclaredType[] DeclaredType
        {
            get { return _declaredTypes;  }
            set { _declaredTypes = value;  }
        }

        /// <summary>
        /// Each include string is written as a separate IntrinsicIncludes element rather than being
        /// joined into one attribute.
        /// </summary>
        [XmlElement]
        public string[] IntrinsicIncludes
        {
            get { return _intrinsicIncludes; }
            set { _intrinsicIncludes = value; }
        }

        [XmlAttribute]
        public bool GenerateCWrapper
        {
            get { return _generateCWrapper;  }
            set { _generateCWrapper = value; }
        }

        /// <summary>
        /// This is a single string attribute, unlike IntrinsicIncludes, so any list of names must
        /// be held inside that one string.
        /// </summary>
        [XmlAttribute]
        public string BuiltInFileNames
        {
            get { return _builtInFileNames; }
            set { _builtInFileNames = value; }
        }
    }
}
