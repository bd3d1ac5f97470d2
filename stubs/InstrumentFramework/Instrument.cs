// Stands in for the host application's framework: the instrument base, its factory export and its
// operations, with the host's calls into the plug-in at the points their names say.
using NationalInstruments.Composition;
using NationalInstruments.InstrumentFramework.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    /// <summary>
    /// What the host reads of an instrument type. The host reads the factory's icons from the
    /// class itself, so the interface holds no WPF type.
    /// </summary>
    public interface IInstrumentFactory
    {
        string Name { get; }
        string Description { get; }
        string SignalType { get; }
        bool HasInputChannels { get; }
        bool HasOutputChannels { get; }
        double Weight { get; }
        IEnumerable<InstrumentPanelsPresentation> SupportedPanelsPresentations { get; }
        bool SupportsChannelExpansion { get; }
        bool EnableUsageLogger { get; }
        IInstrument CreateInstrument(InstrumentConstructorParameters parameters);
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportInstrumentFactoryAttribute : ExportAttribute
    {
        public ExportInstrumentFactoryAttribute(string name) : base(typeof(IInstrumentFactory))
        {
            Name = name;
        }

        public string Name { get; }
    }

    public sealed class InstrumentPanelsPresentation
    {
    }

    public sealed class InstrumentConstructorParameters
    {
        public InstrumentConstructorParameters(IDeviceManager deviceManager, IDriverFactory driverFactory)
        {
            DeviceManager = deviceManager;
            DriverFactory = driverFactory;
        }

        public IDeviceManager DeviceManager { get; }

        public IDriverFactory DriverFactory { get; }
    }

    /// <summary>
    /// What the host asks of an instrument: its memento, and the commands of its task editor.
    /// </summary>
    public interface IInstrument
    {
        BaseInstrumentMemento Memento { get; }

        IList<IChannel> AddChannels(string function = null);

        void UpdateConfiguration(IUpdateInformation updateInformation);

        void QueryConfiguration();

        void Start();

        double PollInterval { get; }

        void Poll();

        void Cancel();

        bool ShouldClearConfiguration(IUpdateInformation updateInformation);

        void SaveTask(string path);

        void LoadTask(string path);

        IInstrumentViewModel CreateInstrumentViewModel(ICompositionHost host);
    }

    public abstract class BaseInstrument<TMemento, TDriverOperations, TDeviceCapabilities> : IInstrument, IChannelQueueManager
        where TMemento : BaseInstrumentMemento
        where TDriverOperations : IDriverOperations
        where TDeviceCapabilities : IDeviceCapabilities
    {
        protected BaseInstrument(InstrumentConstructorParameters parameters)
        {
            DeviceManager = parameters.DeviceManager;
            DriverFactory = parameters.DriverFactory;
            DeviceListInformation = new DeviceListInformation(DeviceManager);
            DriverOperations = (TDriverOperations)DriverFactory.CreateDriverOperations(DeviceManager);
            Lexicon = CreateConfigurationLexicon();
            // The stand-in host has no driver attributes to hand on.
            Memento = CreateInstrumentMemento(DeviceManager, this, null);
            Operations = CreateInstrumentOperations(DriverFactory, DriverOperations, NotificationCollection);
            RunModeInformation = CreateRunModeInformation();
        }

        public IDeviceManager DeviceManager { get; }

        public TMemento Memento { get; }

        BaseInstrumentMemento IInstrument.Memento => Memento;

        public IInstrumentOperations<TMemento, TDriverOperations> Operations { get; }

        public IConfigurationLexicon Lexicon { get; }

        public IRunModeInformation RunModeInformation { get; }

        public TDriverOperations DriverOperations { get; }

        protected IDriverFactory DriverFactory { get; }

        protected IInstrumentNotificationCollection NotificationCollection { get; } = new InstrumentNotificationCollection();

        protected ICeipLogger Logger { get; } = new CeipLogger();

        protected DeviceListInformation DeviceListInformation { get; }

        public abstract bool SupportsRecording { get; }

        public abstract bool CanRecord { get; }

        public abstract bool CanCapture { get; }

        public abstract IDataRecorderObserver RecorderObserver { get; set; }

        public abstract double Throughput { get; }

        public abstract IEnumerable<IDataInformation> DataNamesAndTypes { get; }

        public abstract bool SupportsMultipleChannels { get; }

        public abstract bool ShowTargetSelector { get; }

        public abstract ViewType SupportedViewTypes { get; }

        public abstract bool SupportsSavingRunState { get; }

        public abstract StartupBehavior StartupBehavior { get; }

        public abstract bool SupportsExportConfigurationFile { get; }

        public abstract UpdateBehavior HardwareChangeUpdateBehavior { get; }

        protected abstract bool RemoveDeviceListInformationOnlyIfNotReferenced { get; }

        protected abstract int DefaultNumberOfChannelsToAdd { get; }

        public abstract IInstrumentViewModel CreateInstrumentViewModel(ICompositionHost host);

        public abstract void RemoveDevices(IEnumerable<DeviceIdentificationInformation> devicesToRemove);

        public abstract IEnumerable<IAttributeSourceManager> CreateAttributeSourceManagersForInstruments();

        public abstract void OnNotifyUpdateConfiguration();

        protected abstract IRunModeInformation CreateRunModeInformation();

        protected abstract TMemento CreateInstrumentMemento(IDeviceManager deviceManager, IChannelQueueManager channelQueueManager, IDriverAttributeFactory driverAttributeFactory);

        protected abstract IInstrumentOperations<TMemento, TDriverOperations> CreateInstrumentOperations(IDriverFactory driverFactory, TDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection);

        protected abstract IConfigurationLexicon CreateConfigurationLexicon();

        protected abstract bool TryGetCustomInstrumentErrorStrategy(Exception e, out IInstrumentErrorStrategy errorStrategy);

        protected abstract string GetDefaultFunctionForDevice(IDeviceCapabilities deviceCapabilities);

        protected abstract IDeviceInformation GetDefaultDevice(IDeviceManager deviceManager);

        protected abstract IExceptionTranslator GetCustomExceptionTranslator();

        /// <summary>
        /// The host's add command: the default number of channels, each on the next available source
        /// that no channel uses, with the given function or the device's default one.
        /// </summary>
        public IList<IChannel> AddChannels(string function = null)
        {
            var added = new List<IChannel>();
            IDeviceInformation defaultDevice = GetDefaultDevice(DeviceManager);
            IEnumerable<IDeviceInformation> devices = defaultDevice == null ? DeviceManager.Devices : new[] { defaultDevice };
            for (int i = 0; i < DefaultNumberOfChannelsToAdd && Memento.CanAddChannel; i++)
            {
                string source = devices.SelectMany(candidate => candidate.DeviceCapabilities.Sources)
                    .FirstOrDefault(s => DeviceManager.IsSourceAvailable(s) && Memento.HardwareChannels.All(channel => channel.Source.CurrentValue != s));
                if (source == null)
                {
                    break;
                }

                IDeviceInformation device = defaultDevice ?? DeviceManager.GetDeviceInformationForSource(source);
                added.Add(AddChannel(function ?? GetDefaultFunctionForDevice(device.DeviceCapabilities), source));
            }

            Memento.OnChannelsAdded(added, DeviceListInformation);
            return added;
        }

        public IChannel AddChannel(string function, string source)
        {
            return Memento.AddChannel(new ChannelSpecification(function, source, DeviceManager.GetDeviceInformationForSource(source)));
        }

        public void UpdateConfiguration(IUpdateInformation updateInformation)
        {
            Operations.Validated = false;
            try
            {
                Operations.UpdateConfiguration(Memento, updateInformation);
                Operations.Validated = true;
            }
            finally
            {
                OnNotifyUpdateConfiguration();
            }
        }

        public void QueryConfiguration() => Operations.QueryConfiguration(Memento);

        public void Start() => Operations.Start(Memento);

        public double PollInterval => ((IPollingInstrumentOperations<TMemento, TDriverOperations>)Operations).GetPollInterval(Memento);

        public void Poll() => ((IPollingInstrumentOperations<TMemento, TDriverOperations>)Operations).Execute(Memento);

        public void Cancel() => ((ITriggeredInstrumentOperations<TMemento, TDriverOperations>)Operations).Cancel();

        public bool ShouldClearConfiguration(IUpdateInformation updateInformation) => Operations.ShouldClearConfiguration(updateInformation);

        public void SaveTask(string path)
        {
            var task = new JObject();
            Memento.ExchangeConfiguration(Lexicon, task, true);
            File.WriteAllText(path, task.ToString());
        }

        public void LoadTask(string path)
        {
            Memento.ExchangeConfiguration(Lexicon, JObject.Parse(File.ReadAllText(path)), false);
        }

        /// <summary>
        /// The stand-in's driver keeps no source of its own apart from the model, so there is nothing to pull.
        /// </summary>
        protected void SynchronizeLatchedSourcesFromDriverToModel()
        {
        }

        protected void UpdateDeviceListForSourceChange(string previousSource, string currentSource)
        {
            string previousDevice = DeviceManager.GetDeviceInformationForSource(previousSource)?.Name;
            if (!RemoveDeviceListInformationOnlyIfNotReferenced || Memento.HardwareChannels.All(channel => DeviceManager.GetDeviceInformationForSource(channel.Source.CurrentValue)?.Name != previousDevice))
            {
                DeviceListInformation.DeviceNames.Remove(previousDevice);
            }

            string currentDevice = DeviceManager.GetDeviceInformationForSource(currentSource)?.Name;
            if (currentDevice != null)
            {
                DeviceListInformation.DeviceNames.Add(currentDevice);
            }
        }
    }

    public interface IInstrumentOperations<TMemento, TDriverOperations>
    {
        bool Validated { get; set; }

        IDataStore DataStore { get; set; }

        void Start(TMemento instrumentMemento);

        void QueryConfiguration(TMemento instrumentMemento);

        void UpdateConfiguration(TMemento instrumentMemento, IUpdateInformation updateInformation);

        void UpdateImmediateAttributes(TMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes);

        bool ShouldClearConfiguration(IUpdateInformation updateInformation);
    }

    public interface IPollingInstrumentOperations<TMemento, TDriverOperations> : IInstrumentOperations<TMemento, TDriverOperations>
    {
        double GetPollInterval(TMemento instrumentMemento);

        void Execute(TMemento instrumentMemento);
    }

    public interface ITriggeredInstrumentOperations<TMemento, TDriverOperations> : IInstrumentOperations<TMemento, TDriverOperations>
    {
        void Cancel();
    }

    public abstract class BaseInstrumentOperations<TMemento, TDriverOperations> : IInstrumentOperations<TMemento, TDriverOperations>
        where TMemento : BaseInstrumentMemento
        where TDriverOperations : IDriverOperations
    {
        protected BaseInstrumentOperations(IDriverFactory driverFactory, TDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection)
        {
            DriverFactory = driverFactory;
            DriverOperations = driverOperations;
            NotificationCollection = notificationCollection;
        }

        public bool Validated { get; set; }

        public abstract IDataStore DataStore { get; set; }

        protected IDriverFactory DriverFactory { get; }

        protected TDriverOperations DriverOperations { get; }

        protected IInstrumentNotificationCollection NotificationCollection { get; }

        public abstract void Start(TMemento instrumentMemento);

        public abstract void QueryConfiguration(TMemento instrumentMemento);

        public abstract void UpdateConfiguration(TMemento instrumentMemento, IUpdateInformation updateInformation);

        public abstract void UpdateImmediateAttributes(TMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes);

        public abstract bool ShouldClearConfiguration(IUpdateInformation updateInformation);

        protected IEnumerable<IChannel> GetEnabledAndPresentChannelsFromMemento(TMemento instrumentMemento)
        {
            return instrumentMemento.HardwareChannels
                .Where(channel => channel.Enabled.CurrentValue && channel.DevicePresence != DevicePresence.Missing)
                .OrderBy(channel => channel.Source.CurrentValue).ToList();
        }

        protected IEnumerable<TChannel> DetermineChannelsToConfigure<TChannel, TDeviceCapabilities>(TMemento instrumentMemento, IUpdateInformation updateInformation)
            where TChannel : HardwareChannel<TDriverOperations, TDeviceCapabilities>
            where TDeviceCapabilities : IDeviceCapabilities
        {
            return instrumentMemento.HardwareChannels.OfType<TChannel>().Except(updateInformation.RemovedChannels.OfType<TChannel>()).ToList();
        }
    }

    public interface IUpdateInformation
    {
        IEnumerable<IChannel> RemovedChannels { get; }

        UpdateBehavior UpdateBehaviorFlags { get; }
    }

    public sealed class UpdateInformation : IUpdateInformation
    {
        public UpdateInformation(UpdateBehavior updateBehaviorFlags, params IChannel[] removedChannels)
        {
            UpdateBehaviorFlags = updateBehaviorFlags;
            RemovedChannels = removedChannels;
        }

        public IEnumerable<IChannel> RemovedChannels { get; }

        public UpdateBehavior UpdateBehaviorFlags { get; }
    }

    public interface IInstrumentViewModel
    {
    }

    public abstract class BaseInstrumentViewModel : IInstrumentViewModel
    {
        protected BaseInstrumentViewModel(IInstrument instrument, ICompositionHost host)
        {
            Instrument = instrument;
            Host = host;
        }

        public IInstrument Instrument { get; }

        public ICompositionHost Host { get; }

        public abstract IEnumerable<IData> CaptureData { get; }

        public abstract bool CanCapture { get; }

        public abstract bool SupportsCapture { get; }

        public IEnumerable<IAttribute> AttributesCausingLayoutChange => GetAttributesCausingLayoutChange();

        public abstract IInstrumentView CreateVisualizationView();

        protected abstract IEnumerable<IAttribute> GetAttributesCausingLayoutChange();
    }

    public static class Features
    {
        public static FeatureToggle UseSystemDesignerDesignDevicesInPanels { get; } = new FeatureToggle();
    }

    public sealed class FeatureToggle
    {
        public bool IsToggled { get; set; }
    }

    public interface ICeipLogger
    {
        void LogMeasurementType(Enum measurementType);
    }

    /// <summary>
    /// The usage logger stands in for the host's usage reporting: it only traces what it is told.
    /// </summary>
    public sealed class CeipLogger : ICeipLogger
    {
        public void LogMeasurementType(Enum measurementType) => System.Diagnostics.Trace.WriteLine("Measurement type: " + measurementType);
    }

    public sealed class InstrumentFrameworkException : Exception
    {
        public InstrumentFrameworkException(string message) : base(message)
        {
        }
    }

    [Flags]
    public enum ViewType
    {
        Attribute = 1,
        Graph = 2,
    }

    public enum StartupBehavior
    {
        StartupWithPreSavedRunState,
    }

    public enum MonitorMode
    {
        Triggered,
    }

    public enum UpdateBehavior
    {
        UpdateAll,
        UpdatePrevious,
        UpdateWithSavedRunState,
        AlwaysUpdatesFromInstrument,
        UpdatesAtEndOfFinite,
        LocalUpdateBehavior,
    }

    public interface IInstrumentNotificationCollection
    {
    }

    internal sealed class InstrumentNotificationCollection : IInstrumentNotificationCollection
    {
    }

    public interface IRunModeInformation
    {
    }

    public sealed class RunModeInformation : IRunModeInformation
    {
    }

    public interface IDriverAttributeFactory
    {
    }

    public interface IDataRecorderObserver
    {
    }

    public interface IDataInformation
    {
    }

    public interface IData
    {
    }

    public interface IDataStore
    {
    }

    public interface IInstrumentView
    {
    }

    public interface IAttributeSourceManager
    {
    }

    public interface IInstrumentErrorStrategy
    {
    }

    public sealed class DeviceIdentificationInformation
    {
    }
}

namespace NationalInstruments.InstrumentFramework.Converters
{
    public interface IExceptionTranslator
    {
    }
}

namespace NationalInstruments.Composition
{
    public interface ICompositionHost
    {
    }
}
