// Stands in for an analog output device and its driver, which are hardware: a device with its
// sources, output types, a range per output type and timing types, and a driver that keeps what
// each channel is configured to and answers queries from it.
using NationalInstruments.InstrumentFramework.Timing;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Simulation
{
    public sealed class Range : IRange
    {
        public Range(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public double Minimum { get; }

        public double Maximum { get; }
    }

    /// <summary>
    /// A device whose sources are named "{name}/ao{index}"; every source has the device's capabilities.
    /// </summary>
    public sealed class SimulatedDevice : IDeviceCapabilities, ISourceCapabilities
    {
        private readonly IDictionary<OutputType, IRange> ranges;

        public SimulatedDevice(string name, int sourceCount, IDictionary<OutputType, IRange> ranges, params TimingType[] timingTypes)
        {
            Sources = Enumerable.Range(0, sourceCount).Select(index => name + "/ao" + index).ToList();
            this.ranges = ranges;
            TimingTypes = timingTypes;
        }

        public IEnumerable<string> Sources { get; }

        public IEnumerable<OutputType> SupportedOutputTypes => ranges.Keys;

        public IEnumerable<TimingType> TimingTypes { get; }

        /// <summary>
        /// A sine wave needs a sample clock.
        /// </summary>
        public IEnumerable<TestDataType> TestDataTypes => TimingTypes.Contains(TimingType.OnboardClock) ? new[] { TestDataType.Constant, TestDataType.SineWave } : new[] { TestDataType.Constant };

        public TimingType DefaultSampleTimingType => TimingTypes.First();

        public double PollInterval { get; set; } = 0.1;

        public IEnumerable<string> SourcesForOutputType(OutputType outputType) => ranges.ContainsKey(outputType) ? Sources : Enumerable.Empty<string>();

        public InstrumentFramework.ISourceCapabilities CapabilitiesForSource(string source) => Sources.Contains(source) ? this : null;

        public IEnumerable<TimingType> SupportedTimingTypes(IEnumerable<IChannel> channels) => TimingTypes;

        public double GetPollInterval(string source) => PollInterval;

        public IEnumerable<IRange> RangesForOutputType(OutputType outputType) => ranges.Where(pair => pair.Key == outputType).Select(pair => pair.Value);

        public IRange MaximumRangeForOutputType(OutputType outputType) => ranges[outputType];
    }

    public sealed class ChannelState
    {
        public bool Enabled { get; set; }

        public OutputType OutputType { get; set; }

        public string Source { get; set; }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public TestDataType TestDataType { get; set; }

        public ITestOutputParameters Parameters { get; set; }
    }

    public sealed class SimulatedDriver : IDriverOperations
    {
        private TimingType sampleTimingType;
        private double sampleRate;
        private long sampleCount;

        public SimulatedDriver(IDeviceManager deviceManager)
        {
            DeviceManager = deviceManager;
        }

        public IDeviceManager DeviceManager { get; }

        /// <summary>
        /// What each channel was last configured to, by channel name.
        /// </summary>
        public IDictionary<string, ChannelState> Channels { get; } = new Dictionary<string, ChannelState>();

        /// <summary>
        /// Write, Start, Status, Abort and commit calls in order, each with the state it left.
        /// </summary>
        public IList<string> Log { get; } = new List<string>();

        public bool IsRunning { get; private set; }

        public void ConfigureVoltage(string name, bool enabled, string source, double minimum, double maximum, TestDataType testDataType, ITestOutputParameters testOutputParameters, IUpdateInformation updateInformation)
            => Keep(name, OutputType.Voltage, enabled, source, minimum, maximum, testDataType, testOutputParameters);

        public void ConfigureCurrent(string name, bool enabled, string source, double minimum, double maximum, TestDataType testDataType, ITestOutputParameters testOutputParameters, IUpdateInformation updateInformation)
            => Keep(name, OutputType.Current, enabled, source, minimum, maximum, testDataType, testOutputParameters);

        public void QueryOutputType(string name, out bool enabled, out OutputType outputType)
        {
            ChannelState state = Find(name);
            enabled = state.Enabled;
            outputType = state.OutputType;
        }

        public void QueryVoltage(string name, out bool enabled, out string source, out ITestOutputParameters testOutputParameters) => Query(name, out enabled, out source, out testOutputParameters);

        public void QueryCurrent(string name, out bool enabled, out string source, out ITestOutputParameters testOutputParameters) => Query(name, out enabled, out source, out testOutputParameters);

        public void ReconfigureOutputParameters(string name, ITestOutputParameters outputParameters) => Find(name).Parameters = outputParameters;

        public void ConfigureTiming(TimingType sampleTimingType, double sampleRate, long sampleCount)
        {
            this.sampleTimingType = sampleTimingType;
            this.sampleRate = sampleRate;
            this.sampleCount = sampleCount;
        }

        public void QueryTiming(out TimingType sampleTimingType, out double sampleRate, out long sampleCount)
        {
            sampleTimingType = this.sampleTimingType;
            sampleRate = this.sampleRate;
            sampleCount = this.sampleCount;
        }

        public void Write(int samplesToWrite) => Log.Add("Write " + samplesToWrite);

        public void Start()
        {
            IsRunning = true;
            Log.Add("Start");
        }

        public void Status() => Log.Add(IsRunning ? "Status: running" : "Status: stopped");

        public void Abort()
        {
            IsRunning = false;
            Log.Add("Abort");
        }

        public void PerformDeviceSpeicifTasks() => Log.Add("Commit " + Channels.Count + " channels");

        private void Keep(string name, OutputType outputType, bool enabled, string source, double minimum, double maximum, TestDataType testDataType, ITestOutputParameters parameters)
        {
            Channels[name] = new ChannelState { OutputType = outputType, Enabled = enabled, Source = source, Minimum = minimum, Maximum = maximum, TestDataType = testDataType, Parameters = parameters };
        }

        private ChannelState Find(string name) => Channels.TryGetValue(name, out ChannelState state) ? state : new ChannelState();

        private void Query(string name, out bool enabled, out string source, out ITestOutputParameters testOutputParameters)
        {
            ChannelState state = Find(name);
            enabled = state.Enabled;
            source = state.Source;
            testOutputParameters = state.Parameters;
        }
    }

    public sealed class SimulatedDriverFactory : IDriverFactory, INameValidator
    {
        /// <summary>
        /// The driver made for the last instrument.
        /// </summary>
        public SimulatedDriver Driver { get; private set; }

        public InstrumentFramework.IDriverOperations CreateDriverOperations(IDeviceManager deviceManager) => Driver = new SimulatedDriver(deviceManager);

        public INameValidator CreateNameValidator() => this;

        public bool IsValidName(string name) => !string.IsNullOrWhiteSpace(name);
    }
}
