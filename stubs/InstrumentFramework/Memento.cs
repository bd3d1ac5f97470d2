// Stands in for the host application's framework: the memento that holds an instrument's channels,
// the hardware channel base and what the host hands to them.
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.InstrumentFramework.Styles;
using NationalInstruments.PlatformFramework;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public abstract class BaseInstrumentMemento : IChannelCollection
    {
        private readonly List<IChannel> channels = new List<IChannel>();
        private DeviceListInformation deviceListInformation;

        protected BaseInstrumentMemento(string name, MonitorMode monitorMode, IChannelQueueManager channelQueueManager, IDisplaySettings displaySettings, IDriverAttributeFactory driverAttributeFactory, INameValidator nameValidator, ICeipLogger logger)
        {
            Name = name;
            MonitorMode = monitorMode;
            ChannelQueueManager = channelQueueManager;
            DisplaySettings = displaySettings;
            DriverAttributeFactory = driverAttributeFactory;
            NameValidator = nameValidator;
            Logger = logger;
        }

        public string Name { get; }

        public MonitorMode MonitorMode { get; }

        public IDisplaySettings DisplaySettings { get; }

        public IEnumerable<IHardwareChannel> HardwareChannels => channels.OfType<IHardwareChannel>();

        public abstract bool CanAddChannel { get; }

        public abstract bool CanRemoveChannel { get; }

        public abstract bool CanEnableDisableChannel { get; }

        public abstract string ChannelType { get; }

        public abstract int PreferredNumberOfChannels { get; }

        protected IEnumerable<IChannel> AttributeSources => channels;

        protected IChannelQueueManager ChannelQueueManager { get; }

        protected IDriverAttributeFactory DriverAttributeFactory { get; }

        protected INameValidator NameValidator { get; }

        protected ICeipLogger Logger { get; }

        protected abstract IDeviceDiscoveryNotificationFilter FilterForDeviceEvents { get; }

        protected abstract string ChannelNameFormat { get; }

        protected abstract string ChannelAliasFormat { get; }

        protected abstract IEnumerable<IDeviceDiscoveryObserver> DeviceDiscoveryObservers { get; }

        public abstract void OnChannelsAdded(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation);

        public abstract void OnChannelsRemoved(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation);

        /// <summary>
        /// Names the next channel from the formats, and adds the channel the instrument makes for it.
        /// </summary>
        public IChannel AddChannel(IChannelSpecification specification)
        {
            int number = channels.Count + 1;
            IChannel channel = CreateChannel(string.Format(ChannelNameFormat, number), string.Format(ChannelAliasFormat, number), channels.Count, this, specification);
            channels.Add(channel);
            return channel;
        }

        public IEnumerable<IViewModelAttribute> CreateConfigurationPaneViewModelAttributesForDocument(IInstrument instrument)
        {
            return CreateMementoConfigurationPaneViewModelAttributesForDocument(instrument);
        }

        /// <summary>
        /// Saves into, or loads from, the object under the lexicon's instrument category.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            string category = ((BaseConfigurationLexicon)lexicon).InstrumentCategory;
            if (export)
            {
                container[category] = new JObject();
            }

            ExchangeMementoConfiguration(lexicon, (JContainer)container[category], export);
        }

        protected abstract IEnumerable<IViewModelAttribute> CreateMementoConfigurationPaneViewModelAttributesForDocument(IInstrument instrument);

        protected abstract void ExchangeMementoConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);

        protected abstract IEnumerable<IAttribute> CollectSynchronizedAttributes();

        protected abstract IChannel CreateChannel(string name, string alias, int channelIndex, IChannelCollection channelCollection, IChannelSpecification specification);

        protected abstract void UpdateAttributeAccessInternal(bool initialize);

        protected void UpdateDevicePresenceForChannels(DeviceListInformation deviceListInformation)
        {
            this.deviceListInformation = deviceListInformation;
            foreach (IHardwareChannel channel in HardwareChannels)
            {
                IDeviceInformation device = deviceListInformation.DeviceManager.GetDeviceInformationForSource(channel.Source.CurrentValue);
                channel.UpdateDevicePresence(device?.DevicePresence ?? DevicePresence.Missing);
                if (device != null)
                {
                    deviceListInformation.DeviceNames.Add(device.Name);
                }
            }
        }

        protected bool IsDeviceNamePresentInChannelCollection(IEnumerable<string> deviceNames)
        {
            return deviceListInformation != null && deviceNames.Any(deviceListInformation.DeviceNames.Contains);
        }
    }

    public sealed class DeviceListInformation
    {
        public DeviceListInformation(IDeviceManager deviceManager)
        {
            DeviceManager = deviceManager;
        }

        public IDeviceManager DeviceManager { get; }

        public ISet<string> DeviceNames { get; } = new HashSet<string>();
    }

    public interface IChannelCollection
    {
    }

    /// <summary>
    /// Makes the channels that a loaded task names.
    /// </summary>
    public interface IChannelQueueManager
    {
        IChannel AddChannel(string function, string source);
    }

    public interface IDisplaySettings
    {
        IEnumerable<IAttribute> GetAttributesCausingLayoutChange();
    }

    public sealed class EmptyDisplaySettings : IDisplaySettings
    {
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange() => Enumerable.Empty<IAttribute>();
    }

    public delegate bool ShouldNotifyDelegate(IEnumerable<string> deviceNames);

    public delegate UpdateBehavior GetUpdateBehaviorDelegate(IEnumerable<string> devicesInvolvedInDiscoveryEvent);

    public interface IDeviceDiscoveryNotificationFilter
    {
    }

    public sealed class DeviceDiscoveryNotificationFilter : IDeviceDiscoveryNotificationFilter
    {
        public DeviceDiscoveryNotificationFilter(ShouldNotifyDelegate shouldNotify, GetUpdateBehaviorDelegate getUpdateBehavior)
        {
            ShouldNotify = shouldNotify;
            GetUpdateBehavior = getUpdateBehavior;
        }

        public ShouldNotifyDelegate ShouldNotify { get; }

        public GetUpdateBehaviorDelegate GetUpdateBehavior { get; }
    }

    public interface IDeviceDiscoveryObserver
    {
    }

    public interface INameValidator
    {
        bool IsValidName(string name);
    }

    public enum DevicePresence
    {
        Present,
        Missing,
    }

    public enum DeviceConnectionMode
    {
        Local,
    }

    public interface IChannelSpecification
    {
        string Function { get; }

        string Source { get; }

        string ProductIdentifier { get; }

        DeviceConnectionMode DeviceConnectionMode { get; }

        DevicePresence DevicePresence { get; }
    }

    public sealed class ChannelSpecification : IChannelSpecification
    {
        public ChannelSpecification(string function, string source, IDeviceInformation device)
        {
            Function = function;
            Source = source;
            ProductIdentifier = device?.ProductIdentifier;
            DeviceConnectionMode = device?.DeviceConnectionMode ?? DeviceConnectionMode.Local;
            DevicePresence = device?.DevicePresence ?? DevicePresence.Missing;
        }

        public string Function { get; }

        public string Source { get; }

        public string ProductIdentifier { get; }

        public DeviceConnectionMode DeviceConnectionMode { get; }

        public DevicePresence DevicePresence { get; }
    }

    public sealed class HardwareChannelConstructorParameters<TDeviceCapabilities>
    {
        public HardwareChannelConstructorParameters(string name, string alias, string source, int channelIndex, IChannelCollection channelCollection, INameValidator nameValidator, string productIdentifier, DeviceConnectionMode deviceConnectionMode, DevicePresence devicePresence, TDeviceCapabilities capabilities, ICeipLogger logger)
        {
            Name = name;
            Alias = alias;
            Source = source;
            ChannelIndex = channelIndex;
            ChannelCollection = channelCollection;
            NameValidator = nameValidator;
            ProductIdentifier = productIdentifier;
            DeviceConnectionMode = deviceConnectionMode;
            DevicePresence = devicePresence;
            Capabilities = capabilities;
            Logger = logger;
        }

        public string Name { get; }

        public string Alias { get; }

        public string Source { get; }

        public int ChannelIndex { get; }

        public IChannelCollection ChannelCollection { get; }

        public INameValidator NameValidator { get; }

        public string ProductIdentifier { get; }

        public DeviceConnectionMode DeviceConnectionMode { get; }

        public DevicePresence DevicePresence { get; }

        public TDeviceCapabilities Capabilities { get; }

        public ICeipLogger Logger { get; }
    }

    public interface IChannel : IConfigurationExchange
    {
        IStringAttribute Alias { get; }

        IEnumAttribute<string> Source { get; }

        IAttribute<bool> Enabled { get; }

        IEnumerable<IViewModelAttribute> CreateConfigurationPaneViewModelAttributes(IInstrument instrument);

        ISelectableItemViewModel CreateSelectableItemViewModel(IInstrument instrument);

        ITableRowViewModel CreateTableRowViewModel(IInstrument instrument);
    }

    public interface IHardwareChannel : IChannel, IDeviceDiscoveryObserver
    {
        DevicePresence DevicePresence { get; }

        string LatchedPreviousSource { get; }

        string LatchedCurrentSource { get; }

        void UpdateDevicePresence(DevicePresence devicePresence);

        bool IsSourceChangeLatched();

        void UnlatchSourceChange();
    }

    public delegate void SourceSearchNotificationHandler(string previousSource, string newSource);

    public abstract class HardwareChannel<TDriverOperations, TDeviceCapabilities> : IHardwareChannel
        where TDeviceCapabilities : IDeviceCapabilities
    {
        private bool sourceChangeLatched;
        private HelpSource pinoutHelpSource;

        protected HardwareChannel(HardwareChannelConstructorParameters<TDeviceCapabilities> parameters)
        {
            Name = parameters.Name;
            NameValidator = parameters.NameValidator;
            DeviceCapabilities = parameters.Capabilities;
            DevicePresence = parameters.DevicePresence;
            Logger = parameters.Logger;
            Alias = new StringAttribute(parameters.Alias, AttributeAccessBehavior.AlwaysReadWrite);
            Enabled = new ValueAttribute<bool>(true, AttributeAccessBehavior.AlwaysReadWrite);
            PlotColor = new StringAttribute(PlotColors.ForIndex(parameters.ChannelIndex), AttributeAccessBehavior.AlwaysReadWrite);
            DeviceModelName = new StringAttribute(parameters.ProductIdentifier, AttributeAccessBehavior.AlwaysReadOnly);
            AccessoryModelName = new StringAttribute(string.Empty, AttributeAccessBehavior.AlwaysReadOnly);
        }

        protected HardwareChannel(HardwareChannel<TDriverOperations, TDeviceCapabilities> clone, IChannelCollection channelCollection)
        {
            Name = clone.Name;
            NameValidator = clone.NameValidator;
            DeviceCapabilities = clone.DeviceCapabilities;
            DevicePresence = clone.DevicePresence;
            Logger = clone.Logger;
            Alias = clone.Alias.Duplicate();
            Enabled = new ValueAttribute<bool>(clone.Enabled.CurrentValue, AttributeAccessBehavior.AlwaysReadWrite);
            PlotColor = clone.PlotColor.Duplicate();
            DeviceModelName = clone.DeviceModelName.Duplicate();
            AccessoryModelName = clone.AccessoryModelName.Duplicate();
        }

        public string Name { get; }

        public IStringAttribute Alias { get; }

        public IAttribute<bool> Enabled { get; }

        public IStringAttribute PlotColor { get; }

        public IStringAttribute DeviceModelName { get; }

        public IStringAttribute AccessoryModelName { get; }

        public abstract IEnumAttribute<string> Source { get; protected set; }

        public abstract IEnumAttribute<string> ActiveFunction { get; protected set; }

        public DevicePresence DevicePresence { get; private set; }

        public string LatchedPreviousSource { get; private set; }

        public string LatchedCurrentSource { get; private set; }

        protected TDeviceCapabilities DeviceCapabilities { get; }

        protected ICeipLogger Logger { get; }

        protected INameValidator NameValidator { get; }

        protected abstract Predicate<string> ShouldConsiderSource { get; }

        protected abstract bool PreventRenamesWhenPidsAreDifferent { get; }

        protected abstract bool UpdateSourceDropDownOnForceRename { get; }

        protected abstract bool AllowAutomaticSourceSwitchWhenSourceUnsupported { get; }

        public abstract IEnumerable<IViewModelAttribute> CreateConfigurationPaneViewModelAttributes(IInstrument instrument);

        public abstract ISelectableItemViewModel CreateSelectableItemViewModel(IInstrument instrument);

        public abstract ITableRowViewModel CreateTableRowViewModel(IInstrument instrument);

        public abstract IEnumerable<IAttribute> GetChannelAttributesCausingLayoutChange();

        public abstract IAttribute GetGroupByAttributeForTable();

        public abstract IChannel Duplicate(IChannelCollection channelCollection);

        public void Configure(TDriverOperations driverOperations, IUpdateInformation updateInformation)
        {
            ConfigureChannel(driverOperations, null, updateInformation);
        }

        /// <summary>
        /// Saves or loads the channel's name, source, state and function, then what the channel adds.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            var keys = (BaseConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, keys.Alias, Alias, export);
            lexicon.ExchangeConfiguration(container, keys.Source, Source, export);
            lexicon.ExchangeConfiguration(container, keys.Enabled, Enabled, export);
            lexicon.ExchangeConfiguration(container, keys.Function, ActiveFunction, export);
            ExchangeHardwareChannelConfiguration(lexicon, container, export);
        }

        public void UpdateDevicePresence(DevicePresence devicePresence)
        {
            DevicePresence = devicePresence;
        }

        public void LatchSourceChange(string previousSource, string currentSource)
        {
            LatchedPreviousSource = previousSource;
            LatchedCurrentSource = currentSource;
            sourceChangeLatched = previousSource != currentSource;
        }

        public bool IsSourceChangeLatched() => sourceChangeLatched;

        public void UnlatchSourceChange()
        {
            sourceChangeLatched = false;
        }

        protected abstract IEnumerable<string> GetSupportedSources();

        protected abstract IEnumerable<string> GetAvailableSources();

        protected abstract void OnDiscoveredChannelsChanged();

        protected abstract void ConfigureChannel(TDriverOperations driverOperations, SourceSearchNotificationHandler handler, IUpdateInformation updateInformation);

        protected abstract IEnumerable<IAttribute> CollectSynchronizedHardwareChannelAttributes();

        protected abstract void ExchangeHardwareChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);

        protected IEnumerable<string> GetAvailableNonMissingSources() => DeviceCapabilities.Sources;

        protected bool CanApplyAlias(string alias) => NameValidator.IsValidName(alias);

        protected IEnumAttribute<string> CreateSourceAttribute(string source, UpdateBehavior updateBehavior)
        {
            return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.AlwaysReadWrite, updateBehavior, new HelpSource(this, "Source"),
                new Dictionary<string, IEnumValueInformation> { { source, new EnumValueInformation(source) } }, source);
        }

        protected void UpdateSourceAttribute()
        {
            UpdateSourceAttribute(AllowAutomaticSourceSwitchWhenSourceUnsupported, null);
        }

        /// <summary>
        /// Offers the available sources and the current one, enabling those the channel supports. An
        /// unsupported current source moves to the first supported one only where switching is allowed.
        /// </summary>
        protected void UpdateSourceAttribute(bool allowAutomaticSourceSwitch, SourceSearchNotificationHandler handler)
        {
            var supported = GetSupportedSources().ToList();
            string source = Source.CurrentValue;
            if (allowAutomaticSourceSwitch && !supported.Contains(source) && supported.Any())
            {
                source = supported[0];
                handler?.Invoke(Source.CurrentValue, source);
            }

            var pairs = GetAvailableSources().Union(new[] { Source.CurrentValue }).ToDictionary(
                s => s, s => (IEnumValueInformation)new EnumValueInformation(s) { Enabled = supported.Contains(s) });
            Source.UpdateSupportedEnumValueInformationPairsAndValue(pairs, source);
        }

        protected void UpdatePinoutHelpSourceForChannelSource(string source)
        {
            pinoutHelpSource = new HelpSource(this, source);
        }

        protected IEnumerable<IViewModelAttribute> CreateDocumentationGroupViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent)
        {
            return new ViewModelAttribute(DeviceModelName, instrument, parent, Strings.Pinout, true, StringControlType.ModelessText) { Help = pinoutHelpSource }.ToEnumerable();
        }
    }

    public static class InstrumentMementoUtility
    {
        public static void ThrowIfAnyChannelsAreMissing(BaseInstrumentMemento memento)
        {
            var missing = memento.HardwareChannels.Where(channel => channel.DevicePresence == DevicePresence.Missing).Select(channel => channel.Alias.CurrentValue).ToList();
            if (missing.Any())
            {
                throw new InstrumentFrameworkException(string.Format(Strings.ChannelsMissingError, string.Join(", ", missing)));
            }
        }

        /// <summary>
        /// Runs the action on every item, and throws the first failure only after the last item.
        /// </summary>
        public static void ForeachWithDeferredThrow<T>(IEnumerable<T> items, Action<T> action)
        {
            Exception first = null;
            foreach (T item in items)
            {
                try
                {
                    action(item);
                }
                catch (Exception e)
                {
                    first = first ?? e;
                }
            }

            if (first != null)
            {
                throw first;
            }
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Styles
{
    public static class PlotColors
    {
        private static readonly string[] Palette = { "#1F77B4", "#FF7F0E", "#2CA02C", "#D62728", "#9467BD", "#8C564B" };

        public static string ForIndex(int index) => Palette[index % Palette.Length];
    }
}
