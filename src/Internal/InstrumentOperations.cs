using NationalInstruments.InstrumentFramework.Timing;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Internal
{
    /// <summary>
    /// Drives the analog output hardware: writes channel and timing settings, starts and stops
    /// output, and polls status.
    /// </summary>
    internal sealed class InstrumentOperations : BaseInstrumentOperations<InstrumentMemento, IDriverOperations>, IPollingInstrumentOperations<InstrumentMemento, IDriverOperations>, ITriggeredInstrumentOperations<InstrumentMemento, IDriverOperations>
    {
        public InstrumentOperations(IDriverFactory driverFactory, IDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection) : base(driverFactory, driverOperations, notificationCollection)
        {
        }

        public override IDataStore DataStore
        {
            get
            {
                throw new System.NotImplementedException();
            }
            set
            {
                throw new System.NotImplementedException();
            }
        }

        public double GetPollInterval(InstrumentMemento instrumentMemento)
        {
            // Only enabled channels take part in the poll interval.
            var enabledChannels = instrumentMemento.Channels.Where(channel => channel.Enabled.CurrentValue);

            return instrumentMemento.Timing.GetPollInterval(enabledChannels);
        }

        public override void Start(InstrumentMemento instrumentMemento)
        {
            // Missing channels are rejected before anything reaches the driver.
            InstrumentMementoUtility.ThrowIfAnyChannelsAreMissing(instrumentMemento);

            // since unsupported types behave like missing channels, let's just check now
            ThrowIfAnyChannelDoesNotSupportOutputType(instrumentMemento);

            // Write sample count
            DriverOperations.Write(instrumentMemento.Timing.ActiveSampleCount);

            DriverOperations.Start();
        }

        public override void QueryConfiguration(InstrumentMemento instrumentMemento)
        {
            // Nothing is queried until the configuration has been validated, so the driver is
            // never read in an unvalidated state.
            if (!Validated)
            {
                return;
            }

            // Query generic parameters for each channel
            foreach (Channel channel in instrumentMemento.Channels)
            {
                channel.Query(DriverOperations);
            }

            // Timing is queried only when at least one channel is enabled.
            if (instrumentMemento.Channels.Where(channel => channel.Enabled.CurrentValue).Any())
            {
                instrumentMemento.Timing.Query();
            }

            // Now tell each channel to update its dependent attribute
            foreach (Channel channel in instrumentMemento.Channels)
            {
                // Each channel reads timing after timing itself was queried, so dependent values
                // reflect the driver.
                channel.UpdateTimingDependentAttributes(instrumentMemento.Timing);

                // Query mode dependent properties for each channel
                channel.ReconfigureOutputParameters(DriverOperations);
            }
        }

        public override void UpdateConfiguration(InstrumentMemento instrumentMemento, IUpdateInformation updateInformation)
        {
            var allEnabledChannels = instrumentMemento.Channels.Where(channel => channel.Enabled.CurrentValue);
            // Enabled and present channels drive timing; all enabled channels, missing ones too,
            // supply timing constraints.
            var sortedChannels = GetEnabledAndPresentChannelsFromMemento(instrumentMemento);
            var autoManagedTimingConstraints = allEnabledChannels.Select(channel => channel.TimingConstraints);
            instrumentMemento.Timing.UpdateChannelDependentAttributes(DriverOperations, sortedChannels, autoManagedTimingConstraints);
            
            // A failing channel does not stop the rest from being configured; the error is thrown
            // after the loop.
            InstrumentMementoUtility.ForeachWithDeferredThrow(DetermineChannelsToConfigure<Channel, IDeviceCapabilities>(instrumentMemento, updateInformation), channel =>
                                  {
                                      channel.Configure(DriverOperations, updateInformation);
                                  });

            DriverOperations.PerformDeviceSpeicifTasks();
            
            // Timing is configured after all channels so it sees their final settings on the
            // driver.
            instrumentMemento.Timing.Configure(DriverOperations, sortedChannels, GetPollInterval(instrumentMemento), autoManagedTimingConstraints);

            // If any channel's device is missing, the timing query is skipped because the driver
            // cannot report values for it.
            if (instrumentMemento.Channels.All(channel => channel.DevicePresence != DevicePresence.Missing))
            {
                // Before updating dependent attributes, we must poll attributes which were auto configured
                instrumentMemento.Timing.Query();
            }

            foreach (Channel channel in instrumentMemento.Channels)
            {
                if (channel.DevicePresence != DevicePresence.Missing)
                {
                    channel.UpdateTimingDependentAttributes(instrumentMemento.Timing);
                    channel.VerifyTimingDependentAttributes(instrumentMemento.Timing);
                }
            }

            //NOTE: Any running transactions within a driver will be aborted if they are currently running.
            //This is so that when user's press the config dialog's OK button, any configuration change
            //that the user made is visible even if a transaction was underway.

            //NOTE: It is important that UpdatePreviousValue is called after all channel attributes were confirmed
            //successfully set on the driver because it replaces the previous values with the current values for the
            //user. For example: currently on the driver we have a sample rate of 1000 Hz and the user changes the sample
            //rate to 900 Hz. Lets say that channel configuration works but either timing verification or query fails.
            //A 900 Hz sample rate is still on the driver. However we must remain as transactional as possible so lets
            //update the modified console with a 900 Hz sample rate since thats still whats on the driver.
            foreach (Channel channel in instrumentMemento.Channels)
            {
                // The source change is latched here and applied to the device list in
                // OnNotifyUpdateConfiguration.
                channel.LatchSourceChange(channel.PreviousSource.CurrentValue, channel.Source.CurrentValue);
                channel.UpdatePreviousValues();
            }

            // Throws only after previous values were updated, so the stored state matches what is
            // on the driver.
            InstrumentMementoUtility.ThrowIfAnyChannelsAreMissing(instrumentMemento);
        }

        public override void UpdateImmediateAttributes(InstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
            // no immediate attributes on Analog Output
        }

        public void Execute(InstrumentMemento instrumentMemento)
        {
            // Each trigger asks the driver for status; output values themselves are not read.
            DriverOperations.Status();
        }

        public void Cancel()
        {
            DriverOperations.Abort();
        }

        public override bool ShouldClearConfiguration(IUpdateInformation updateInformation)
        {
            // Removing channels or any update other than one using the saved run state clears the
            // configuration.
            bool areChannelsRemoved = updateInformation.RemovedChannels.Any();
            bool isHardwareConfigChange = updateInformation.UpdateBehaviorFlags != UpdateBehavior.UpdateWithSavedRunState;
            return areChannelsRemoved || isHardwareConfigChange;
        }

        private void ThrowIfAnyChannelDoesNotSupportOutputType(InstrumentMemento instrumentMemento)
        {
            foreach (Channel channel in instrumentMemento.Channels)
            {
                // Sources without capabilities are skipped here; missing devices are reported by
                // ThrowIfAnyChannelsAreMissing instead.
                IDeviceCapabilities capabilities = DriverOperations.DeviceManager.GetDeviceCapabilitiesForSource(channel.Source.CurrentValue) as IDeviceCapabilities;

                if (capabilities != null)
                {
                    // The channel's source must be listed for its output type, otherwise the
                    // device is present but cannot produce that output.
                    bool supported = capabilities.SourcesForOutputType(channel.OutputType.CurrentValue).Any(src => src.Equals(channel.Source.CurrentValue));
                    if (!supported)
                    {
                        throw new InstrumentFrameworkException(NationalInstruments.InstrumentFramework.Resources.Strings.DeviceAvailableButUnsupportedError);
                    }
                }
            }
        }
    }
}
