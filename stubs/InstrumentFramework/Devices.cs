// Stands in for the host application's framework: the device manager that holds the devices the host
// knows, and the capability and driver interfaces that a device's driver implements.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public enum DeviceType
    {
        AnalogOutput,
    }

    public interface IDeviceInformation
    {
        string Name { get; }

        DeviceType DeviceType { get; }

        IDeviceCapabilities DeviceCapabilities { get; }

        string ProductIdentifier { get; }

        DeviceConnectionMode DeviceConnectionMode { get; }

        DevicePresence DevicePresence { get; }
    }

    public sealed class DeviceInformation : IDeviceInformation
    {
        public DeviceInformation(string name, DeviceType deviceType, IDeviceCapabilities deviceCapabilities, string productIdentifier)
        {
            Name = name;
            DeviceType = deviceType;
            DeviceCapabilities = deviceCapabilities;
            ProductIdentifier = productIdentifier;
        }

        public string Name { get; }

        public DeviceType DeviceType { get; }

        public IDeviceCapabilities DeviceCapabilities { get; }

        public string ProductIdentifier { get; }

        public DeviceConnectionMode DeviceConnectionMode => DeviceConnectionMode.Local;

        /// <summary>
        /// Set to Missing when the device is unplugged.
        /// </summary>
        public DevicePresence DevicePresence { get; set; }
    }

    public interface IDeviceManager
    {
        IEnumerable<IDeviceInformation> Devices { get; }

        void ForEach(Action<IDeviceInformation> action, DeviceType deviceType);

        IDeviceInformation FirstOrDefault(DeviceType deviceType);

        bool IsSourceAvailable(string source);

        IDeviceInformation GetDeviceInformationForSource(string source);

        IDeviceCapabilities GetDeviceCapabilitiesForSource(string source);
    }

    public sealed class DeviceManager : IDeviceManager
    {
        private readonly List<IDeviceInformation> devices = new List<IDeviceInformation>();

        public IEnumerable<IDeviceInformation> Devices => devices;

        public void Add(IDeviceInformation device) => devices.Add(device);

        public void ForEach(Action<IDeviceInformation> action, DeviceType deviceType) => devices.Where(d => d.DeviceType == deviceType).ToList().ForEach(action);

        public IDeviceInformation FirstOrDefault(DeviceType deviceType) => devices.FirstOrDefault(d => d.DeviceType == deviceType);

        public bool IsSourceAvailable(string source) => GetDeviceInformationForSource(source)?.DevicePresence == DevicePresence.Present;

        public IDeviceInformation GetDeviceInformationForSource(string source) => devices.FirstOrDefault(d => d.DeviceCapabilities.Sources.Contains(source));

        public IDeviceCapabilities GetDeviceCapabilitiesForSource(string source) => GetDeviceInformationForSource(source)?.DeviceCapabilities;
    }

    public interface IDeviceCapabilities
    {
        IEnumerable<string> Sources { get; }

        ISourceCapabilities CapabilitiesForSource(string source);
    }

    public interface ISourceCapabilities
    {
    }

    public interface IRange
    {
        double Minimum { get; }

        double Maximum { get; }
    }

    public interface IDriverOperations
    {
        IDeviceManager DeviceManager { get; }

        void Start();

        void Abort();
    }

    public interface IDriverFactory
    {
        IDriverOperations CreateDriverOperations(IDeviceManager deviceManager);

        INameValidator CreateNameValidator();
    }

    /// <summary>
    /// Pools the capabilities of the devices whose capabilities are of the given type.
    /// </summary>
    public abstract class BaseCompositeDeviceCapabilities<TDeviceCapabilities> : IDeviceCapabilities
        where TDeviceCapabilities : IDeviceCapabilities
    {
        protected BaseCompositeDeviceCapabilities(IDeviceManager deviceManager)
        {
            DeviceManager = deviceManager;
        }

        public virtual IEnumerable<string> Sources => DeviceManager.Devices.Select(d => d.DeviceCapabilities).OfType<TDeviceCapabilities>().SelectMany(c => c.Sources).Distinct().ToList();

        protected IDeviceManager DeviceManager { get; }

        public ISourceCapabilities CapabilitiesForSource(string source) => DeviceManager.GetDeviceCapabilitiesForSource(source)?.CapabilitiesForSource(source);
    }
}
