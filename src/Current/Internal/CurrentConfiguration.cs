/*
 * Specializes the shared output configuration for current outputs. It passes amperes and
 * peak-to-peak amperes units, plus the current label and icon, to the base, and adds a constant
 * test value. Configure and query calls go to the driver's current operations. The base class
 * drives the flow and calls the overridden members during Configure, Query and view building,
 * while Duplicate goes through the private copy constructor.
 */
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.AnalogOutput.Internal;
using NationalInstruments.InstrumentFramework.AnalogOutput.Resources;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Current.Internal
{
    internal sealed class CurrentConfiguration : OutputConfiguration
    {
        public CurrentConfiguration(IDeviceCapabilities deviceCapabilities)
            : base(deviceCapabilities, Units.Amperes, Units.AmperesPeakToPeak, CreateUIInformation())
        {
            // The base never assigns ConstantValue, yet it ranges, exchanges and synchronizes it,
            // so this constructor must set it. It starts at 0.001 A with an unbounded range.
            ConstantValue = CreateDoubleValueAttribute(0.001, UnitsFactory.CreateMetricUnits(Units.Amperes), new HelpSource(this, "Current"));
        }

        private CurrentConfiguration(CurrentConfiguration clone)
            : base(clone)
        {
            // The base copy constructor covers the shared attributes, so only the current-specific
            // constant value is duplicated here.
            ConstantValue = clone.ConstantValue.Duplicate();
        }

        public static UIInformation CreateUIInformation()
        {
            return new UIInformation(OutputType.Current, Images.Current_16x16, Strings.Current, Strings.Current);
        }

        public override OutputConfiguration Duplicate()
        {
            return new CurrentConfiguration(this);
        }

        protected override void ConfigureOutputType(IDriverOperations driverOperations, string name, bool enabled, string source, ITestOutputParameters testOutputParameters, IUpdateInformation updateInformation)
        {
            // Limits and test data type are sent as their current values, so the range updates
            // made earlier in Configure are already reflected.
            driverOperations.ConfigureCurrent(name, enabled, source, Minimum.CurrentValue, Maximum.CurrentValue, TestDataType.CurrentValue, testOutputParameters, updateInformation);
        }

        protected override void QueryOutputType(IDriverOperations driverOperations, string name, out bool enabled, out string source, out ITestOutputParameters testOutputParameters)
        {
            driverOperations.QueryCurrent(name, out enabled, out source, out testOutputParameters);
        }

        protected override IEnumerable<IViewModelAttribute> CreateOutputViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            var group = ViewModelAttributeFactory.CreateGroupViewModelAttribute(Strings.CurrentConfiguration, false, false, parent, new HelpSource(this, "CurrentConfigurationGroup"));
            var viewModelAttributes = new List<IViewModelAttribute>();
            viewModelAttributes.Add(Minimum.CreateDoubleViewModelAttribute(instrument, group, Strings.Minimum, NumericTextBoxInteractionModes.ArrowButtonsFixed));
            viewModelAttributes.Add(Maximum.CreateDoubleViewModelAttribute(instrument, group, Strings.Maximum, NumericTextBoxInteractionModes.ArrowButtonsFixed));
            // The Minimum and Maximum editors are parented to this group and become its children,
            // so the group is the single item returned.
            group.Children = viewModelAttributes;
            return group.ToEnumerable();
        }
    }
}
