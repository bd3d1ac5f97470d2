/*
 * Implements the constant test output by reading and writing the configuration's ConstantValue
 * attribute. It packages that value as TestOutputParameters and builds a text-input numeric
 * view-model attribute for it, labelled with the configuration's label. It also reports the value,
 * minimum, maximum and units for display. Value and both TestOutputParameters accessors act on the
 * same attribute, so a change through one is seen by the others.
 */
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.AnalogOutput.TestOutput.Constant;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Internal
{
    internal sealed class ConstantStrategy : ITestOutputStrategy
    {
        private readonly OutputConfiguration configuration;

        public ConstantStrategy(OutputConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public double Value
        {
            get { return configuration.ConstantValue.CurrentValue; }
            set { configuration.ConstantValue.CurrentValue = value; }
        }

        public ITestOutputParameters TestOutputParameters
        {
            get
            {
                // Each get builds a new parameters object from the current double, so later edits
                // to the attribute do not change an object already returned.
                return new TestOutputParameters(configuration.ConstantValue.CurrentValue);
            }
            set
            {
                TestOutputParameters typedParameters = value as TestOutputParameters;
                configuration.ConstantValue.CurrentValue = typedParameters.Value;
            }
        }

        public IEnumerable<IViewModelAttribute> CreateViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            return configuration.ConstantValue.CreateDoubleViewModelAttribute(instrument, parent, configuration.Label, NumericTextBoxInteractionModes.TextInput).ToEnumerable();
        }

        /// <summary>
        /// Minimum and maximum come from the attribute's own range, so the display limits follow
        /// whatever range the attribute is configured with.
        /// </summary>
        public void GetDisplayValue(out double value, out double minimum, out double maximum, out IUnits units)
        {
            value = configuration.ConstantValue.CurrentValue;
            minimum = configuration.ConstantValue.Minimum;
            maximum = configuration.ConstantValue.Maximum;
            units = configuration.ConstantValue.Units.Duplicate();
        }
    }
}
