/*
 * Holds the analog output instrument's model: its Output channels, a timing configuration limited
 * to immediate timing, and one composite view of all analog output device capabilities that the
 * channels and the timing share. Channels are built from specifications whose function string is
 * parsed into an output type. Adding or removing channels refreshes device presence. Configuration
 * exchange, synchronized attributes, layout-change attributes and configuration pane attributes
 * each draw on the timing configuration, and exchange also covers the channels.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.InstrumentFramework.Timing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Internal
{
    internal sealed class InstrumentMemento : BaseInstrumentMemento
    {
        public const OutputType DefaultOutputType = OutputType.Voltage;

        /// <summary>
        /// The format has a single placeholder and is used for channel names, while the localized
        /// resource format is used for aliases.
        /// </summary>
        private const string UnlocalizedChannelNameFormat = "Output {0}"; // do not localize
        private readonly CompositeDeviceCapabilities compositeDeviceCapabilities;

        public InstrumentMemento(IDeviceManager deviceManager, IChannelQueueManager channelQueueManager, IInstrumentNotificationCollection notificationCollection, IDriverAttributeFactory driverAttributeFactory, INameValidator nameValidator, ICeipLogger logger)
            : base(
                Resources.Strings.AnalogOutput,
                monitorMode: MonitorMode.Triggered,
                channelQueueManager: channelQueueManager,
                displaySettings: new EmptyDisplaySettings(),
                driverAttributeFactory: driverAttributeFactory,
                nameValidator: nameValidator, 
                logger: logger
                )
        {
            // The capabilities are created before the timing configuration because it needs them.
            // CreateChannel passes the same instance to every channel, so timing and channels see
            // the same merged device view.
            this.compositeDeviceCapabilities = new CompositeDeviceCapabilities(deviceManager);
            this.Timing = new TimingConfiguration(notificationCollection, compositeDeviceCapabilities, Direction.Output, new List<TimingMode>() { TimingMode.Immediate });
        }

        public TimingConfiguration Timing { get; }

        public override bool CanAddChannel
        {
            get
            {
                // A channel can be added only while at least one source passes the availability
                // filter in CompositeDeviceCapabilities.Sources; with no available devices this is
                // false.
                if (this.compositeDeviceCapabilities.Sources.Any())
                {
                    return true;
                }

                return false;
            }
        }

        public override bool CanRemoveChannel => true;

        public override bool CanEnableDisableChannel => true;

        public override string ChannelType => Strings.Output;

        public override int PreferredNumberOfChannels
        {
            get
            {
                // Int32.MaxValue places no practical limit on the preferred number of channels.
                return Int32.MaxValue;
            }
        }

        public IEnumerable<Channel> Channels => AttributeSources.OfType<Channel>();

        protected override IDeviceDiscoveryNotificationFilter FilterForDeviceEvents
        {
            get
            {
                // Every discovery event passes the filter. Events whose devices
                // IsDeviceNamePresentInChannelCollection reports get UpdatePrevious, and all
                // others get UpdateAll.
                return new DeviceDiscoveryNotificationFilter(
                    new ShouldNotifyDelegate(deviceNames => true),
                    new GetUpdateBehaviorDelegate(
                        devicesInvolvedInDiscoveryEvent =>
                            IsDeviceNamePresentInChannelCollection(devicesInvolvedInDiscoveryEvent)
                                ? UpdateBehavior.UpdatePrevious
                                : UpdateBehavior.UpdateAll
                        )
                    );
            }
        }

        protected override string ChannelNameFormat => UnlocalizedChannelNameFormat;

        protected override string ChannelAliasFormat => Resources.Strings.ChannelNameFormat;

        /// <summary>
        /// The hardware channels are the objects that receive device discovery notifications.
        /// </summary>
        protected override IEnumerable<IDeviceDiscoveryObserver> DeviceDiscoveryObservers => HardwareChannels;

        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            List<IAttribute> attributes = new List<IAttribute>();
            attributes.AddRange(this.Timing.GetAttributesCausingLayoutChange());
            attributes.AddRange(DisplaySettings.GetAttributesCausingLayoutChange());
            return attributes;
        }

        public override void OnChannelsAdded(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation)
        {
            // update device present / missing state
            UpdateDevicePresenceForChannels(deviceListInformation);
        }

        public override void OnChannelsRemoved(IEnumerable<IChannel> channelList, DeviceListInformation deviceListInformation)
        {
            // update device present / missing state
            UpdateDevicePresenceForChannels(deviceListInformation);
        }

        protected override IEnumerable<IViewModelAttribute> CreateMementoConfigurationPaneViewModelAttributesForDocument(IInstrument instrument)
        {
            var attributes = new List<IViewModelAttribute>();

            attributes.AddRange(Timing.CreateConfigurationPaneViewModelAttributesForDocument(instrument));

            return attributes;
        }

        protected override void ExchangeMementoConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The cast assumes the lexicon is this instrument's ConfigurationLexicon, which
            // Instrument.CreateConfigurationLexicon supplies; channels are exchanged before
            // timing.
            var analogOutputLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration<Channel>(container, lexicon.Channels, Channels.ToList(), export, ChannelQueueManager);
            lexicon.ExchangeConfiguration(container, analogOutputLexicon.Timing, Timing, export);
        }

        protected override IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            var attributes = new List<IAttribute>();

            attributes.AddRange(Timing.CollectSynchronizedAttributes());

            return attributes;
        }

        protected override IChannel CreateChannel(string name, string alias, int channelIndex, IChannelCollection channelCollection, IChannelSpecification specification)
        {
            OutputType outputType;
            // A specification without a function falls back to Voltage. Parsing ignores case, so
            // "voltage" is accepted, while an unrecognized name such as "foo" throws an
            // ArgumentException that names the function and the instrument.
            if (specification.Function == null)
            {
                // This could indicate an older version of CEIP ... default the function for backward compatibility
                outputType = DefaultOutputType;
            }
            else if (!Enum.TryParse(specification.Function, true, out outputType))
            {
                throw new ArgumentException(String.Format(NationalInstruments.InstrumentFramework.Resources.Strings.FunctionNotValid, specification.Function, Resources.Strings.AnalogOutput));
            }

            // Each channel gets the shared composite capabilities rather than a single device's,
            // so it can look up whichever device owns its source.
            var channelConstructorParameters = new HardwareChannelConstructorParameters<IDeviceCapabilities>(
                name,
                alias,
                specification.Source,
                channelIndex,
                channelCollection,
                NameValidator,
                specification.ProductIdentifier,
                specification.DeviceConnectionMode,
                specification.DevicePresence,
                compositeDeviceCapabilities,
                Logger
                );

            return new Channel(channelConstructorParameters, outputType);
        }

        protected override void UpdateAttributeAccessInternal(bool initialize)
        {
        }
    }
}
