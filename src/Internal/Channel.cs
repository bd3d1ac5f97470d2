/*
 * Models one analog-output hardware channel that keeps a separate output configuration for each
 * output type and sends driver queries, driver configuration, timing updates, view models and
 * import/export to the configuration that matches the current output type. The constructor builds
 * the output type, its previous copy and the active-function mirror first, then the source and its
 * previous copy, then the configuration dictionary. ConfigureChannel compares the output type and
 * source against those previous copies to decide whether device presence and the active function
 * need refreshing, and UpdatePreviousValues resets that baseline. When the device is missing,
 * Query, ConfigureChannel and the view-model builders all stop early and touch only the default
 * group or nothing.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.AnalogOutput.Internal;
using NationalInstruments.InstrumentFramework.AnalogOutput.Resources;
using NationalInstruments.InstrumentFramework.Document.Plugin;
using NationalInstruments.InstrumentFramework.Styles;
using NationalInstruments.InstrumentFramework.Timing;
using NationalInstruments.InstrumentFramework.ViewModels;
using NationalInstruments.PlatformFramework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using FrameworkStrings = NationalInstruments.InstrumentFramework.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Internal
{
    /// <summary>
    /// Pairs each output type in FactoryForOutputType with its own OutputConfiguration, so
    /// switching the output type switches which configuration is read, configured and shown.
    /// </summary>
    internal sealed class Channel : HardwareChannel<IDriverOperations, IDeviceCapabilities>
    {
        #region Constructor
        public Channel(HardwareChannelConstructorParameters<IDeviceCapabilities> parameters, OutputType outputType)
            : base(parameters)
        {
            // The requested type is coerced: it is kept if the device supports it, otherwise the
            // first supported type is used; with no supported types at all, it is kept unchanged.
            OutputType = CreateOutputTypeAttribute(parameters.Capabilities, outputType);
            // Built from the already coerced value, so a new channel starts with the previous
            // output type equal to the current one and ConfigureChannel sees no type change.
            PreviousOutputType = CreateOutputTypeAttribute(parameters.Capabilities, OutputType.CurrentValue);
            // Must follow OutputType because it copies OutputType's choices and current value.
            ActiveFunction = CreateActiveFunctionAttribute();

            Source = CreateSourceAttribute(parameters.Source, UpdateBehavior.AlwaysUpdatesFromInstrument);
            // Runs before the duplicate below so PreviousSource starts from the updated source
            // rather than the raw parameter value.
            UpdateSourceAttribute();
            PreviousSource = Source.Duplicate();

            // Must be set before anything reads ActiveOutputConfiguration, which indexes this
            // dictionary by the current output type.
            ConfigurationForOutputType = CreateOutputConfigurationDictionary(parameters.Capabilities);

            // Starts in volts with an unbounded range and a NaN value until Query supplies a real
            // range and reading.
            DisplayValue = CreateDisplayValueAttribute(Units.Volts);

            Logger.LogMeasurementType(OutputType.CurrentValue);
        }

        /// <summary>
        /// Clone constructor that calls Duplicate on every attribute and on each configuration
        /// value, keeping the same output-type keys as the source channel.
        /// </summary>
        public Channel(Channel clone, IChannelCollection channelCollection)
            : base(clone, channelCollection)
        {
            OutputType = clone.OutputType.Duplicate();
            PreviousOutputType = clone.PreviousOutputType.Duplicate();
            ActiveFunction = clone.ActiveFunction.Duplicate();

            Source = clone.Source.Duplicate();
            PreviousSource = clone.PreviousSource.Duplicate();
            ConfigurationForOutputType = clone.ConfigurationForOutputType.ToDictionary(pair => pair.Key, pair => pair.Value.Duplicate());

            DisplayValue = clone.DisplayValue.Duplicate();
        }
        #endregion

        #region Attributes
        /// <summary>
        /// Its current value selects the entry of ConfigurationForOutputType used as the active
        /// configuration.
        /// </summary>
        public IEnumAttribute<OutputType> OutputType { get; }

        /// <summary>
        /// Holds one configuration for every key of FactoryForOutputType, including types the
        /// device does not support.
        /// </summary>
        public IReadOnlyDictionary<OutputType, OutputConfiguration> ConfigurationForOutputType { get; }

        /// <summary>
        /// Read-only reading whose range, value and units come from the active configuration in
        /// Query.
        /// </summary>
        public IDoubleAttribute DisplayValue { get; }

        public override IEnumAttribute<string> Source { get; protected set; }

        public override IEnumAttribute<string> ActiveFunction { get; protected set; }

        /// <summary>
        /// Baseline that ConfigureChannel compares Source against to detect a source change.
        /// </summary>
        internal IEnumAttribute<string> PreviousSource { get; }

        /// <summary>
        /// Baseline that ConfigureChannel compares OutputType against to detect an output type
        /// change.
        /// </summary>
        internal IEnumAttribute<OutputType> PreviousOutputType { get; }
        #endregion

        #region TimingConstraints
        public IAutoManageTimingConstraints TimingConstraints
        {
            get
            {
                // Constraints depend on the active configuration's test data type; only Constant
                // and SineWave have entries, so any other value makes the dictionary lookup throw.
                TestDataType testDataType = ActiveOutputConfiguration.TestDataType.CurrentValue;
                return TestDataAutoManageTimingConstraintsDictionary[testDataType];
            }
        }
        #endregion

        protected override Predicate<string> ShouldConsiderSource
        {
            // Only the source currently selected on this channel is considered.
            get { return IsCurrentSource; }
        }

        protected override bool PreventRenamesWhenPidsAreDifferent
        {
            get { return false; }
        }

        protected override bool UpdateSourceDropDownOnForceRename
        {
            get { return true; }
        }

        protected override bool AllowAutomaticSourceSwitchWhenSourceUnsupported
        {
            // Passed into UpdateSourceAttribute by ConfigureChannel, so an unsupported source is
            // not replaced automatically.
            get { return false; }
        }

        private OutputConfiguration ActiveOutputConfiguration
        {
            // Recomputed on every access, so it follows OutputType as soon as that attribute
            // changes.
            get { return ConfigurationForOutputType[OutputType.CurrentValue]; }
        }

        #region Methods

        /// <summary>
        /// Queries the device and updates the attribute values
        /// This method can only be called when the task is NOT running
        /// </summary>
        public void Query(IDriverOperations driverOperations)
        {
            // With the device missing, nothing is read and every attribute keeps its value.
            if (DevicePresence == NationalInstruments.InstrumentFramework.DevicePresence.Missing)
            {
                return;
            }

            string channelString = Alias.CurrentValue;

            // Query Enabled
            bool enabled;
            OutputType outputType;
            // Enabled and output type come back from one driver call keyed by the channel alias.
            driverOperations.QueryOutputType(channelString, out enabled, out outputType);
            // Written before the check below so a disabled channel still reports as disabled.
            Enabled.CurrentValue = enabled;

            // For a disabled channel, output type, source and display value are left as they were.
            if (!enabled)
            {
                return;
            }

            // Set before ActiveOutputConfiguration is read, so the source query and display value
            // below use the configuration matching the device's output type.
            OutputType.CurrentValue = outputType;

            string driverSourceString;
            ActiveOutputConfiguration.Query(driverOperations, channelString, out enabled, out driverSourceString);
            Source.CurrentValue = driverSourceString;

            // Query Sensor
            double units;
            double min;
            double max;
            IUnits displayUnits;
            // The active configuration supplies the reading, its minimum and maximum, and the
            // units to display it in.
            ActiveOutputConfiguration.GetDisplayValue(out units, out min, out max, out displayUnits);
            DisplayValue.UpdateRangeAndValue(min, max, units, displayUnits);
            DisplayValue.MarkAvailable();
        }

        public override IEnumerable<IViewModelAttribute> CreateConfigurationPaneViewModelAttributes(IInstrument instrument)
        {
            // Groups are added in order: default, then the active configuration, then
            // documentation.
            List<IViewModelAttribute> viewModelAttributes = new List<IViewModelAttribute>();

            IGroupViewModelAttribute defaultGroupViewModelAttribute = ViewModelAttributeFactory.CreateGroupViewModelAttribute(
                FrameworkStrings.Default, true, false, null, new HelpSource(this, "DefaultGroup"));
            defaultGroupViewModelAttribute.Children = CreateDefaultGroupViewModelAttributes(instrument, defaultGroupViewModelAttribute);
            viewModelAttributes.Add(defaultGroupViewModelAttribute);

            // A missing device gets only the default group, since the active configuration cannot
            // be shown.
            if (DevicePresence == NationalInstruments.InstrumentFramework.DevicePresence.Missing)
            {
                return viewModelAttributes;
            }

            // Titled with the active configuration's own label, so it changes when the output type
            // changes.
            IGroupViewModelAttribute activeFunctionGroupViewModelAttribute = ViewModelAttributeFactory.CreateGroupViewModelAttribute(
                ActiveOutputConfiguration.Label, false, false, null, new HelpSource(this, "ActiveOutputConfigurationGroup"));
            activeFunctionGroupViewModelAttribute.Children = ActiveOutputConfiguration.CreateViewModelAttributes(instrument, activeFunctionGroupViewModelAttribute);
            viewModelAttributes.Add(activeFunctionGroupViewModelAttribute);
            IGroupViewModelAttribute documentationGroup = ViewModelAttributeFactory.CreateGroupViewModelAttribute(
                FrameworkStrings.Documentation, false, true, null, new HelpSource(this, "DocumentationGroup"));
            documentationGroup.Children = CreateDocumentationGroupViewModelAttributes(instrument, documentationGroup);
            viewModelAttributes.Add(documentationGroup);

            return viewModelAttributes;
        }

        // Return a view model for Output Page
        public override ISelectableItemViewModel CreateSelectableItemViewModel(IInstrument instrument)
        {
            // Every attribute here is read-only and unlabeled except the plot colour; the trailing
            // nulls leave the remaining view-model slots empty.
            IStringViewModelAttribute aliasAttribute = Alias.CreateReadOnlyStringViewModelAttribute(
                instrument, null, String.Empty, StringControlType.ModelessText);

            IDoubleViewModelAttribute displayValueAttribute = DisplayValue.CreateDoubleViewModelAttribute(
                instrument, null, String.Empty, NumericTextBoxInteractionModes.AlwaysReadOnly);

            IEnumViewModelAttribute functionAttribute = OutputType.CreateReadOnlyEnumViewModelAttribute(
                instrument, null, String.Empty);

            IEnumViewModelAttribute sourceAttribute = Source.CreateReadOnlyEnumViewModelAttribute(
                instrument, null, String.Empty);

            IStringViewModelAttribute plotColorAttribute = PlotColor.CreateReadOnlyStringViewModelAttribute(instrument,
                null, FrameworkStrings.Color, StringControlType.ModelessText);

            return SelectableItemViewModelFactory.CreateSelectableItemViewModel(this, aliasAttribute, displayValueAttribute,
                functionAttribute, sourceAttribute, plotColorAttribute, null, null, null, null);
        }

        // override to return a view model for verification
        public override ITableRowViewModel CreateTableRowViewModel(IInstrument instrument)
        {
            // The name stays editable subject to CanApplyAlias but is excluded from multiselect
            // edits, as is the source below.
            IStringViewModelAttribute channelNameViewModelAttribute = Alias.CreateStringViewModelAttribute(
                instrument, null, FrameworkStrings.Name, CanApplyAlias, StringControlType.ModelessText);
            channelNameViewModelAttribute.ParticipatesInMultiselect = false;

            IDoubleViewModelAttribute displayValueViewModelAttribute = DisplayValue.CreateDoubleViewModelAttribute(instrument,
                null, String.Empty, NumericTextBoxInteractionModes.AlwaysReadOnly);
            // Live update lets the table show new readings as they arrive.
            displayValueViewModelAttribute.LiveUpdate = true;

            IEnumViewModelAttribute sourceViewModelAttribute = Source.CreateEnumViewModelAttribute(instrument, null, FrameworkStrings.Channel, EnumControlType.FullComboBox);
            sourceViewModelAttribute.ParticipatesInMultiselect = false;

            // Table columns come from CreateTableViewModelAttributes, which keeps only ShowInTable
            // entries.
            return new TableRowViewModel(this, channelNameViewModelAttribute, displayValueViewModelAttribute, sourceViewModelAttribute,
                CreateTableViewModelAttributes(instrument));
        }

        public override IEnumerable<IAttribute> GetChannelAttributesCausingLayoutChange()
        {
            List<IAttribute> attributes = new List<IAttribute>();
            // OutputType and Source are added after the active configuration's own attributes,
            // because changing either can change which configuration or device the layout shows.
            attributes.AddRange(ActiveOutputConfiguration.GetAttributesCausingLayoutChange());
            attributes.Add(OutputType);
            attributes.Add(Source);
            return attributes;
        }

        public override IAttribute GetGroupByAttributeForTable()
        {
            // Returning null means table rows are not grouped by any attribute.
            return null;
        }

        public void UpdateTimingDependentAttributes(TimingConfiguration timingConfiguration)
        {
            // The current source is passed along so the active configuration can apply
            // source-specific timing limits.
            ActiveOutputConfiguration.UpdateTimingDependentAttributes(timingConfiguration, Source.CurrentValue);
        }

        public void VerifyTimingDependentAttributes(TimingConfiguration timingConfiguration)
        {
            ActiveOutputConfiguration.VerifyTimingDependentAttributes(timingConfiguration);
        }

        public override IChannel Duplicate(IChannelCollection channelCollection)
        {
            return new Channel(this, channelCollection);
        }

        public void ReconfigureOutputParameters(IDriverOperations driverOperations)
        {
            // Sends the active configuration's test output parameters for this channel's alias to
            // the driver.
            driverOperations.ReconfigureOutputParameters(Alias.CurrentValue, ActiveOutputConfiguration.TestOutputStrategy.TestOutputParameters);
        }

        /// <summary>
        /// Copies both the choice list and value of OutputType and Source, so ConfigureChannel
        /// reports no change until one of them changes again.
        /// </summary>
        public void UpdatePreviousValues()
        {
            PreviousOutputType.UpdateSupportedEnumValueInformationPairsAndValue(OutputType.SupportedEnumValueInformationPairs, OutputType.CurrentValue);
            PreviousSource.UpdateSupportedEnumValueInformationPairsAndValue(Source.SupportedEnumValueInformationPairs, Source.CurrentValue);
        }
        #endregion

        private bool IsCurrentSource(string source)
        {
            // Returns false while Source is still unassigned.
            return Source != null && Source.CurrentValue.Equals(source);
        }

        /// <summary>
        /// This overload is used to determine which sources are suitable for the PSI auto search functionality.
        /// </summary>
        /// <returns>The sources supported by an instance of this type.</returns>
        protected override IEnumerable<string> GetSupportedSources()
        {
            // The sources offered depend on the current output type, so changing the type changes
            // the candidate list.
            return DeviceCapabilities.SourcesForOutputType(OutputType.CurrentValue);
        }

        protected override void OnDiscoveredChannelsChanged()
        {
            // The output type is refreshed first because the active-function refresh copies its
            // choices.
            UpdateOutputTypeAttribute();
            UpdateActiveFunctionAttribute();
            // Keeps PreviousSource's choices in step with Source, and its value, so the comparison
            // in ConfigureChannel still sees a source change.
            PreviousSource.UpdateSupportedEnumValueInformationPairsAndValue(Source.SupportedEnumValueInformationPairs, PreviousSource.CurrentValue);
        }

        protected override void ConfigureChannel(IDriverOperations driverOperations, SourceSearchNotificationHandler handler, IUpdateInformation updateInformation)
        {
            // A change in either output type or source since the last UpdatePreviousValues
            // triggers a device lookup for the current source.
            if (OutputType.CurrentValue != PreviousOutputType.CurrentValue ||
                Source.CurrentValue != PreviousSource.CurrentValue)
            {
                IDeviceInformation deviceInformation = driverOperations.DeviceManager.GetDeviceInformationForSource(Source.CurrentValue);
                // Updated before the presence check below, so switching to a source on an absent
                // device makes this call stop before configuring the driver.
                UpdateDevicePresence(deviceInformation.DevicePresence);
                // Keeps ActiveFunction in step with a changed output type.
                UpdateActiveFunctionAttribute();
                UpdateSourceAttribute(AllowAutomaticSourceSwitchWhenSourceUnsupported, handler);
            }
            else
            {
                UpdateSourceAttribute(AllowAutomaticSourceSwitchWhenSourceUnsupported, handler);
            }

            if (DevicePresence == NationalInstruments.InstrumentFramework.DevicePresence.Missing)
            {
                return;
            }

            // Create Channels
            string channelString = Alias.CurrentValue;
            // Enabled is passed through so the active configuration can configure a disabled
            // channel accordingly.
            bool enabled = Enabled.CurrentValue;
            string driverSourceString = Source.CurrentValue;
            // Pinout help follows the source that is about to be configured.
            UpdatePinoutHelpSourceForChannelSource(driverSourceString);

            //Configure Source and Output configurations
            ActiveOutputConfiguration.Configure(driverOperations, channelString, enabled, driverSourceString, updateInformation);

            Logger.LogMeasurementType(OutputType.CurrentValue);
        }

        protected override IEnumerable<IAttribute> CollectSynchronizedHardwareChannelAttributes()
        {
            // Both current and previous output type are synchronized, so the baseline used by
            // ConfigureChannel stays consistent across channels.
            var attributes = new List<IAttribute> { PreviousOutputType, OutputType, DisplayValue, ActiveFunction };
            // CollectSynchronizedMethod in ChannelCollectionBase only checks against active attributes, so collect all attributes from all configurations
            foreach (OutputConfiguration configuration in ConfigurationForOutputType.Values)
            {
                attributes.AddRange(configuration.CollectSynchronizedAttributes());
            }

            return attributes;
        }

        protected override void ExchangeHardwareChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The cast assumes the lexicon passed in is this module's ConfigurationLexicon and
            // throws otherwise.
            var configurationLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, configurationLexicon.OutputType, OutputType, export);
            // ActiveOutputConfiguration is read after the output type has been exchanged, so when
            // an import sets a new output type, the configuration exchanged is the one for that
            // new type.
            lexicon.ExchangeConfiguration(container, configurationLexicon.OutputConfiguration, ActiveOutputConfiguration, export);
        }

        protected override IEnumerable<string> GetAvailableSources()
        {
            // Sources on missing devices are left out of the available list.
            return GetAvailableNonMissingSources();
        }

        private static IReadOnlyDictionary<OutputType, OutputConfiguration> CreateOutputConfigurationDictionary(IDeviceCapabilities deviceCapabilities)
        {
            // One configuration is created for every factory entry regardless of what the device
            // supports.
            var functions = FactoryForOutputType.Keys.ToList();

            var configurations = new Dictionary<OutputType, OutputConfiguration>();
            foreach (OutputType outputType in functions)
            {
                OutputConfiguration configuration = FactoryForOutputType[outputType].Invoke(deviceCapabilities);
                configurations.Add(outputType, configuration);
            }
            // Wrapped read-only so the set of configurations cannot change after construction.
            return new ReadOnlyDictionary<OutputType, OutputConfiguration>(configurations);
        }

        /// <summary>
        /// Builds output-type choices for all factory types and reports the coerced selection. With
        /// only Current supported and Voltage desired, the result is Current and the Voltage entry
        /// is disabled; with no supported types (no device chosen), Voltage stays selected and both
        /// entries are disabled.
        /// </summary>
        private static IDictionary<OutputType, IEnumValueInformation> GetOutputTypeList(IDeviceCapabilities deviceCapabilities, OutputType desiredOutputType, out OutputType coercedOutputType)
        {
            List<OutputType> supportedOutputTypes = deviceCapabilities.SupportedOutputTypes.ToList();

            // Needed to support task editor where no device selected. Fallback to desired value coercion to allow Initialize to succeed
            if (supportedOutputTypes.Any() == false)
            {
                coercedOutputType = desiredOutputType;
            }
            else
            {
                coercedOutputType = supportedOutputTypes.Contains(desiredOutputType) ?
                    desiredOutputType : supportedOutputTypes.First();
            }

            List<UIInformation> availableFunctions = FactoryForOutputType.Keys.Select(oType =>
                OutputTypeConfigurationFactory.GetUIInformation(oType)).ToList();

            // Sorted using UIInformation's own ordering before the dictionary is built.
            availableFunctions.Sort();

            return availableFunctions.ToDictionary(c => c.Function, c =>
            {
                IEnumValueInformation result = new EnumValueInformation(c);
                // Unsupported types stay in the list but appear disabled, so a saved selection of
                // them can still be shown.
                result.Enabled = supportedOutputTypes.Contains(c.Function);
                return result;
            });
        }

        private IEnumAttribute<OutputType> CreateOutputTypeAttribute(IDeviceCapabilities deviceCapabilities, OutputType outputType)
        {
            OutputType coercedValue;
            var list = GetOutputTypeList(deviceCapabilities, outputType, out coercedValue);
            // The output type is read-only in monitor mode and always updated from the instrument.
            return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.AlwaysUpdatesFromInstrument,
                new HelpSource(this, "OutputType"), list, coercedValue);
        }

        private IDoubleAttribute CreateDisplayValueAttribute(Units units)
        {
            // Always read-only, updated at the end of a finite run, unbounded, and NaN until a
            // value is set.
            return AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.UpdatesAtEndOfFinite, new HelpSource(this, "DisplayValue"), UnitsFactory.CreateMetricUnits(units),
                Double.NegativeInfinity, Double.PositiveInfinity, Double.NaN);
        }

        private void UpdateOutputTypeAttribute()
        {
            OutputType coercedValue;
            OutputType formerValue = OutputType.CurrentValue;
            var list = GetOutputTypeList(DeviceCapabilities, OutputType.CurrentValue, out coercedValue);
            // Keeps the former value, not the coerced one, so a selection the device no longer
            // supports stays selected and shows as disabled.
            OutputType.UpdateSupportedEnumValueInformationPairsAndValue(list, formerValue);
        }

        private IEnumAttribute<string> CreateActiveFunctionAttribute()
        {
            // Keys are the output type names as strings, and each value is the same
            // IEnumValueInformation object used by OutputType, so the Enabled flags match.
            Dictionary<string, IEnumValueInformation> attributes = OutputType.SupportedEnumValueInformationPairs.ToDictionary(c => c.Key.ToString(), c => c.Value);
            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.UpdatesAtEndOfFinite, new HelpSource(this, "ActiveFunction"),
                attributes, OutputType.CurrentValue.ToString());
        }

        private void UpdateActiveFunctionAttribute()
        {
            Dictionary<string, IEnumValueInformation> attributes = OutputType.SupportedEnumValueInformationPairs.ToDictionary(c => c.Key.ToString(), c => c.Value);
            // Keeps ActiveFunction's choices and value in step with OutputType.
            ActiveFunction.UpdateSupportedEnumValueInformationPairsAndValue(attributes, OutputType.CurrentValue.ToString());
        }

        private IEnumerable<IViewModelAttribute> CreateDefaultGroupViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            IStringViewModelAttribute channelAliasViewModelAttribute = Alias.CreateStringViewModelAttribute(instrument,
                parent, FrameworkStrings.Name, CanApplyAlias, StringControlType.ModelessText);
            // Alias and source are per-channel, so they are excluded from multiselect edits.
            channelAliasViewModelAttribute.ParticipatesInMultiselect = false;

            IEnumViewModelAttribute outputTypeViewModelAttribute =
                OutputType.CreateEnumViewModelAttribute(instrument, parent, Strings.OutputType, EnumControlType.Default);

            IEnumViewModelAttribute sourceViewModelAttribute = Source.CreateEnumViewModelAttribute(instrument,
                parent, FrameworkStrings.Channel, EnumControlType.Default);
            sourceViewModelAttribute.ParticipatesInMultiselect = false;

            IStringViewModelAttribute deviceModelNameViewModelAttribute =
                DeviceModelName.CreateReadOnlyStringViewModelAttribute(instrument, parent, FrameworkStrings.DeviceModelName, StringControlType.ModelessText);

            IStringViewModelAttribute accessoryModelNameViewModelAttribute =
                AccessoryModelName.CreateReadOnlyStringViewModelAttribute(instrument, parent, FrameworkStrings.AccessoryModelName, StringControlType.ModelessText);

            // This order fixes the order of the fields in the default group.
            return new List<IViewModelAttribute>
            {
                channelAliasViewModelAttribute,
                outputTypeViewModelAttribute,
                sourceViewModelAttribute,
                deviceModelNameViewModelAttribute,
                accessoryModelNameViewModelAttribute,
            };
        }

        private IEnumerable<IViewModelAttribute> CreateTableViewModelAttributes(IInstrument instrument)
        {
            // Unlike the configuration pane, the table has no documentation group, and each group
            // keeps only ShowInTable children.
            List<IViewModelAttribute> tableGroupViewModelAttribute = new List<IViewModelAttribute>();
            IGroupViewModelAttribute defaultGroupViewModelAttribute = ViewModelAttributeFactory.CreateGroupViewModelAttribute(
                FrameworkStrings.Default, true, false, null, new HelpSource(this, "DefaultGroup"));
            defaultGroupViewModelAttribute.Children = CreateDefaultGroupViewModelAttributes(
                instrument, defaultGroupViewModelAttribute).Where(a => a.ShowInTable).ToList();
            tableGroupViewModelAttribute.Add(defaultGroupViewModelAttribute);

            // A missing device shows only the default group in the table.
            if (DevicePresence == NationalInstruments.InstrumentFramework.DevicePresence.Missing)
            {
                return tableGroupViewModelAttribute;
            }

            IGroupViewModelAttribute activeFunctionGroupViewModelAttribute = ViewModelAttributeFactory.CreateGroupViewModelAttribute(
                ActiveOutputConfiguration.Label, false, false, null, new HelpSource(this, "ActiveOutputConfigurationGroup"));
            activeFunctionGroupViewModelAttribute.Children = ActiveOutputConfiguration.CreateViewModelAttributes(
                instrument, activeFunctionGroupViewModelAttribute).Where(a => a.ShowInTable).ToList();
            tableGroupViewModelAttribute.Add(activeFunctionGroupViewModelAttribute);

            return tableGroupViewModelAttribute;
        }

        #region Nested Classes
        /// <summary>
        /// Each factory takes the device capabilities and returns a new configuration for one
        /// output type.
        /// </summary>
        private delegate OutputConfiguration CreateOutputConfigurationDelegate(IDeviceCapabilities deviceCapabilities);

        /// <summary>
        /// Its keys define the full set of output types: the configuration dictionary, the
        /// output-type choices and the active-function choices are all built from them.
        /// </summary>
        private static readonly IDictionary<OutputType, CreateOutputConfigurationDelegate> FactoryForOutputType = new Dictionary<OutputType, CreateOutputConfigurationDelegate> {
            { AnalogOutput.OutputType.Voltage, OutputTypeConfigurationFactory.CreateVoltageConfiguration },
            { AnalogOutput.OutputType.Current, OutputTypeConfigurationFactory.CreateCurrentConfiguration},
        };

        /// <summary>
        /// Shared by every channel, indexed by the active configuration's test data type in
        /// TimingConstraints.
        /// </summary>
        private static readonly IReadOnlyDictionary<TestDataType, IAutoManageTimingConstraints> TestDataAutoManageTimingConstraintsDictionary = new Dictionary<TestDataType, IAutoManageTimingConstraints> {
            { TestDataType.Constant, new AutoManageTimingConstraints(TestDataType.Constant) },
            { TestDataType.SineWave, new AutoManageTimingConstraints(TestDataType.SineWave) },
        };

        #endregion
    }
}
