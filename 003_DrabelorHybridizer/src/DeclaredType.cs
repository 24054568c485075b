/*
 * Holds one type name that XmlSerializer writes as a TypeName attribute; the empty constructor
 * lets the serializer create instances.
 */
using System.Xml.Serialization;

namespace Drabelor.Hybridizer
{
    public class DeclaredType
    {
        private string _typeName;

        [XmlAttribute]
        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }

        public DeclaredType() { }

        public DeclaredType (string typeName)
        {
            _typeName = typeName;
        }
    }
}
