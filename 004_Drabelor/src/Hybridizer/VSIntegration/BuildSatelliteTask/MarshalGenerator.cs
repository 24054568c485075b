/*
 * Generates C# interop wrappers from a compiled assembly loaded for inspection only. For every
 * method carrying EntryPointAttribute and every requested flavor, it builds a forwarding wrapper
 * plus a DllImport declaration of the native function that wrapper calls. Generate drives the scan
 * and the output; GenerateMethodCallHead, DeclareExternCWrapper and GetFlavorMarshaller choose
 * launch arguments and the custom marshaler by flavor, and the first two must agree on argument
 * order. Results are grouped per flavor into a public extension class, an internal class, or
 * partial reopenings of each declaring type for static methods, then written to one file per
 * flavor. The resolve handler locates dependencies during the scan.
 */
using Drabelor.Hybridizer.Runtime;
using Hybridizer.Runtime.ExtensionGenerator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
namespace Hybridizer.VSIntegration.BuildSatelliteTask
{
    [Serializable]
    public class MarshalGenerator : MarshalByRefObject
    {
        /// <summary>
        /// Resolves dependencies for reflection-only loads. It first reads the assembly name of
        /// every file in the requesting assembly's folder and loads the one whose full name,
        /// version and key included, equals the requested name. Files that are not assemblies or
        /// cannot be read raise one of the caught exceptions and are skipped.
        /// </summary>
        static Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (File.Exists(args.RequestingAssembly.Location))
            {
                FileInfo fileInfo = new FileInfo(args.RequestingAssembly.Location);
                foreach (FileInfo f in fileInfo.Directory.GetFiles())
                {
                    try
                    {
                        AssemblyName assemblyName = AssemblyName.GetAssemblyName(f.FullName);
                        if (assemblyName.FullName == args.Name)
                        {
                            return Assembly.ReflectionOnlyLoadFrom(f.FullName);
                        }
                    }
                    catch (ArgumentNullException) { }
                    catch (ArgumentException) { }
                    catch (FileNotFoundException) { }
                    catch (System.Security.SecurityException) { }
                    catch (BadImageFormatException) { }
                    catch (FileLoadException) { }
                }
            }
            // Fallback: any assembly already loaded in this domain with the same simple name,
            // version ignored, is reloaded reflection-only from its location; returning null means
            // nothing was found.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name == new AssemblyName(args.Name).Name)
                {
                    return Assembly.ReflectionOnlyLoadFrom(assembly.Location);
                }
            }
            return null;
        }

        /// <summary>
        /// Preconditions: dllNames has at least as many items as flavors, since dllNames[i] goes
        /// with flavors[i], and each flavor is CUDA, KEPLER, OMP, AVX or PHI; otherwise the first
        /// entry point met throws ApplicationException. All files are written after the whole scan,
        /// so a throw during scanning leaves no output.
        /// </summary>
        public bool Generate(string assemblyFullPath, string[] flavors, string[] dllNames, string outputSourceName)
        {
            // Registered before loading so that GetTypes and the attribute reads can resolve the
            // target's dependencies through the handler above.
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve
              +=
              CurrentDomain_ReflectionOnlyAssemblyResolve;
            
            // In the reflection-only context code cannot run and GetCustomAttributes throws, which
            // is why parameter attributes below are read with GetCustomAttributesData.
            Assembly domainAssembly = Assembly.ReflectionOnlyLoadFrom(assemblyFullPath);

            // Per flavor: wrapper and extern strings for instance methods whose declaring type is
            // public.
            Dictionary<string, List<string>> flavorToDeclareCsWrapper = new Dictionary<string, List<string>>();
            // Per flavor: the same pairs for instance methods of non-public types.
            Dictionary<string, List<string>> flavorToDeclareCWrapper = new Dictionary<string, List<string>>();
            // Per flavor and declaring type: the pairs for static methods.
            Dictionary<string, Dictionary<Type, List<string>>> flavorToDeclareCsStaticWrapper = new Dictionary<string, Dictionary<Type, List<string>>>();
            foreach (Type t in domainAssembly.GetTypes())
            {
                // Flavors are looped inside each type, so every entry point is emitted once per
                // flavor. The dictionaries get an entry for each flavor on the first type, which
                // the writing loop relies on when it indexes them.
                for (int i = 0; i < flavors.Length; ++i)
                {
                    string flavor = flavors[i];
                    string dllName = dllNames[i];
                    if (!flavorToDeclareCsWrapper.ContainsKey(flavor))
                    {
                        flavorToDeclareCsWrapper.Add(flavor, new List<string>());
                    }
                    if (!flavorToDeclareCWrapper.ContainsKey(flavor))
                    {
                        flavorToDeclareCWrapper.Add(flavor, new List<string>());
                    }
                    if (!flavorToDeclareCsStaticWrapper.ContainsKey(flavor))
                    {
                        flavorToDeclareCsStaticWrapper.Add(flavor, new Dictionary<Type, List<string>>());
                    }
                    // DeclaredOnly skips inherited methods, so an entry point is wrapped only
                    // under its declaring type; static and instance, public and non-public methods
                    // are all scanned.
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Static | BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                    {
                        EntryPointAttribute epat = mi.GetCustomAttributeFromData<EntryPointAttribute>();
                        if (epat != null)
                        {
                            StringBuilder sbmi = new StringBuilder();
                            // Public and private methods keep their modifier; protected or
                            // internal methods get none and so take C#'s default accessibility.
                            sbmi.Append(mi.IsPublic ? "public " : mi.IsPrivate ? "private " : "");
                            sbmi.Append("static ");
                            sbmi.AppendFormat("{0} ", TypeFullName(mi.ReturnType));
                            // The wrapper name is the method name, an underscore and the flavor:
                            // Run with CUDA gives Run_CUDA.
                            sbmi.AppendFormat("{0}_{1} (", mi.Name, flavor);
                            bool firstarg = true;
                            // An instance method becomes an extension method taking the object as
                            // __hybridizer_self, so the first user parameter then needs a comma.
                            if (!mi.IsStatic)
                            {
                                sbmi.AppendFormat("this global::{0} __hybridizer_self", TypeFullName(mi.DeclaringType));
                                firstarg = false;
                            }
                            foreach (ParameterInfo arg in mi.GetParameters())
                            {
                                sbmi.AppendLine();
                                if (firstarg)
                                {
                                    firstarg = false;
                                }
                                else
                                {
                                    sbmi.Append(", ");
                                }
                                // Each parameter attribute is reproduced: constructor arguments
                                // first, then named ones, each written as its value's text cast to
                                // its argument type. A named argument that sets a field instead of
                                // a property throws ApplicationException.
                                foreach (var pcd in arg.GetCustomAttributesData())
                                {
                                    sbmi.AppendLine();
                                    sbmi.AppendFormat("[global::{0}(", TypeFullName(pcd.Constructor.DeclaringType));
                                    bool firstattrarg = true;
                                    foreach (var a in pcd.ConstructorArguments)
                                    {
                                        if (firstattrarg)
                                        {
                                            firstattrarg = false;
                                        }
                                        else
                                        {
                                            sbmi.Append(", ");
                                        }
                                        sbmi.AppendFormat("(global::{0})({1})", TypeFullName(a.ArgumentType), a.Value);
                                    }
                                    foreach (var a in pcd.NamedArguments)
                                    {
                                        if (firstattrarg)
                                        {
                                            firstattrarg = false;
                                        }
                                        else
                                        {
                                            sbmi.Append(", ");
                                        }
                                        if (a.MemberInfo is PropertyInfo)
                                        {
                                            sbmi.AppendFormat("{2} = (global::{0})({1})", TypeFullName(a.TypedValue.ArgumentType), a.TypedValue.Value, a.MemberInfo.Name);
                                        }
                                        else
                                        {
                                            throw new ApplicationException();
                                        }
                                    }
                                    sbmi.AppendFormat(")]");
                                }
                                // The global:: prefix keeps emitted type names from binding to
                                // anything inside the generated namespaces and classes.
                                sbmi.AppendFormat(" global::{0} {1}", TypeFullName(arg.ParameterType), arg.Name);
                            }
                            sbmi.Append(@") { ");
                            sbmi.AppendLine();
                            // Non-void methods return the value of the call expression built next.
                            if (mi.ReturnType != typeof(void))
                            {
                                sbmi.AppendFormat(@" return ");
                            }
                            sbmi.Append(GenerateMethodCallHead(mi, flavor));
                            // Decides whether the first user argument of the call needs a leading
                            // comma. CUDA and KEPLER heads end with the launch arguments, so a
                            // comma always follows; otherwise a static method starts with an empty
                            // list, and an instance method has already passed __hybridizer_self. A
                            // static OMP method with entry point E and parameters a, b gives
                            // E_ExternCWrapper_OMP (a, b with ) ; } on the next line.
                            bool firstmiexternargs = mi.IsStatic;
                            if ((flavor == "CUDA") || (flavor == "KEPLER"))
                            {
                                firstmiexternargs = false;
                            }
                            foreach (ParameterInfo arg in mi.GetParameters())
                            {
                                if (firstmiexternargs)
                                {
                                    firstmiexternargs = false;
                                }
                                else
                                {
                                    sbmi.AppendFormat(", ");
                                }
                                sbmi.AppendFormat("{0}", arg.Name);
                            }

                            sbmi.AppendLine();
                            sbmi.AppendLine(") ; } ");

                            // The wrapper and then the extern are added back to back, so each
                            // entry point adds two strings. Static methods are grouped by
                            // declaring type so they can be written inside a partial reopening of
                            // that type.
                            if (mi.IsStatic)
                            {
                                if (!(flavorToDeclareCsStaticWrapper[flavor].ContainsKey(mi.DeclaringType)))
                                {
                                    flavorToDeclareCsStaticWrapper[flavor].Add(mi.DeclaringType, new List<string>());
                                }
                                flavorToDeclareCsStaticWrapper[flavor][mi.DeclaringType].Add(sbmi.ToString());
                                flavorToDeclareCsStaticWrapper[flavor][mi.DeclaringType].Add(DeclareExternCWrapper(mi, flavor, dllName));
                            }
                            else if (mi.DeclaringType.IsPublic)
                            {
                                flavorToDeclareCsWrapper[flavor].Add(sbmi.ToString());
                                flavorToDeclareCsWrapper[flavor].Add(DeclareExternCWrapper(mi, flavor, dllName));

                            }
                            else
                            {
                                flavorToDeclareCWrapper[flavor].Add(sbmi.ToString());
                                flavorToDeclareCWrapper[flavor].Add(DeclareExternCWrapper(mi, flavor, dllName));
                            }
                        }
                    }
                }
            }
            foreach (string flavor in flavors)
            {
                // A trailing .cs is dropped before the flavor is inserted: out.cs with CUDA writes
                // out.CUDA.cs, as does out; an existing file is overwritten.
                string outputBaseName = outputSourceName.EndsWith(".cs") ? outputSourceName.Substring(0, outputSourceName.Length - 3) : outputSourceName;
                using (StreamWriter sw = new StreamWriter(string.Format("{0}.{1}.cs", outputBaseName, flavor)))
                {

                    sw.WriteLine("namespace HybridizerExtensions.{0} {1}", flavor, "{");
                    sw.WriteLine("\tpublic static partial class HybridExtensionsPublic {0}", "{");
                    foreach (var s in flavorToDeclareCsWrapper[flavor])
                    {
                        sw.WriteLine();
                        // Stored strings are split back on Environment.NewLine, the separator
                        // AppendLine used, so each line can get two tabs of indentation.
                        foreach (string scode in s.Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
                        {
                            sw.WriteLine("\t\t{0}", scode);
                        }
                        sw.WriteLine();
                    }
                    sw.WriteLine("\t}");
                    sw.WriteLine("\tstatic partial class HybridExtensionsInternal {0}", "{");
                    foreach (var s in flavorToDeclareCWrapper[flavor])
                    {
                        sw.WriteLine();
                        foreach (string scode in s.Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
                        {
                            sw.WriteLine("\t\t{0}", scode);
                        }
                        sw.WriteLine();
                    }
                    sw.WriteLine("\t}");
                    sw.WriteLine("}");
                    // Each type holding static entry points is reopened in its own namespace, so
                    // the wrappers become members of that type.
                    foreach (Type t in flavorToDeclareCsStaticWrapper[flavor].Keys)
                    {
                        sw.WriteLine("// Type : {0}", t.FullName);
                        sw.WriteLine("namespace {0} {1}", t.Namespace, "{");
                        string ns = "\t";
                        string ends = "";
                        Type nt = t;
                        string wrapper = string.Empty;
                        // Walks outward through DeclaringType, prepending one partial declaration
                        // per level and adding one tab and one closing brace each time. For nested
                        // Program.Kernel, Program's declaration comes first, then Kernel's; ns
                        // ends at three tabs and ends is }}.
                        while (nt != null)
                        {
                            ns += "\t";
                            string isPublic = "";
                            // If the containing type is public (like typeof(Program) if t=typeof(Program.Kernel))
                            // , make sure the kernel is directly visible given it's public modifier.
                            if (t.IsPublic)
                            {
                                isPublic = "public ";
                            }
                            // The keyword is class, else interface, else struct, so enums and
                            // other value types are declared as struct.
                            wrapper = string.Format(ns + "{3}partial {0} {1} {2}" + Environment.NewLine, (nt.IsClass ? "class" : (nt.IsInterface ? "interface" : "struct")), TypeName(nt, out _), "{", isPublic) + wrapper;
                            ends += "}";
                            nt = nt.DeclaringType;
                        }
                        sw.WriteLine(wrapper);

                        foreach (var s in flavorToDeclareCsStaticWrapper[flavor][t])
                        {
                            sw.WriteLine();
                            foreach (string scode in s.Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
                            {
                                // Body lines use the final ns, one tab deeper per nesting level.
                                sw.WriteLine("{0}{1}", ns, scode);
                            }
                            sw.WriteLine();
                        }
                        // ends closes every partial level; the next line closes the namespace.
                        sw.WriteLine(ns + ends);
                        sw.WriteLine("}");
                        sw.WriteLine();
                    }
                }
            }

            // Returns true whenever it finishes; failures arrive only as exceptions.
            return true;
        }

        /// <summary>
        /// Cette méthode produit le header qui permet d'appeler une fonction externe du type $kernel$_ExternCWrapper(cuda, args)
        /// et construit donc les C wrappers associés à chacun de nos kernels
        /// </summary>
        private string DeclareExternCWrapper(MethodInfo mi, string flavor, string dllName)
        {
            // The extern is named from the entry point, _ExternCWrapper_ and the flavor, returns
            // int, and binds cdecl to the entry point in dllName; GenerateMethodCallHead calls
            // exactly this name.
            string EntryPoint = GetEntryPoint(mi);
            string tname = GetFlavorMarshaller(flavor);
            StringBuilder sbout = new StringBuilder();
            sbout.AppendLine(String.Format("[global::System.Runtime.InteropServices.DllImportAttribute(\"{0}\", EntryPoint=\"{1}\", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]", dllName, EntryPoint));
            sbout.AppendLine(string.Format("private static extern int {0}_ExternCWrapper_{1} (", EntryPoint, flavor));
            bool firstArgExternFunc = true;
            if (flavor == "CUDA" || flavor == "KEPLER")
            {
                firstArgExternFunc = false;
                // CUDA and KEPLER prepend six launch parameters (two grid sizes, three block sizes
                // and the shared size), matching the six values GenerateMethodCallHead passes in
                // the same order; parameters after them need a comma.
                sbout.AppendLine("int gridDim_x, int gridDim_y, int blockDim_x, int blockDim_y, int blockDim_z, int shared");
                if (!(mi.IsStatic))
                {
                    // The receiver of an instance method crosses through the flavor's custom
                    // marshaler.
                    sbout.AppendFormat(", [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof({1}))] global::{0} __hybridizer_self", TypeFullName(mi.DeclaringType), tname);
                }
            }
            else if (flavor == "OMP" || flavor == "AVX" || flavor == "PHI")
            {
                // OMP, AVX and PHI take no launch parameters; only an instance method adds a
                // leading one, the marshaled receiver.
                if (!(mi.IsStatic))
                {
                    sbout.AppendFormat("[global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof({1}))] global::{0} __hybridizer_self", TypeFullName(mi.DeclaringType), tname);
                    firstArgExternFunc = false;
                }
            }
            else
            {
                throw new ApplicationException("Unsupported flavor");
            }
            foreach (ParameterInfo param in mi.GetParameters())
            {
                if (firstArgExternFunc)
                {
                    firstArgExternFunc = false;
                }
                else
                {
                    sbout.AppendLine(", ");
                }
                // Parameters other than primitives and enums, such as arrays, strings and structs,
                // get the flavor's custom marshaler; an int stays a plain global:: parameter.
                if (NeedsMarshalling(param.ParameterType))
                {
                    sbout.AppendFormat("[global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof({0}))] global::{1} {2}", tname, TypeFullName(param.ParameterType), param.Name);
                }
                else
                {
                    sbout.AppendFormat("global::{0} {1}", TypeFullName(param.ParameterType), param.Name);
                }
            }
            sbout.AppendLine(") ; ");
            return sbout.ToString();
        }

        /// <summary>
        /// Only primitive types (bool, char, numeric types, IntPtr, UIntPtr) and enums travel as
        /// is.
        /// </summary>
        private bool NeedsMarshalling(Type type)
        {
            if (type.IsPrimitive)
            {
                return false;
            }
            if (type.IsEnum)
            {
                return false;
            }
            return true;
        }

        private string GetDllName(MethodInfo mi, string flavor)
        {
            return mi.DeclaringType.AssemblyQualifiedName.Substring(0, mi.DeclaringType.AssemblyQualifiedName.IndexOf(',')) + "." + flavor + ".dll";
        }

        /// <summary>
        /// Returns a global::-qualified name because it is pasted into typeof(...) inside generated
        /// code; an unknown flavor throws.
        /// </summary>
        private string GetFlavorMarshaller(string flavor)
        {
            if ((flavor == "CUDA") || (flavor == "KEPLER"))
            {
                return "global::Hybridizer.Runtime.CUDAImports.CudaMarshaler";
            }
            else if (flavor == "OMP" || flavor == "AVX" || flavor == "PHI")
            {
                return "global::Hybridizer.Runtime.CUDAImports.MainMemoryMarshaler";
            }
            else
            {
                throw new ApplicationException("Unsupported flavor");
            }
        }

        /// <summary>
        /// Returns the call up to its last fixed argument with no closing parenthesis; Generate
        /// appends the user arguments and the closing text. For CUDA and KEPLER, the int result is
        /// assigned to HybridizerExtension.&lt;flavor&gt;.Error and the launch values are read from
        /// the same per-flavor object.
        /// </summary>
        private string GenerateMethodCallHead(MethodInfo mi, string flavor)
        {
            if (flavor == "CUDA" || flavor == "KEPLER")
            {
                string EntryPoint = GetEntryPoint(mi);
                StringBuilder sbout = new StringBuilder();
                sbout.AppendFormat("global::Hybridizer.Runtime.CUDAImports.HybridizerExtension.{1}.Error = {0}_ExternCWrapper_{1} ("
                                    , EntryPoint, flavor);
                sbout.AppendFormat("global::Hybridizer.Runtime.CUDAImports.HybridizerExtension.{0}.GridDim.x, ", flavor);
                sbout.AppendFormat("global::Hybridizer.Runtime.CUDAImports.HybridizerExtension.{0}.GridDim.y, ", flavor);
                sbout.AppendFormat("global::Hybridizer.Runtime.CUDAImports.HybridizerExtension.{0}.BlockDim.x, ", flavor);
                sbout.AppendFormat("global::Hybridizer.Runtime.CUDAImports.HybridizerExtension.{0}.BlockDim.y, ", flavor);
                sbout.AppendFormat("global::Hybridizer.Runtime.CUDAImports.HybridizerExtension.{0}.BlockDim.z, ", flavor);
                sbout.AppendFormat("global::Hybridizer.Runtime.CUDAImports.HybridizerExtension.{0}.SharedSize", flavor);
                if (!mi.IsStatic)
                {
                    // Pour les autres kernels, on ajoute le paramètre __hybridizer_self qui correspond à this
                    sbout.Append(", __hybridizer_self");
                }
                return sbout.ToString();
            }
            else if (flavor == "OMP" || flavor == "AVX" || flavor == "PHI")
            {
                // L'entryPoint dépend directement de l'attribut EntryPoint que l'utilisateur a donné arbitrairement à un kernel
                EntryPointAttribute epat = mi.GetCustomAttributeFromData<EntryPointAttribute>();
                // Generate only reaches here for methods that carry the attribute, so from there
                // this throw does not fire.
                if (epat == null)
                {
                    throw new System.ApplicationException();
                }
                else
                {
                    StringBuilder sbout = new StringBuilder();
                    // Sans configuration de grille en C#, l'appel d'un kernel avec les paramètres GridDim et BlockDim provoquerait un crash
                    // EntryPointAttribute corresponds to extern "C" method
                    sbout.AppendFormat("{0}_ExternCWrapper_{1} (", epat.Name, flavor);
                    if (!mi.IsStatic)
                    {
                        sbout.Append("__hybridizer_self");
                    }
                    return sbout.ToString();

                }

            }
            else
            {
                throw new ApplicationException("Unsupported flavor");
            }
        }

        private string GetEntryPoint(MethodInfo mi)
        {
            EntryPointAttribute epat = mi.GetCustomAttributeFromData<EntryPointAttribute>();
            if (epat == null)
            {
                throw new System.ApplicationException();
            }
            else
            {
                return epat.Name;
            }
        }

        private string TypeName(Type type, out bool nonamespace)
        {
            return NamingTools.CSharpTypeName(type, out nonamespace);
        }

        /// <summary>
        /// CSharpTypeName reports through nonamespace whether the name stands alone; otherwise the
        /// namespace and a dot are prefixed. Most callers put global:: before the result.
        /// </summary>
        private string TypeFullName(Type type)
        {
            bool nonamespace;
            string result = TypeName(type, out nonamespace);
            if (!nonamespace)
                return type.Namespace + "." + result;
            else
                return result;
        }

    }
}
