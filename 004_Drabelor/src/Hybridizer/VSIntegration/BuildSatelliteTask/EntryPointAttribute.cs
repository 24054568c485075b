namespace Hybridizer.VSIntegration.BuildSatelliteTask
{
    /// <summary>
    /// Legacy name for kernel
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("25320F68-311E-43BA-B8E9-160D18A6E974")]
    public class EntryPointAttribute : KernelAttribute
    {
        /// <summary>
        /// Size of shared memory - default is 8192
        /// </summary>
        public uint SharedSize { 
            get { return _sharedSize; }
            // No range check is made, so zero or any uint is stored as given.
            set { _sharedSize = value; }
        }

        /// <summary>
        /// The field initializer runs before every constructor body, and no constructor sets this
        /// field. So 8192 holds unless SharedSize is set as a named attribute argument.
        /// </summary>
        private uint _sharedSize = 8192;

        /// <summary>
        /// Generates a wrapper for the kernel if set to false
        /// </summary>
        private bool _omitSelf;
        /// <summary>
        /// getter and setter for omitSelf
        /// </summary>
        public bool OmitSelf {
            get { return _omitSelf; }
            set { _omitSelf = value; }
        }

        /// <summary>
        /// default ctor
        /// </summary>
        public EntryPointAttribute() : this("") { }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="name">change name of generated kernel</param>
        public EntryPointAttribute(string name) : this(name, false) { }

        /// <summary>
        /// changes name and self generation behaviour
        /// </summary>
        /// <param name="name">change name of generated kernel</param>
        /// <param name="omitSelf">if set to false, Hybridizer will generate a wrapper for the kernel that has the exact same signature</param>
        public EntryPointAttribute(string name, bool omitSelf) : base(name) 
        {
            // The shorter constructors pass false here, so a same-signature wrapper is generated
            // unless omitSelf is explicitly true.
            _omitSelf = omitSelf;
        }
    }
}
