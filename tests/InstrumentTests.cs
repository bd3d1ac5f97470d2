/*
 * Tests the analog output instrument against simulated devices instead of hardware. xUnit makes a
 * new instance of this class for each test, so every test starts with its own empty device manager
 * and driver factory. Tests add devices through AddDevice, create instruments through
 * InstrumentFactory, and check what the instrument did through the driver's call log, running flag
 * and channel states. Other tests check the pooled device capabilities, the timing constraints of
 * each test data type, how the configuration lexicon reads saved JSON channels, and the MEF
 * exports of the task document and panel.
 */
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.AnalogOutput;
using NationalInstruments.InstrumentFramework.AnalogOutput.Internal;
using NationalInstruments.InstrumentFramework.AnalogOutput.Simulation;
using NationalInstruments.InstrumentFramework.AnalogOutput.SourceModel;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.InstrumentFramework.Timing;
using NationalInstruments.SoftFrontPanel.Design;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Xunit;
using FrameworkStrings = NationalInstruments.InstrumentFramework.Resources.Strings;

namespace AnalogOutput.Tests
{
    public class InstrumentTests
    {
        private readonly DeviceManager deviceManager = new DeviceManager();
        /// <summary>
        /// Holds the driver of the instrument it served last, so tests that read
        /// driverFactory.Driver must act on the instrument created last.
        /// </summary>
        private readonly SimulatedDriverFactory driverFactory = new SimulatedDriverFactory();

        /// <summary>
        /// Every device gets two sources, so "Dev1" gives Dev1/ao0 and Dev1/ao1, and a voltage
        /// range of -10 to 10; with current true it also gets a current range of 0 to 0.02. The
        /// first timing type listed becomes the device's default sample timing type, and only a
        /// device listing OnboardClock offers a sine wave.
        /// </summary>
        private DeviceInformation AddDevice(string name, bool current, params TimingType[] timingTypes)
        {
            var ranges = new Dictionary<OutputType, IRange> { { OutputType.Voltage, new Range(-10, 10) } };
            if (current)
            {
                ranges.Add(OutputType.Current, new Range(0, 0.02));
            }

            var device = new DeviceInformation(name, DeviceType.AnalogOutput, new SimulatedDevice(name, 2, ranges, timingTypes), name + " model");
            // Instruments and capabilities built on this manager see the device even when they
            // were created before it was added, as the channel test below relies on.
            deviceManager.Add(device);
            return device;
        }

        private IInstrument CreateInstrument() => new InstrumentFactory().CreateInstrument(new InstrumentConstructorParameters(deviceManager, driverFactory));

        [Fact]
        public void FactoryDescribesTheInstrumentFromTheResourcesAndCreatesIt()
        {
            var factory = new InstrumentFactory();
            Assert.Equal("Analog Output", factory.Name);
            Assert.Equal("Generates voltage or current on analog output channels.", factory.Description);
            Assert.True(factory.HasOutputChannels && !factory.HasInputChannels);
            Assert.Equal(0.22, factory.Weight);

            // The two instruments compared here are thrown away; the one started below is created
            // last, so its driver is the one in driverFactory.Driver.
            Assert.NotSame(CreateInstrument(), CreateInstrument());
            IInstrument instrument = CreateInstrument();
            Assert.Equal("Analog Output", instrument.Memento.Name);
            Assert.Equal(FrameworkStrings.Output, instrument.Memento.ChannelType);
            Assert.Empty(instrument.Memento.HardwareChannels);
            // Even with no channels, starting the instrument leaves the driver running.
            instrument.Start();
            Assert.True(driverFactory.Driver.IsRunning);
        }

        [Fact]
        public void ChannelsCanBeAddedOnlyWhileASourceIsAvailable()
        {
            IInstrument instrument = CreateInstrument();
            Assert.False(instrument.Memento.CanAddChannel);
            // With no device present, asking for no functions adds no channels.
            Assert.Empty(instrument.AddChannels());

            DeviceInformation device = AddDevice("Dev1", false, TimingType.OnboardClock);
            // A device that is in the manager but marked Missing does not count as an available
            // source.
            device.DevicePresence = DevicePresence.Missing;
            Assert.False(instrument.Memento.CanAddChannel);

            device.DevicePresence = DevicePresence.Present;
            Assert.True(instrument.Memento.CanAddChannel);
        }

        [Fact]
        public void AnUnknownFunctionIsRejectedWithTheFrameworksText()
        {
            AddDevice("Dev1", true, TimingType.OnboardClock);
            IInstrument instrument = CreateInstrument();

            var error = Assert.Throws<ArgumentException>(() => instrument.AddChannels("Temperature"));
            // The message is the framework's FunctionNotValid format filled with the function and
            // the instrument name, here "'Temperature' is not a valid function for Analog
            // Output."; the rejected call must leave no hardware channel behind.
            Assert.Equal(string.Format(FrameworkStrings.FunctionNotValid, "Temperature", "Analog Output"), error.Message);
            Assert.Empty(instrument.Memento.HardwareChannels);
        }

        [Fact]
        public void RunningWritesTheSampleCountThenStartsPollsStatusAndAbortsOnCancel()
        {
            IInstrument instrument = CreateInstrument();
            instrument.Start();
            // The order matters: the sample count is written before Start, and 1000 matches the
            // default sample count that TimingConfiguration gives its SampleCount attribute.
            Assert.Equal(new[] { "Write 1000", "Start" }, driverFactory.Driver.Log);

            // Poll asks the driver for its status while it runs, and Cancel aborts it, so
            // IsRunning ends false.
            instrument.Poll();
            instrument.Cancel();
            Assert.Equal(new[] { "Write 1000", "Start", "Status: running", "Abort" }, driverFactory.Driver.Log);
            Assert.False(driverFactory.Driver.IsRunning);
        }

        [Fact]
        public void ConfigurationIsClearedForRemovedChannelsAndAnyUpdateButTheSavedRunState()
        {
            IInstrument instrument = CreateInstrument();
            Assert.False(instrument.ShouldClearConfiguration(new UpdateInformation(UpdateBehavior.UpdateWithSavedRunState)));
            // The cast picks the constructor that takes a removed channel; passing that argument,
            // even as null, is enough to make the configuration clear, whereas the saved run state
            // alone keeps it.
            Assert.True(instrument.ShouldClearConfiguration(new UpdateInformation(UpdateBehavior.UpdateWithSavedRunState, (IChannel)null)));
            Assert.True(instrument.ShouldClearConfiguration(new UpdateInformation(UpdateBehavior.UpdateAll)));
            Assert.True(instrument.ShouldClearConfiguration(new UpdateInformation(UpdateBehavior.UpdatePrevious)));
        }

        [Fact]
        public void DeviceCapabilitiesArePooledOverTheAvailableDevices()
        {
            // Built before any device is added; the later assertions need it to read the manager
            // each time it is asked, so Dev1 and Dev2 show up.
            var capabilities = new CompositeDeviceCapabilities(deviceManager);
            Assert.Empty(capabilities.SupportedOutputTypes);
            Assert.Equal(TimingType.None, capabilities.DefaultSampleTimingType);
            // With no devices the pool still offers None and OnboardClock rather than nothing.
            Assert.Equal(new List<TimingType> { TimingType.None, TimingType.OnboardClock }, capabilities.SupportedTimingTypes(Enumerable.Empty<IChannel>()));

            AddDevice("Dev1", true, TimingType.OnboardClock, TimingType.SoftwareTimed);
            DeviceInformation voltageOnly = AddDevice("Dev2", false, TimingType.SoftwareTimed);
            // The comparison is ordered: Dev1 brings Voltage then Current, and Dev2, which has
            // voltage only, adds nothing new.
            Assert.Equal(new List<OutputType> { OutputType.Voltage, OutputType.Current }, capabilities.SupportedOutputTypes);
            // Only Dev1 has a current range, so it alone gives current sources; voltage sources
            // list both devices in the order they were added.
            Assert.Equal(new[] { "Dev1/ao0", "Dev1/ao1" }, capabilities.SourcesForOutputType(OutputType.Current));
            Assert.Equal(new[] { "Dev1/ao0", "Dev1/ao1", "Dev2/ao0", "Dev2/ao1" }, capabilities.SourcesForOutputType(OutputType.Voltage));
            // The pooled default is OnboardClock, Dev1's first listed type, not Dev2's
            // SoftwareTimed.
            Assert.Equal(TimingType.OnboardClock, capabilities.DefaultSampleTimingType);

            // Marking Dev2 Missing drops its sources from the pool while it stays in the manager.
            voltageOnly.DevicePresence = DevicePresence.Missing;
            Assert.Equal(new[] { "Dev1/ao0", "Dev1/ao1" }, capabilities.Sources);
        }

        [Fact]
        public void ASineWaveNeedsBufferedTimingAndAConstantNone()
        {
            // TimingConfiguration.UpdateChannelDependentAttributes turns a required BufferTransfer
            // into OnboardClock; a constant requires nothing, so the timing type stays as the user
            // set it.
            Assert.Equal(TimingType.BufferTransfer, new AutoManageTimingConstraints(TestDataType.SineWave).RequiredTimingType);
            Assert.Null(new AutoManageTimingConstraints(TestDataType.Constant).RequiredTimingType);
        }

        [Fact]
        public void TheLexiconReadsTheOutputTypeThatItSaved()
        {
            var lexicon = new ConfigurationLexicon();
            var channel = new JObject();
            // Exporting (the last argument true) writes the attribute into the channel object;
            // GetFunction then reads back the name that the attribute's dictionary gives
            // OutputType.Current.
            lexicon.ExchangeConfiguration(channel, lexicon.OutputType, AttributeFactory.CreateEnumCoercibleAttribute(
                AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.LocalUpdateBehavior, null, new Dictionary<OutputType, string> { { OutputType.Current, "Current" } }, OutputType.Current), true);
            Assert.Equal("Current", lexicon.GetFunction(channel));

            // A hand-written channel shows the shape GetFunction reads: the function name sits at
            // Function.CurrentValue.
            Assert.Equal("Voltage", lexicon.GetFunction(JObject.Parse("{ 'Function': { 'CurrentValue': 'Voltage' } }")));
        }

        [Fact]
        public void TheLexiconReadsASavedChannelsTestOutput()
        {
            var lexicon = new ConfigurationLexicon();
            // A saved test output sits under 'Output Configuration', with the data type at
            // TestDataType.CurrentValue and the numbers as plain properties named 'Constant Value'
            // and 'Amplitude'.
            JObject sine = JObject.Parse("{ 'Output Configuration': { 'TestDataType': { 'CurrentValue': 'SineWave' }, 'Constant Value': 2.5, 'Amplitude': 4 } }");
            Assert.Equal(TestDataType.SineWave, lexicon.GetTestDataType(sine));
            Assert.Equal(4, lexicon.GetAmplitudeValue(sine));
            Assert.Equal(2.5, lexicon.GetConstantValue(sine));

            // A missing level, from CurrentValue up to the whole 'Output Configuration' object,
            // gives Constant and zero for both numbers rather than an error.
            JObject bare = JObject.Parse("{ 'Output Configuration': { 'TestDataType': { } } }");
            Assert.Equal(TestDataType.Constant, lexicon.GetTestDataType(bare));
            Assert.Equal(0, lexicon.GetAmplitudeValue(bare));
            Assert.Equal(0, lexicon.GetConstantValue(bare));

            Assert.Equal(TestDataType.Constant, lexicon.GetTestDataType(JObject.Parse("{ 'Output Configuration': { } }")));
            JObject none = new JObject();
            Assert.Equal(TestDataType.Constant, lexicon.GetTestDataType(none));
            Assert.Equal(0, lexicon.GetAmplitudeValue(none));
            Assert.Equal(0, lexicon.GetConstantValue(none));
        }

        [Fact]
        public void TheTaskDocumentAndPanelExportsAreBoundToTheInstrument()
        {
            // The container holds only these two types, so the panel is found through its
            // ISoftFrontPanel export and the document through its BaseTaskDocumentType export.
            var container = new CompositionContainer(new TypeCatalog(typeof(SoftFrontPanel), typeof(TaskDocumentType)));
            Assert.Equal(InstrumentFactory.UnlocalizedInstrumentName, container.GetExportedValue<ISoftFrontPanel>().InstrumentName);

            // With IDictionary metadata, MEF gives each export's metadata by property name, filled
            // from the public properties of the MetadataAttribute-marked export attribute; Single
            // requires exactly one document type in the catalog.
            IDictionary<string, object> document = container.GetExports<BaseTaskDocumentType, IDictionary<string, object>>().Single().Metadata;
            Assert.Equal(InstrumentFactory.UnlocalizedInstrumentName, document["ModelDefinitionType"]);
            Assert.Equal(".task", document["FileExtension"]);
        }
    }
}
