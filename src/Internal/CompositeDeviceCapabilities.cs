/*
 * Merges the capabilities of the analog output devices known to the device manager into one view,
 * so callers see a single set of output types, sources and timing types. Output types and per-type
 * sources are unions across devices, and supported timing types for a channel set are an
 * intersection across each channel's source. The default timing type comes from the first device,
 * and the poll interval from the device that owns the given source. Sources from the base class
 * are filtered to those the manager reports as available.
 */
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Internal
{
    internal sealed class CompositeDeviceCapabilities : BaseCompositeDeviceCapabilities<IDeviceCapabilities>, IDeviceCapabilities
    {
        public CompositeDeviceCapabilities(IDeviceManager deviceManager) : base(deviceManager)
        {
        }

        public IEnumerable<OutputType> SupportedOutputTypes
        {
            get
            {
                List<OutputType> supportedOutputTypes = new List<OutputType>();
                DeviceManager.ForEach(di =>
                {
                    IDeviceCapabilities deviceCapabilities = (IDeviceCapabilities)di.DeviceCapabilities;
                    // Union drops duplicates and keeps first-seen order, so device A with [X] and
                    // device B with [X, Y] give [X, Y]; ToList makes the result concrete before
                    // the next device is merged.
                    supportedOutputTypes = supportedOutputTypes.Union(deviceCapabilities.SupportedOutputTypes).ToList();
                }, DeviceType.AnalogOutput);

                // With no analog output devices the list is empty.
                return supportedOutputTypes;
            }
        }

        public Timing.TimingType DefaultSampleTimingType
        {
            get
            {
                IDeviceInformation deviceInformation = DeviceManager.FirstOrDefault(DeviceType.AnalogOutput);
                // Only the first analog output device's default is used; when there is none, the
                // result is None.
                return deviceInformation == null ? Timing.TimingType.None : ((IDeviceCapabilities)deviceInformation.DeviceCapabilities).DefaultSampleTimingType;
            }
        }

        public override IEnumerable<string> Sources
        {
            get
            {
                // ToList evaluates the availability check now, so the returned list does not
                // change if availability changes later.
                return base.Sources.Where(source => DeviceManager.IsSourceAvailable(source)).ToList();
            }
        }

        public IEnumerable<string> SourcesForOutputType(OutputType outputType)
        {
            List<string> availableSourcesList = new List<string>();
            DeviceManager.ForEach(di =>
            {
                IDeviceCapabilities deviceCapabilities = (IDeviceCapabilities)di.DeviceCapabilities;
                availableSourcesList = availableSourcesList.Union(deviceCapabilities.SourcesForOutputType(outputType)).ToList();
            }, DeviceType.AnalogOutput);

            return availableSourcesList;
        }

        public IEnumerable<Timing.TimingType> SupportedTimingTypes(IEnumerable<IChannel> channels)
        {
            // The result starts with None and OnboardClock and is narrowed by each channel, so it
            // can only contain types every channel's source supports; with no channels both are
            // returned, and a source offering [OnboardClock, Z] reduces it to [OnboardClock].
            var supportedTimingTypes =
                new List<Timing.TimingType>(new[] { Timing.TimingType.None, Timing.TimingType.OnboardClock });

            foreach (IChannel channel in channels)
            {
                string source = channel.Source.CurrentValue;
                IDeviceCapabilities deviceCapabilities = (IDeviceCapabilities)DeviceManager.GetDeviceCapabilitiesForSource(source);
                ISourceCapabilities sourceCapabilities = (ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(source);

                supportedTimingTypes =
                    supportedTimingTypes.Intersect(sourceCapabilities.TimingTypes).ToList();
            }

            return supportedTimingTypes;
        }

        public double GetPollInterval(string source)
        {
            IDeviceCapabilities deviceCapabilities = (IDeviceCapabilities)DeviceManager.GetDeviceCapabilitiesForSource(source);
            return deviceCapabilities.GetPollInterval(source);
        }
    }
}
