/*
 * Checks that the Hybridizer configuration classes survive an XmlSerializer round trip and read
 * hand-written XML as expected. Write serializes any value to a string, Read parses one back, and
 * each test compares properties after one or both steps. The helpers are internal so that
 * MarshalGeneratorTests can reuse them on the classes it reaches through its BuildTask alias.
 */
using System.IO;
using System.Xml.Serialization;
using Drabelor.Hybridizer;
using Xunit;

namespace Tests
{
    public class ConfigFileTests
    {
        /// <summary>
        /// Writing through a StringWriter makes the XML declaration state utf-16, since that is the
        /// writer's encoding.
        /// </summary>
        internal static string Write<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        internal static T Read<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                // If the XML does not match T, for example through a different root element,
                // Deserialize throws InvalidOperationException rather than returning null.
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        [Fact]
        public void ConfigFileIsWrittenAndReadBackIntact()
        {
            // Every value differs from what a fresh object holds (GenerateAllFile defaults to
            // true, the trace numbers to 100, 200 and 2), so a member that is lost in the round
            // trip shows up as a mismatch instead of passing by accident.
            var file = new HybridizerConfigFile
            {
                DllFullPath = "bin/Kernels.dll",
                GenerateAllFile = false,
                LinesPerFile = 5000,
                HybridizedMethod = new[] { new MethodEntry { MethodName = "Add", ForceEntryPoint = "add", ParameterTypes = new[] { "System.Int32", "System.Single[]" } } },
                HybridFlavor = new[] { new HybridFlavor { FlavorName = "CUDA", OutputFileName = "out.cu", GenerateCWrapper = true, DeclaredType = new[] { new DeclaredType("Kernels.Program") } } },
                HybridElements = new[] { new HybridizerConfigElement { HybridType = "Kernels.Inner", HybridizedMethod = new[] { new MethodEntry { MethodName = "Run" } } } },
                TraceConfig = new TraceConfig { Enabled = true, Level = 4, MaxStackDumps = 7, StackOverflowThreshold = 9 },
            };

            var read = Read<HybridizerConfigFile>(Write(file));

            Assert.Equal("bin/Kernels.dll", read.DllFullPath);
            Assert.False(read.GenerateAllFile);
            Assert.Equal(5000, read.LinesPerFile);
            Assert.Equal("add", read.HybridizedMethod[0].ForceEntryPoint);
            Assert.Equal(new[] { "System.Int32", "System.Single[]" }, read.HybridizedMethod[0].ParameterTypes);
            Assert.True(read.HybridFlavor[0].GenerateCWrapper);
            Assert.Equal("Kernels.Program", read.HybridFlavor[0].DeclaredType[0].TypeName);
            Assert.Equal("Kernels.Inner", read.HybridElements[0].HybridType);
            Assert.Equal("Run", read.HybridElements[0].HybridizedMethod[0].MethodName);
            Assert.True(read.TraceConfig.Enabled);
            // Comparing the three numbers as one array reports all of them when any one differs.
            Assert.Equal(new[] { 4, 7, 9 }, new[] { read.TraceConfig.Level, read.TraceConfig.MaxStackDumps, read.TraceConfig.StackOverflowThreshold });
        }

        [Fact]
        public void OmittedAttributesAndElementsKeepTheirDefaults()
        {
            // Only DllFullPath and Enabled are given, so every asserted value below must come from
            // the classes' own defaults.
            var read = Read<HybridizerConfigFile>("<HybridizerConfigFile DllFullPath=\"a.dll\"><TraceConfig><Enabled>true</Enabled></TraceConfig></HybridizerConfigFile>");

            Assert.True(read.GenerateLineInformation);
            Assert.True(read.GenerateAllFile);
            Assert.True(read.GenerateHiddenStubs);
            Assert.False(read.UseFunctionPointers);
            Assert.Equal(new[] { 100, 200, 2 }, new[] { read.TraceConfig.MaxStackDumps, read.TraceConfig.StackOverflowThreshold, read.TraceConfig.Level });
        }

        [Fact]
        public void ProfilesAreOneSpaceSeparatedAttribute()
        {
            // A string array mapped to an attribute is written as one value with single spaces
            // between items, and reading splits on whitespace, so a profile name containing a
            // space would come back as two.
            var xml = Write(new HybridizerConfigFile { Profiles = new[] { "Release", "Fast" } });

            Assert.Contains("Profiles=\"Release Fast\"", xml);
            Assert.Equal(new[] { "Release", "Fast" }, Read<HybridizerConfigFile>(xml).Profiles);
        }

        [Fact]
        public void MetaConfigHoldsConfigurationAndRepeatedConfigFiles()
        {
            // Configuration is a single child element, while ConfigFile repeats with no wrapping
            // element; both entries land in one array in document order.
            var read = Read<HybridizerMetaConfigFile>(
                "<HybridizerMetaConfigFile><Configuration><ReconstructLoops>true</ReconstructLoops><LicenseFile>l.lic</LicenseFile></Configuration>" +
                "<ConfigFile DllFullPath=\"a.dll\" /><ConfigFile DllFullPath=\"b.dll\" /></HybridizerMetaConfigFile>");

            Assert.True(read.Configuration.ReconstructLoops);
            Assert.Equal("l.lic", read.Configuration.LicenseFile);
            Assert.Equal(new[] { "a.dll", "b.dll" }, new[] { read.ConfigFile[0].DllFullPath, read.ConfigFile[1].DllFullPath });
        }

        [Fact]
        public void ResultFileHoldsRepeatedFlavors()
        {
            // HybridFlavor repeats directly under the root, and the order is kept: CUDA at index
            // 0, OMP at index 1.
            var read = Read<HybridizerResultFile>("<HybridizerResultFile><HybridFlavor FlavorName=\"CUDA\" /><HybridFlavor FlavorName=\"OMP\" /></HybridizerResultFile>");

            Assert.Equal(new[] { "CUDA", "OMP" }, new[] { read.HybridFlavor[0].FlavorName, read.HybridFlavor[1].FlavorName });
        }
    }
}
