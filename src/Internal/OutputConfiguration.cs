/*
 * Holds the editable settings for one analog output channel as attributes, and pushes them to or
 * reads them from a driver. Configure checks the limits and narrows attribute ranges from the
 * source's capabilities. It then takes parameters from the test output strategy that TestDataType
 * picks and hands them to a subclass-specific driver call, while Query runs the reverse path. Each
 * instance owns one strategy per test data type, and each strategy is built with this instance.
 * Frequency values that depend on timing are refreshed from a timing configuration and checked
 * before sine output is accepted.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.AnalogOutput.Resources;
using NationalInstruments.InstrumentFramework.Timing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using NationalInstruments.Controls;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Internal
{
    internal abstract class OutputConfiguration : IConfigurationExchange
    {
        /// <summary>
        /// Selects which maximum range the source capabilities report in UpdateOutputConfiguration.
        /// </summary>
        private readonly OutputType outputType;
        private readonly IDeviceCapabilities deviceCapabilities;
        /// <summary>
        /// One strategy per TestDataType, rebuilt for every instance, copies included.
        /// </summary>
        private readonly ReadOnlyDictionary<TestDataType, ITestOutputStrategy> strategies;

        protected OutputConfiguration(IDeviceCapabilities deviceCapabilities, Units outputUnits, Units amplitudeUnits, UIInformation uiInformation)
        {
            this.outputType = uiInformation.Function;
            Label = uiInformation.LocalizedFunctionLabel;
            LocalizedName = uiInformation.LocalizedFunctionName;
            Icon = uiInformation.Icon;

            this.deviceCapabilities = deviceCapabilities;

            // Minimum and Maximum start unbounded and stay so until UpdateOutputConfiguration
            // applies a source's maximum range.
            Minimum = CreateDoubleValueAttribute(double.NegativeInfinity, UnitsFactory.CreateMetricUnits(outputUnits), new HelpSource(this, "Minimum"));
            Maximum = CreateDoubleValueAttribute(double.PositiveInfinity, UnitsFactory.CreateMetricUnits(outputUnits), new HelpSource(this, "Maximum"));

            const double amplitudeInitValue = 10;
            Amplitude = CreateDoubleValueAttribute(amplitudeInitValue, UnitsFactory.CreateMetricUnits(amplitudeUnits), new HelpSource(this, "Amplitude"));

            const double desiredFrequency = 100;
            DesiredFrequency = CreateDoubleValueAttribute(desiredFrequency, UnitsFactory.CreateMetricUnits(Units.Hertz), new HelpSource(this, "DesiredFrequency"));

            // ActualFrequency starts equal to the desired 100 Hz and is later overwritten by
            // UpdateTimingDependentAttributes. It is read-only in monitor mode.
            ActualFrequency = AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.LocalUpdateBehavior, new HelpSource(this, "ActualFrequency"), UnitsFactory.CreateMetricUnits(Units.Hertz), double.NegativeInfinity, double.PositiveInfinity, desiredFrequency);
            // Periods per buffer ranges from 1 to int.MaxValue and starts at 1.
            PeriodsPerBuffer = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.LocalUpdateBehavior, null, UnitsFactory.CreateIntegerUnits(Units.NoUnits), 1, int.MaxValue, 1);

            // The test data type starts as Constant, and its selectable choices and labels come
            // from TestDataTypesDictionary.
            TestDataType = AttributeFactory.CreateEnumCoercibleAttribute(
                                AttributeAccessBehavior.MonitorModeReadOnly,
                                UpdateBehavior.LocalUpdateBehavior,
                                new HelpSource(this, "TestDataType"),
                                TestDataTypesDictionary,
                                AnalogOutput.TestDataType.Constant);

            // Built last, with each strategy given this instance rather than copies of attribute
            // values.
            strategies = CreateOutputStrategies();
        }

        protected OutputConfiguration(OutputConfiguration clone)
        {
            outputType = clone.outputType;
            Label = clone.Label;
            LocalizedName = clone.LocalizedName;
            Icon = clone.Icon;

            deviceCapabilities = clone.deviceCapabilities;

            Minimum = clone.Minimum.Duplicate();
            Maximum = clone.Maximum.Duplicate();
            Amplitude = clone.Amplitude.Duplicate();
            DesiredFrequency = clone.DesiredFrequency.Duplicate();
            ActualFrequency = clone.ActualFrequency.Duplicate();
            PeriodsPerBuffer = clone.PeriodsPerBuffer.Duplicate();
            TestDataType = clone.TestDataType.Duplicate();
            
            // Strategies are created anew rather than copied, so they are built with the new
            // instance and not the clone.
            strategies = CreateOutputStrategies();
        }

        public IDoubleAttribute Minimum { get; protected set; }
        public IDoubleAttribute Maximum { get; protected set; }
        public IEnumAttribute<TestDataType> TestDataType { get; protected set; }
        public IDoubleAttribute ConstantValue { get; protected set; }
        public IDoubleAttribute Amplitude { get; protected set; }
        public IDoubleAttribute DesiredFrequency { get; protected set; }
        public IDoubleAttribute ActualFrequency { get; protected set; }
        public IIntegerAttribute PeriodsPerBuffer { get; protected set; }

        public ImageSource Icon { get; }
        public string Label { get; }
        public string LocalizedName { get; }
        public ITestOutputStrategy TestOutputStrategy
        {
            get
            {
                ITestOutputStrategy testOutputStrategy;
                // Looks up the strategy for the current test data type. Both TestDataType members
                // are mapped, so null comes only from an undefined enum value.
                return strategies.TryGetValue(TestDataType.CurrentValue, out testOutputStrategy) ? testOutputStrategy : null;
            }
        }

        public void Configure(IDriverOperations driverOperations, string name, bool enabled, string source, IUpdateInformation updateInformation)
        {
            // Order matters. Limits are checked first, then ranges are narrowed from the source,
            // and only afterwards are the strategy's parameters read, so they reflect the updated
            // attributes.
            VerifyConfiguration(name);
            UpdateOutputConfiguration(source);
            var testOutputParameters = TestOutputStrategy.TestOutputParameters;
            ConfigureOutputType(driverOperations, name, enabled, source, testOutputParameters, updateInformation);
        }

        public void Query(IDriverOperations driverOperations, string name, out bool enabled, out string source)
        {
            ITestOutputParameters testOutputParameters;
            QueryOutputType(driverOperations, name, out enabled, out source, out testOutputParameters);
            // The driver's parameters go to whichever strategy the current TestDataType selects,
            // and that strategy writes them into this instance's attributes.
            TestOutputStrategy.TestOutputParameters = testOutputParameters;
        }

        public void GetDisplayValue(out double value, out double minimum, out double maximum, out IUnits units)
        {
            TestOutputStrategy.GetDisplayValue(out value, out minimum, out maximum, out units);
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The lexicon must be a ConfigurationLexicon, which supplies the keys. The same calls
            // import or export depending on the flag.
            var configurationLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, configurationLexicon.TestDataType, TestDataType, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.Minimum, Minimum, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.Maximum, Maximum, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.ConstantValue, ConstantValue, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.Amplitude, Amplitude, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.DesiredFrequency, DesiredFrequency, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.ActualFrequency, ActualFrequency, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.PeriodsPerBuffer, PeriodsPerBuffer, export);
        }

        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            // Only TestDataType is listed, because switching it changes the strategy and therefore
            // the editors that CreateViewModelAttributes builds.
            return new List<IAttribute> { TestDataType };
        }

        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            // Includes ConstantValue, which subclasses set.
            return new List<IAttribute>
                {
                    Minimum, Maximum, TestDataType, ConstantValue, Amplitude, DesiredFrequency, ActualFrequency, PeriodsPerBuffer
                };
        }

        public abstract OutputConfiguration Duplicate();

        public IEnumerable<IViewModelAttribute> CreateViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            var testOutputGroup = ViewModelAttributeFactory.CreateGroupViewModelAttribute(Strings.TestData, false, false, null, new HelpSource(this, "TestOutputDataGroup"));
            var testOutputViewModelAttributes = new List<IViewModelAttribute>();
            testOutputViewModelAttributes.Add(TestDataType.CreateEnumViewModelAttribute(instrument, parent, Strings.TestOutputType, EnumControlType.ComboBox));
            // The test data type combo box comes first, followed by the active strategy's editors.
            testOutputViewModelAttributes.AddRange(TestOutputStrategy.CreateViewModelAttributes(instrument, parent));
            testOutputGroup.Children = testOutputViewModelAttributes;

            var viewModelAttributes = new List<IViewModelAttribute>();
            // Output-type editors come before the test data group in the returned list.
            viewModelAttributes.AddRange(CreateOutputViewModelAttributes(instrument, parent));
            viewModelAttributes.Add(testOutputGroup);
            return viewModelAttributes;
        }

        protected abstract IEnumerable<IViewModelAttribute> CreateOutputViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent);

        public void UpdateTimingDependentAttributes(TimingConfiguration timingConfiguration, string source)
        {
            int periodsPerBuffer;
            double actualFrequency;
            // The timing configuration derives the achievable frequency and periods per buffer
            // from the desired frequency. Both results are stored for display and for
            // VerifyTimingDependentAttributes.
            timingConfiguration.GetActualFrequency(DesiredFrequency.CurrentValue, out actualFrequency, out periodsPerBuffer);
            PeriodsPerBuffer.CurrentValue = periodsPerBuffer;
            ActualFrequency.CurrentValue = actualFrequency;
        }

        public void VerifyTimingDependentAttributes(TimingConfiguration timingConfiguration)
        {
            // Only sine output is checked; constant output passes under any timing.
            if (TestDataType.CurrentValue == AnalogOutput.TestDataType.SineWave)
            {
                if (timingConfiguration.SampleTimingType.CurrentValue == TimingType.SoftwareTimed)
                {
                    throw new InstrumentFrameworkException(Strings.SineWaveWithSoftwareTiming);
                }

                // Allows a 10% deviation. With 100 Hz desired, an actual 95 Hz differs by 5, which
                // is within 10, and passes, while 85 Hz differs by 15 and throws.
                if (Math.Abs(DesiredFrequency.CurrentValue - ActualFrequency.CurrentValue) > DesiredFrequency.CurrentValue * ActualConfiguredFrequencyTolerance)
                {
                    throw new InstrumentFrameworkException(Strings.SineWaveFrequencyNotReached);
                }
            }
        }

        protected IDoubleAttribute CreateDoubleValueAttribute(double initValue, IUnits units, HelpSource helpSource) 
        {
            // A read-write attribute with an unbounded range, which callers narrow later through
            // UpdateRange.
            return AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.LocalUpdateBehavior, helpSource, units, double.NegativeInfinity, double.PositiveInfinity, initValue);
        }

        protected void UpdateOutputConfiguration(string source)
        {
            // The source's capabilities are cast to the analog output interface to get the widest
            // range for this output type.
            var maximumRange = ((ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(source)).MaximumRangeForOutputType(outputType);
            Minimum.UpdateRange(maximumRange.Minimum, maximumRange.Maximum, Minimum.Units);
            Maximum.UpdateRange(maximumRange.Minimum, maximumRange.Maximum, Maximum.Units);
            // ConstantValue's range follows the current Minimum and Maximum values, so it must
            // come after those two updates.
            ConstantValue.UpdateRange(Minimum.CurrentValue, Maximum.CurrentValue, ConstantValue.Units);
            var rangeDistance = Maximum.CurrentValue - Minimum.CurrentValue;
            // Amplitude ranges from 0 to the span of the limits: with Minimum at -5 and Maximum at
            // 5, it may go up to 10.
            Amplitude.UpdateRange(AmplitudeMinimumConstant, rangeDistance, Amplitude.Units);
        }

        private const double AmplitudeMinimumConstant = 0;
        /// <summary>
        /// The fraction of the desired frequency by which the actual frequency may deviate.
        /// </summary>
        private const double ActualConfiguredFrequencyTolerance = 0.1;

        private void VerifyConfiguration(string channelName)
        {
            // Equal limits pass. Only a minimum above the maximum fails, and the message names
            // both values and the channel.
            if (Minimum.CurrentValue > Maximum.CurrentValue)
            {
                throw new Exception(string.Format(Strings.MinimumGreaterThanMaximumError, Minimum.CurrentValue, Maximum.CurrentValue, channelName));
            }
        }

        private ReadOnlyDictionary<TestDataType, ITestOutputStrategy> CreateOutputStrategies()
        {
            return new ReadOnlyDictionary<TestDataType, ITestOutputStrategy>(new Dictionary<TestDataType, ITestOutputStrategy>
                {
                    {AnalogOutput.TestDataType.Constant, new ConstantStrategy(this)},
                    {AnalogOutput.TestDataType.SineWave, new SineWaveStrategy(this)}
                });
        }

        protected abstract void ConfigureOutputType(IDriverOperations driverOperations, string name, bool enabled, string source, ITestOutputParameters testOutputParameters, IUpdateInformation updateInformation);
        protected abstract void QueryOutputType(IDriverOperations driverOperations, string name, out bool enabled, out string source, out ITestOutputParameters testOutputParameters);

        /// <summary>
        /// Maps each test data type to its localized label for the TestDataType choices.
        /// </summary>
        private static readonly ReadOnlyDictionary<TestDataType, string> TestDataTypesDictionary = new ReadOnlyDictionary<TestDataType, string>(new Dictionary<TestDataType, string>
        {
            { AnalogOutput.TestDataType.Constant, Strings.Constant },
            { AnalogOutput.TestDataType.SineWave, Strings.SineWave }
        });
    }
}
