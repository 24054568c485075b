/*
 * Result document that lists the produced flavors, each written as a repeated HybridFlavor
 * element.
 */
using System.Xml.Serialization;

namespace Drabelor.Hybridizer
{
    public class HybridizerResultFile
    {
        private HybridFlavor[] _hybridFlavors;

        [XmlElement]
        public HybridFlavor[] HybridFlavor
        {
            get { return _hybridFlavors; }
            set { _hybridFlavors = value; }
        }
    }
}
