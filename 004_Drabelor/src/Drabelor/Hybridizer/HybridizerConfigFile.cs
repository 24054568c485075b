/*
 * Holds build settings that XmlSerializer reads and writes. Most scalar options are XML
 * attributes, while arrays marked XmlElement become repeated child elements with no wrapping
 * container. Every property is a plain get/set over its backing field with no checks, so defaults
 * come only from initializers. Several path and name strings start empty rather than null;
 * GenerateLineInformation, GenerateAllFile and GenerateHiddenStubs start true, the other flags
 * false, and LinesPerFile 0. The Browsable, Category and Description attributes are for
 * property-grid style editors, not for XmlSerializer.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Drabelor.Hybridizer
{
    public class HybridizerConfigFile
    {
        /// <summary>
        /// Types for which to generate UID switch method (Loader class). Comma separated.
        /// </summary>
        string _LoadTypeIDs; 
        /// <summary>
        /// Kept as one raw string; nothing here splits, trims or validates the comma-separated
        /// list.
        /// </summary>
        [XmlAttribute] public string LoadTypeIDs
        {
            get { return _LoadTypeIDs; }
            set { _LoadTypeIDs = value; }
        }

        TraceConfig _traceConfig;

        /// <summary>
        /// It has no Xml attribute, so XmlSerializer writes it as a child element named
        /// TraceConfig.
        /// </summary>
        public TraceConfig TraceConfig
        {
            get { return _traceConfig; }
            set { _traceConfig = value; }
        }
        /// <summary>
        /// There is no initializer, so a new instance has a null method array until it is set or
        /// deserialized.
        /// </summary>
        MethodEntry[] _hybridizedMethods;

        string _hybridType = String.Empty;

        /// <summary>
        /// Each MethodEntry becomes its own HybridizedMethod element directly under the root, with
        /// the element name taken from the property.
        /// </summary>
        [XmlElement] public MethodEntry[] HybridizedMethod
        {
            get
            {
                return _hybridizedMethods;
            }
            set
            {
                _hybridizedMethods = value;
            }
        }

        [XmlAttribute] public string HybridType
        {
            get
            {
                return _hybridType;
            }
            set
            {
                _hybridType = value;
            }
        }
        HybridFlavor[] _hybridFlavors;

        /// <summary>
        /// Same layout as HybridizedMethod: one HybridFlavor element per item, and the array is
        /// null on a new instance.
        /// </summary>
        [XmlElement] public HybridFlavor[] HybridFlavor
        {
            get
            {
                return _hybridFlavors;
            }
            set
            {
                _hybridFlavors = value;
            }
        }

        HybridizerConfigElement[] _hybridElements;
        [XmlElement]
        public HybridizerConfigElement[] HybridElements
        {
            get
            {
                return _hybridElements;
            }
            set
            {
                _hybridElements = value;
            }
        }

        string _dllFullPath = String.Empty;

        [XmlAttribute] public string DllFullPath
        {
            get
            {
                return _dllFullPath;
            }
            set
            {
                _dllFullPath = value;
            }
        }

        string _pdbFullPath = String.Empty;

        [XmlAttribute] public string PdbFullPath
        {
            get
            {
                return _pdbFullPath;
            }
            set
            {
                _pdbFullPath = value;
            }
        }

        /// <summary>
        /// Starts as an empty array, so a fresh instance reports zero referenced assemblies instead
        /// of null, unlike the other arrays here.
        /// </summary>
        string[] _referencedAssemblies = new string[0];

        [XmlElement] public string[] ReferencedAssemblies
        {
            get
            {
                return _referencedAssemblies;
            }
            set
            {
                _referencedAssemblies = value;
            }
        }

        string _resultFileName = String.Empty;

        [XmlAttribute] public string ResultFileName
        {
            get { return _resultFileName; }
            set { _resultFileName = value; }
        }

        /// <summary>
        /// Declared apart from its property UseFunctionPointers further down; defaults to false.
        /// </summary>
        bool _useFunctionPointers;

        /// <summary>
        /// Line information stays on unless the XML sets the attribute to false.
        /// </summary>
        bool _generateLineInformation = true;

        [XmlAttribute] public bool GenerateLineInformation
        {
            get
            {
                return _generateLineInformation;
            }
            set
            {
                _generateLineInformation = value;
            }
        }

        [XmlAttribute] public bool UseFunctionPointers
        {
            get
            {
                return _useFunctionPointers;
            }
            set
            {
                _useFunctionPointers = value;
            }
        }

        bool _generateAllFile = true;
        [XmlAttribute] public bool GenerateAllFile
        {
            get
            {
                return _generateAllFile;
            }
            set
            {
                _generateAllFile = value;
            }
        }

        bool _generateHiddenStubs = true;

        [XmlAttribute] public bool GenerateHiddenStubs
        {
            get
            {
                return _generateHiddenStubs;
            }
            set
            {
                _generateHiddenStubs = value;
            }
        }

        private bool _useHybridArrays;
        [XmlAttribute] public bool UseHybridArrays
        {
            get
            {
                return _useHybridArrays;
            }
            set
            {
                _useHybridArrays = value;
            }
        }

        private bool _enableExceptions;
        [XmlAttribute] public bool EnableExceptions
        {
            get
            {
                return _enableExceptions;
            }
            set
            {
                _enableExceptions = value;
            }
        }

        /// <summary>
        /// Starts as an empty string; nothing in this class parses the feature text.
        /// </summary>
        string _features = "";

        [XmlAttribute] public string Features
        {
            get
            {
                return _features;
            }
            set
            {
                _features = value;
            }
        }

        bool _delegateSupport;
        [XmlAttribute] public bool DelegateSupport
        {
            get
            {
                return _delegateSupport;
            }
            set
            {
                _delegateSupport = value;
            }
        }


        /// <summary>
        /// Stored as given; the setter accepts negative values without checking.
        /// </summary>
        private int _linesPerFile;
        /// <summary>
        /// 0 means no splitting
        /// </summary>
        [XmlAttribute()]
        [Browsable(true), Category("Parameters")]
        [Description("Max numbers of code line per file, if more output is split.")]
        public int LinesPerFile
        {
            get
            {
                return _linesPerFile;
            }
            set
            {
                _linesPerFile = value;
            }
        }

        /// <summary>
        /// An XmlAttribute on a string array is written as one attribute with the items separated
        /// by spaces, so a profile name containing a space splits into several items on reading.
        /// </summary>
        [XmlAttribute]
        public string[] Profiles { get; set; }

        /// <summary>
        /// DefaultValue(null) lets XmlSerializer omit the attribute while the path is null.
        /// </summary>
        [XmlAttribute()]
        [DefaultValue(null)]
        [Browsable(true), Category("Parameters")]
        [Description("Path to the HybridizerJitterService executable")]
        public string HybridizerJitterServicePath { get; set;  }
        [XmlAttribute()]
        [DefaultValue(null)]
        [Browsable(true), Category("Parameters")]
        [Description("Options for HybridizerJitterService")]
        public string HybridizerJitterServiceOptions { get; set; }

        /// <summary>
        /// Serialized as a child element rather than an attribute, and hidden from property grids
        /// by Browsable(false).
        /// </summary>
        [XmlElement()]
        [Browsable(false), Category("Parameters")]
        [Description("Additional headers to provide to Nvrtc. Example : \"cuda_fp16.h:C:\\Program Files\\NVIDIA GPU Computing Toolkit\\CUDA\\v9.1\\include;...\"")]
        public string HybridizerAdditionalJitHeaders { get; set; }
        /// <summary>
        /// Plain bool element; false unless set.
        /// </summary>
        [XmlElement()]
        [Browsable(false), Category("Parameters")]
        [Description("display license source and activated features")]
        public bool DisplayLicenseDetails { get; set; }
    }
}
