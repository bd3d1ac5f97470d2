/*
 * Voltage output type for an analog output channel: the base configuration is set up with volts
 * and volts-peak units, and this type adds a constant value defaulting to 5.0 V. When a channel is
 * configured, the current minimum, maximum and test data type are passed to the driver's voltage
 * call. Querying reads back the enabled state, source and test parameters through the driver's
 * voltage query. The editor shows a single voltage group holding the minimum and maximum fields.
 */
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.AnalogOutput.Internal;
using NationalInstruments.InstrumentFramework.AnalogOutput.Resources;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Voltage.Internal
{
    internal sealed class VoltageConfiguration : OutputConfiguration
    {
        public VoltageConfiguration(IDeviceCapabilities deviceCapabilities)
            : base(deviceCapabilities, Units.Volts, Units.VoltsPeak, CreateUIInformation())
        {
            ConstantValue = CreateDoubleValueAttribute(5.0, UnitsFactory.CreateMetricUnits(Units.Volts), new HelpSource(this, "Voltage"));
        }

        /// <summary>
        /// Copy constructor used by Duplicate; the base copies the inherited settings, and
        /// ConstantValue is filled separately from the clone's Duplicate result.
        /// </summary>
        private VoltageConfiguration(VoltageConfiguration clone)
            : base(clone)
        {
            ConstantValue = clone.ConstantValue.Duplicate();
        }

        public static UIInformation CreateUIInformation()
        {
            return new UIInformation(OutputType.Voltage, Images.Voltage_16x16, Strings.Voltage, Strings.Voltage, true);
        }

        public override OutputConfiguration Duplicate()
        {
            return new VoltageConfiguration(this);
        }

        protected override void ConfigureOutputType(IDriverOperations driverOperations, string name, bool enabled, string source, ITestOutputParameters testOutputParameters, IUpdateInformation updateInformation)
        {
            // Minimum, Maximum and TestDataType are read at call time, so the driver receives
            // whatever values are current when configuration runs.
            driverOperations.ConfigureVoltage(name, enabled, source, Minimum.CurrentValue, Maximum.CurrentValue, TestDataType.CurrentValue, testOutputParameters, updateInformation);
        }

        protected override void QueryOutputType(IDriverOperations driverOperations, string name, out bool enabled, out string source, out ITestOutputParameters testOutputParameters)
        {
            driverOperations.QueryVoltage(name, out enabled, out source, out testOutputParameters);
        }

        protected override IEnumerable<IViewModelAttribute> CreateOutputViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            // The group's children are set after the attributes are created, because each
            // attribute needs the group as its parent.
            var group = ViewModelAttributeFactory.CreateGroupViewModelAttribute(Strings.VoltageConfiguration, false, false, parent, new HelpSource(this, "VoltageConfigurationGroup"));

            var groupAttributes = new List<IViewModelAttribute>
            {
                Minimum.CreateDoubleViewModelAttribute(instrument, group, Strings.Minimum, NumericTextBoxInteractionModes.TextInput),
                Maximum.CreateDoubleViewModelAttribute(instrument, group, Strings.Maximum, NumericTextBoxInteractionModes.TextInput),
            };

            group.Children = groupAttributes;

            // Only the group is returned; the minimum and maximum fields reach the view through
            // its Children.
            return group.ToEnumerable<IViewModelAttribute>();
        }
    }
}
