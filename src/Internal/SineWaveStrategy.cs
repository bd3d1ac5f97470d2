/*
 * Supplies sine wave test output by reading and writing the owning configuration's Amplitude,
 * PeriodsPerBuffer and frequency attributes instead of keeping its own state.
 */
using NationalInstruments.InstrumentFramework.AnalogOutput.Resources;
using NationalInstruments.InstrumentFramework.AnalogOutput.TestOutput.Sine;
using System.Collections.Generic;
using NationalInstruments.Controls;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Internal
{
    internal sealed class SineWaveStrategy : ITestOutputStrategy
    {
        /// <summary>
        /// The configuration whose attributes this strategy reads and writes, with values fetched
        /// on each access.
        /// </summary>
        private readonly OutputConfiguration configuration;

        public SineWaveStrategy(OutputConfiguration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// Value aliases Amplitude in both directions.
        /// </summary>
        public double Value
        {
            get { return configuration.Amplitude.CurrentValue; }
            set { configuration.Amplitude.CurrentValue = value; }
        }

        public ITestOutputParameters TestOutputParameters
        {
            // Builds a new parameter object from the current amplitude and periods per buffer each
            // time it is read.
            get { return new TestOutputParameters(configuration.Amplitude.CurrentValue, (int) configuration.PeriodsPerBuffer.CurrentValue); }
            set
            {
                // Expects the sine wave TestOutputParameters type. Its value becomes the
                // amplitude, and its periods per buffer are stored back.
                var sineWaveTestOutputParameters = value as TestOutputParameters;
                configuration.Amplitude.CurrentValue = sineWaveTestOutputParameters.Value;
                configuration.PeriodsPerBuffer.CurrentValue = sineWaveTestOutputParameters.PeriodsPerBuffer;
            }
        }
        public IEnumerable<IViewModelAttribute> CreateViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            // Amplitude and desired frequency are editable, while actual frequency is shown
            // read-only because it comes from the timing calculation.
            return new List<IViewModelAttribute>
                {
                    configuration.Amplitude.CreateDoubleViewModelAttribute(instrument, parent, Strings.Amplitude, NumericTextBoxInteractionModes.ArrowButtonsFixed),
                    configuration.DesiredFrequency.CreateDoubleViewModelAttribute(instrument, parent, Strings.DesiredFrequency, NumericTextBoxInteractionModes.ArrowButtonsFixed),
                    configuration.ActualFrequency.CreateReadOnlyDoubleViewModelAttribute(instrument, parent, Strings.ActualFrequency),
                };
        }

        public void GetDisplayValue(out double value, out double minimum, out double maximum, out IUnits units)
        {
            value = configuration.Amplitude.CurrentValue;
            minimum = configuration.Amplitude.Minimum;
            maximum = configuration.Amplitude.Maximum;
            // The display range is Amplitude's range, which UpdateOutputConfiguration sets from 0
            // to the span between Minimum and Maximum.
            units = configuration.Amplitude.Units.Duplicate();
        }
    }
}
