/*
 * Defines the XML object model for hybridizer settings. A meta file holds global options and an
 * array of per-assembly config files. Each config file names the input DLL and PDB, the methods to
 * hybridize, the flavors to emit and many generation switches, and can nest config elements that
 * carry their own methods, type and flavors. Field initializers set the defaults that remain when
 * the XML leaves an attribute out.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Xml.Serialization;

namespace Drabelor.Hybridizer
{
    /// <summary>
    /// A nested group whose three members mirror the same-named members of HybridizerConfigFile, so
    /// one file can carry several method, type and flavor sets.
    /// </summary>
    public class HybridizerConfigElement
    {
        private MethodEntry[] _hybridizedMethods;
        /// <summary>
        /// Starts as an empty string rather than null, so a missing HybridType attribute still
        /// reads as empty.
        /// </summary>
        private string _hybridType = String.Empty;
        private HybridFlavor[] _hybridFlavors;

        [XmlElement]
        public MethodEntry[] HybridizedMethod
        {
            get { return _hybridizedMethods; }
            set { _hybridizedMethods = value; }
        }

        [XmlAttribute]
        public String HybridType
        {
            get { return _hybridType; }
            set { _hybridType = value; }
        }

        [XmlElement]
        public HybridFlavor[] HybridFlavor
        {
            get { return _hybridFlavors; }
            set { _hybridFlavors = value; }
        }
    }

    /// <summary>
    /// Global switches for a meta file; both are written as child elements rather than attributes
    /// and stay false and null when absent.
    /// </summary>
    public class HybridizerConfiguration 
    {
        [XmlElement]
        public bool ReconstructLoops
        {
            get;
            set;
        }

        [XmlElement]
        public string LicenseFile
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Top-level document: one Configuration element followed by one ConfigFile element for each
    /// HybridizerConfigFile.
    /// </summary>
    public class HybridizerMetaConfigFile
    {
        [XmlElement]
        public HybridizerConfiguration Configuration
        {
            get;
            set;
        }

        [XmlElement]
        public HybridizerConfigFile[] ConfigFile
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Its properties carry no XML attributes, so XmlSerializer writes each one as a child element.
    /// The defaults are 100 stack dumps, an overflow threshold of 200 and level 2, and tracing is
    /// off until Enabled is set.
    /// </summary>
    public class TraceConfig
    {
        private int _maxStackDumps = 100;
        private bool _enabled;
        private int _stackOverflowThreshold = 200;
        private int _level = 2;


        public int MaxStackDumps {
            get { return _maxStackDumps;  }
            set { _maxStackDumps = value;  }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public int StackOverflowThreshold
        {
            get { return _stackOverflowThreshold; }
            set { _stackOverflowThreshold = value; }
        }

        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }

    }

    /// <summary>
    /// Settings for one input assembly and the code generated from it.
    /// </summary>
    public class HybridizerConfigFile 
    {
        private MethodEntry[] _hybridizedMethods;
        private string _hybridType = String.Empty;
        private HybridFlavor[] _hybridFlavors;
        private HybridizerConfigElement[] _hybridElements;
        /// <summary>
        /// The path strings start empty rather than null, so a file that omits them still yields
        /// strings that can be read.
        /// </summary>
        private string _dllFullPath = String.Empty;
        private string _pdbFullPath = String.Empty;
        private string _resultFileName = String.Empty;
        /// <summary>
        /// A newly built instance lists no referenced assemblies as an empty array rather than
        /// null.
        /// </summary>
        private string[] _referencedAssemblies = new string[] {};
        /// <summary>
        /// Line information, the all file and hidden stubs default to on, while function pointers
        /// and hybrid arrays default to off; exceptions and delegate support default to false.
        /// </summary>
        private bool _generateLineInformation = true;
        private bool _useFunctionPointers = false;
        private bool _generateAllFile = true;
        private bool _generateHiddenStubs = true;
        private bool _useHybridArrays = false;
        private bool _enableExceptions;
        private bool _delegateSupport;
        private TraceConfig _traceConfig;
        /// <summary>
        /// Defaults to 0 when the LinesPerFile attribute is absent.
        /// </summary>
        private int _linesPerFile;
        private string _LoadTypeIDs;
        /// <summary>
        /// Starts as an empty string rather than null, like the other string settings.
        /// </summary>
        private string _features = "";

        [XmlAttribute]
        public string LoadTypeIDs
        {
            get => _LoadTypeIDs;
            set => _LoadTypeIDs = value;
        }



        /// <summary>
        /// Has no XML attribute, so XmlSerializer writes it as a TraceConfig child element; the
        /// field stays null unless one is supplied or assigned.
        /// </summary>
        public TraceConfig TraceConfig
        {
            get { return _traceConfig;  }
            set { _traceConfig = value;  }
        }



        [XmlElement]
        public MethodEntry[] HybridizedMethod
        {
            get { return _hybridizedMethods; }
            set { _hybridizedMethods = value; }
        }

        [XmlAttribute]
        public String HybridType
        {
            get { return _hybridType; }
            set { _hybridType = value; }
        }

        [XmlElement]
        public HybridFlavor[] HybridFlavor
        {
            get { return _hybridFlavors; }
            set { _hybridFlavors = value; }
        }

        [XmlElement]
        public HybridizerConfigElement[] HybridElements
        {
            get { return _hybridElements; }
            set { _hybridElements = value;  }
        }

        [XmlAttribute]
        public String DllFullPath
        {
            get { return _dllFullPath; }
            set { _dllFullPath = value; }
        }

        [XmlAttribute]
        public String PdbFullPath
        {
            get { return _pdbFullPath; }
            set { _pdbFullPath = value; }
        }

        [XmlElement]
        public string[] ReferencedAssemblies
        {
            get { return _referencedAssemblies; }
            set { _referencedAssemblies = value; }
        }

        [XmlAttribute]
        public string ResultFileName
        {
            get { return _resultFileName; }
            set { _resultFileName = value; }
        }

        [XmlAttribute]
        public bool GenerateLineInformation
        {
            get { return _generateLineInformation; }
            set { _generateLineInformation = value; }
        }

        [XmlAttribute]
        public bool UseFunctionPointers
        {
            get { return _useFunctionPointers; }
            set { _useFunctionPointers = value; }
        }

        [XmlAttribute]
        public bool GenerateAllFile
        {
            get { return _generateAllFile;  }
            set { _generateAllFile = value; }
        }

        [XmlAttribute]
        public bool GenerateHiddenStubs
        {
            get { return _generateHiddenStubs; }
            set { _generateHiddenStubs = value; }
        }

        [XmlAttribute]
        public bool UseHybridArrays
        {
            get { return _useHybridArrays; }
            set { _useHybridArrays = value; }
        }

        [XmlAttribute]
        public bool EnableExceptions {
            get { return _enableExceptions; }
            set { _enableExceptions = value; }
        }

        [XmlAttribute]
        public string Features {
            get { return _features; } 
            set { _features = value; }
        }

        [XmlAttribute]
        public bool DelegateSupport
        {
            get { return _delegateSupport; }
            set { _delegateSupport = value; }
        }

        /// <summary>
        /// Browsable, Description and Category only shape how a property grid shows this value; in
        /// the XML it is still the LinesPerFile attribute.
        /// </summary>
        [XmlAttribute]
        [Browsable(true)]
        [Description("Max numbers of code line per file, if more output is split.")]
        [Category("Parameters")]
        public int LinesPerFile
        {
            get { return _linesPerFile; }
            set { _linesPerFile = value; }
        }

        /// <summary>
        /// XmlAttribute on a string array makes XmlSerializer write all profiles into one attribute
        /// as space-separated values, so a single profile name cannot contain a space.
        /// </summary>
        [XmlAttribute]
        public string[] Profiles { get; set; }


        /// <summary>
        /// DefaultValue(null) makes XmlSerializer leave the attribute out while the path is null.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(null)]
        [Browsable(true)]
        [Description("Path to the HybridizerJitterService executable")]
        [Category("Parameters")]
        public String HybridizerJitterServicePath {
            get;
            set;
        }

        [XmlAttribute]
        [DefaultValue(null)]
        [Browsable(true)]
        [Description("Options for HybridizerJitterService")]
        [Category("Parameters")]
        public String HybridizerJitterServiceOptions
        {
            get;
            set;
        }

        /// <summary>
        /// Written as an element, not an attribute. Browsable(false) hides it from property grids
        /// but keeps it in the XML.
        /// </summary>
        [XmlElement]
        [Category("Parameters")]
        [Description("Additional headers to provide to Nvrtc. Example : \"cuda_fp16.h:C:\\Program Files\\NVIDIA GPU Computing Toolkit\\CUDA\\v9.1\\include;...\"")]
        [Browsable(false)]
        public String HybridizerAdditionalJitHeaders
        {
            get;
            set;
        }

        /// <summary>
        /// Written as a child element; like the headers setting above, it is hidden from property
        /// grids.
        /// </summary>
        [XmlElement]
        [Category("Parameters")]
        [Description("display license source and activated features")]
        [Browsable(false)]
        public bool DisplayLicenseDetails
        {
            get;
            set;
        }
    }
}
