/*
 * Attribute holding an optional Name, given through the constructor or the property, and optional
 * Profiles; both stay null unless set. The Guid attribute fixes its COM identity.
 */
using System;

namespace Hybridizer.VSIntegration.BuildSatelliteTask
{
    [System.Runtime.InteropServices.Guid("DBDAF16B-754B-4F87-902F-A1449C6E729A")]
    public class KernelAttribute : Attribute
    {
        string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public string[] Profiles { get; set; }

        public KernelAttribute() { }
        public KernelAttribute(string name)
        {
            _name = name;
        }
    }
}
