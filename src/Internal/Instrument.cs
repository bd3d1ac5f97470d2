/*
 * Defines the analog output instrument on top of the framework base. It turns off recording,
 * capture, saved run state and configuration-file export, supports multiple channels with
 * attribute and graph views, and supplies its own memento, operations, lexicon, run-mode
 * information and view model through the base's factory overrides. After a configuration update,
 * OnNotifyUpdateConfiguration copies latched source changes from the driver into the model and
 * moves device-list entries for each changed channel. It then fails if any channel is missing. A
 * device's default function is Voltage when the device supports it, and otherwise the device's
 * first output type.
 */
using NationalInstruments.Composition;
using NationalInstruments.InstrumentFramework.Converters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Internal
{
    internal sealed class Instrument : BaseInstrument<InstrumentMemento, IDriverOperations, IDeviceCapabilities>
    {
        public Instrument(InstrumentConstructorParameters parameters) : base(parameters)
        {
        }

        public override bool SupportsRecording => false;

        public override bool CanRecord => false;

        public override bool CanCapture => false;

        public override IDataRecorderObserver RecorderObserver
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public override double Throughput => throw new NotImplementedException();

        public override IEnumerable<IDataInformation> DataNamesAndTypes => throw new NotImplementedException();

        public override bool SupportsMultipleChannels => true;

        /// <summary>
        /// Whether the target selector appears depends only on the state of this feature toggle.
        /// </summary>
        public override bool ShowTargetSelector => Features.UseSystemDesignerDesignDevicesInPanels.IsToggled;

        public override ViewType SupportedViewTypes
        {
            get
            {
                return ViewType.Attribute | ViewType.Graph;
            }
        }

        public override bool SupportsSavingRunState => false;

        public override StartupBehavior StartupBehavior => StartupBehavior.StartupWithPreSavedRunState;

        public override bool SupportsExportConfigurationFile => false;

        public override UpdateBehavior HardwareChangeUpdateBehavior => UpdateBehavior.UpdatePrevious;

        protected override bool RemoveDeviceListInformationOnlyIfNotReferenced => true;

        /// <summary>
        /// One channel is added by default.
        /// </summary>
        protected override int DefaultNumberOfChannelsToAdd => 1;

        public override IInstrumentViewModel CreateInstrumentViewModel(ICompositionHost host)
        {
            return new InstrumentViewModel(this, host);
        }

        public override void RemoveDevices(IEnumerable<DeviceIdentificationInformation> devicesToRemove)
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<IAttributeSourceManager> CreateAttributeSourceManagersForInstruments() => Enumerable.Empty<IAttributeSourceManager>();

        public override void OnNotifyUpdateConfiguration()
        {
            // This must run first so the latch checks below see the sources the driver latched.
            SynchronizeLatchedSourcesFromDriverToModel();

            foreach (IHardwareChannel hardwareChannel in Memento.HardwareChannels)
            {
                if (hardwareChannel.IsSourceChangeLatched())
                {
                    // The device list is moved from the latched previous source to the latched
                    // current source, and the latch is then cleared so a later notification does
                    // not apply the same change again.
                    UpdateDeviceListForSourceChange(hardwareChannel.LatchedPreviousSource, hardwareChannel.LatchedCurrentSource);
                    hardwareChannel.UnlatchSourceChange();
                }
            }

            // This check runs only after every latched change has been applied, so the device list
            // is already updated when it throws.
            InstrumentMementoUtility.ThrowIfAnyChannelsAreMissing(Memento);
        }

        protected override IRunModeInformation CreateRunModeInformation()
        {
            return new RunModeInformation();
        }

        protected override InstrumentMemento CreateInstrumentMemento(IDeviceManager deviceManager, IChannelQueueManager channelQueueManager, IDriverAttributeFactory driverAttributeFactory)
        {
            return new InstrumentMemento(deviceManager, channelQueueManager, NotificationCollection, driverAttributeFactory, DriverFactory.CreateNameValidator(), Logger);
        }

        protected override IInstrumentOperations<InstrumentMemento, IDriverOperations> CreateInstrumentOperations(IDriverFactory driverFactory, IDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection)
        {
            return new InstrumentOperations(driverFactory, driverOperations, notificationCollection);
        }

        protected override IConfigurationLexicon CreateConfigurationLexicon()
        {
            return new ConfigurationLexicon();
        }

        protected override bool TryGetCustomInstrumentErrorStrategy(Exception e, out IInstrumentErrorStrategy errorStrategy)
        {
            // Returning false with a null strategy means no custom error strategy is offered for
            // any exception.
            errorStrategy = null;
            return false;
        }

        protected override string GetDefaultFunctionForDevice(InstrumentFramework.IDeviceCapabilities deviceCapabilities)
        {
            // Voltage is preferred; a device reporting [X, Voltage] yields "Voltage", while [X, Y]
            // falls back to the first entry and yields "X". First throws if the device reports no
            // output types.
            OutputType outputType = OutputType.Voltage;
            var supportedTypes = ((IDeviceCapabilities)deviceCapabilities).SupportedOutputTypes.ToArray();
            if (!supportedTypes.Any(supportedOutputType => supportedOutputType == outputType))
            {
                outputType = supportedTypes.First();
            }

            // The enum name is the same form that InstrumentMemento.CreateChannel parses back with
            // a case-insensitive Enum.TryParse.
            return outputType.ToString();
        }

        protected override IDeviceInformation GetDefaultDevice(IDeviceManager deviceManager)
        {
            return null;
        }

        protected override IExceptionTranslator GetCustomExceptionTranslator()
        {
            return null;
        }
    }
}
