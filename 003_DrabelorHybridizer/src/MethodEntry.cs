/*
 * Names one method to process, with an optional rename, a forced entry point and a vectorization
 * string, all written as XML attributes.
 */
using System.Xml.Serialization;

namespace Drabelor.Hybridizer 
{
    public class MethodEntry 
    {
        private string _methodName;
        private string _methodRename;
        private string _forceEntryPoint;
        private string _vectorizationParameter;

	    [XmlAttribute]
	    public string MethodName 
        {
		    get { return _methodName; }
		    set { _methodName = value; }
	    }

        [XmlAttribute]
        public string MethodRename
        {
            get { return _methodRename; }
            set { _methodRename = value; }
        }

        [XmlAttribute]
        public string ForceEntryPoint
        {
            get { return _forceEntryPoint; }
            set { _forceEntryPoint = value; }
        }

        /// <summary>
        /// The XML attribute takes the property name Vectorization, not the field name.
        /// </summary>
        [XmlAttribute]
        public string Vectorization
        {
            get { return _vectorizationParameter; }
            set { _vectorizationParameter = value; }
        }

        /// <summary>
        /// Has no XML attribute, so XmlSerializer writes a ParameterTypes wrapper element with one
        /// string element for each type.
        /// </summary>
        public string[] ParameterTypes
        {
            get;
            set;
        }
    }
}
