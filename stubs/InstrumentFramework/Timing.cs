// Stands in for the host application's framework: the shared sample timing of an instrument.
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Resources;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Timing
{
    public enum TimingType
    {
        None,
        SoftwareTimed,
        OnboardClock,
        BufferTransfer,
    }

    public enum TimingMode
    {
        Immediate,
    }

    public enum Direction
    {
        Output,
    }

    public interface IAutoManageTimingConstraints
    {
        TimingMode? RequiredTimingMode { get; }

        long? RequiredSampleCount { get; }

        TimingType? RequiredTimingType { get; }
    }

    public interface IDeviceCapabilities
    {
        TimingType DefaultSampleTimingType { get; }

        IEnumerable<TimingType> SupportedTimingTypes(IEnumerable<IChannel> channels);

        /// <summary>
        /// Seconds between two polls of the device that owns the source.
        /// </summary>
        double GetPollInterval(string source);
    }

    public interface IDriverOperations
    {
        void ConfigureTiming(TimingType sampleTimingType, double sampleRate, long sampleCount);

        void QueryTiming(out TimingType sampleTimingType, out double sampleRate, out long sampleCount);
    }

    /// <summary>
    /// Holds the sample timing type, rate and count, hands them to the driver and reads them back.
    /// </summary>
    public sealed class TimingConfiguration : IConfigurationExchange
    {
        private const double DefaultPollInterval = 0.1;
        private readonly IDeviceCapabilities capabilities;
        private IDriverOperations driverOperations;

        public TimingConfiguration(IInstrumentNotificationCollection notificationCollection, IDeviceCapabilities capabilities, Direction direction, IEnumerable<TimingMode> timingModes)
        {
            this.capabilities = capabilities;
            SampleTimingType = AttributeFactory.CreateEnumCoercibleAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.LocalUpdateBehavior, new HelpSource(this, "SampleTimingType"),
                Enum.GetValues(typeof(TimingType)).Cast<TimingType>().ToDictionary(type => type, type => type.ToString()), capabilities.DefaultSampleTimingType);
            SampleRate = AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.LocalUpdateBehavior, new HelpSource(this, "SampleRate"),
                UnitsFactory.CreateMetricUnits(Units.Hertz), double.Epsilon, double.PositiveInfinity, 1000);
            SampleCount = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.LocalUpdateBehavior, new HelpSource(this, "SampleCount"),
                UnitsFactory.CreateIntegerUnits(Units.NoUnits), 1, int.MaxValue, 1000);
        }

        public IEnumAttribute<TimingType> SampleTimingType { get; }

        public IDoubleAttribute SampleRate { get; }

        public IIntegerAttribute SampleCount { get; }

        public int ActiveSampleCount => (int)SampleCount.CurrentValue;

        /// <summary>
        /// Takes the timing type that a channel requires where the channels' sources offer it; a
        /// buffered transfer needs a sample clock, so it takes the onboard clock.
        /// </summary>
        public void UpdateChannelDependentAttributes(IDriverOperations driverOperations, IEnumerable<IChannel> channels, IEnumerable<IAutoManageTimingConstraints> constraints)
        {
            this.driverOperations = driverOperations;
            TimingType? required = constraints.Select(constraint => constraint.RequiredTimingType).FirstOrDefault(type => type.HasValue);
            if (required == TimingType.BufferTransfer)
            {
                required = TimingType.OnboardClock;
            }

            if (required.HasValue && capabilities.SupportedTimingTypes(channels).Contains(required.Value))
            {
                SampleTimingType.CurrentValue = required.Value;
            }
        }

        public void Configure(IDriverOperations driverOperations, IEnumerable<IChannel> channels, double pollInterval, IEnumerable<IAutoManageTimingConstraints> constraints)
        {
            this.driverOperations = driverOperations;
            driverOperations.ConfigureTiming(SampleTimingType.CurrentValue, SampleRate.CurrentValue, SampleCount.CurrentValue);
        }

        public void Query()
        {
            driverOperations.QueryTiming(out TimingType sampleTimingType, out double sampleRate, out long sampleCount);
            SampleTimingType.CurrentValue = sampleTimingType;
            SampleRate.CurrentValue = sampleRate;
            SampleCount.CurrentValue = sampleCount;
        }

        /// <summary>
        /// The buffer holds whole periods, so the frequency is the nearest one that fits a whole
        /// number of periods into the sample count at the sample rate.
        /// </summary>
        public void GetActualFrequency(double desiredFrequency, out double actualFrequency, out int periodsPerBuffer)
        {
            periodsPerBuffer = (int)Math.Max(1, Math.Round(desiredFrequency * SampleCount.CurrentValue / SampleRate.CurrentValue));
            actualFrequency = periodsPerBuffer * SampleRate.CurrentValue / SampleCount.CurrentValue;
        }

        public double GetPollInterval(IEnumerable<IChannel> channels)
        {
            return channels.Select(channel => capabilities.GetPollInterval(channel.Source.CurrentValue)).DefaultIfEmpty(DefaultPollInterval).Min();
        }

        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange() => new IAttribute[] { SampleTimingType };

        public IEnumerable<IAttribute> CollectSynchronizedAttributes() => new IAttribute[] { SampleTimingType, SampleRate, SampleCount };

        public IEnumerable<IViewModelAttribute> CreateConfigurationPaneViewModelAttributesForDocument(IInstrument instrument)
        {
            return new IViewModelAttribute[]
            {
                SampleTimingType.CreateEnumViewModelAttribute(instrument, null, Strings.SampleTimingType, EnumControlType.ComboBox),
                SampleRate.CreateDoubleViewModelAttribute(instrument, null, Strings.SampleRate, NumericTextBoxInteractionModes.TextInput),
                ((AttributeBase)SampleCount).CreateView(instrument, null, Strings.SampleCount, false, NumericTextBoxInteractionModes.TextInput),
            };
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            var keys = (BaseConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, keys.SampleTimingType, SampleTimingType, export);
            lexicon.ExchangeConfiguration(container, keys.SampleRate, SampleRate, export);
            lexicon.ExchangeConfiguration(container, keys.SampleCount, SampleCount, export);
        }
    }
}
