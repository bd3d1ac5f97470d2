using NationalInstruments.InstrumentFramework.Timing;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.AnalogOutput
{
    /// <summary>
    /// Interface for getting the analog output capabilities of a device.
    /// </summary>
    public interface IDeviceCapabilities : NationalInstruments.InstrumentFramework.IDeviceCapabilities, Timing.IDeviceCapabilities
    {
        /// <summary>
        /// Output types this device supports at all. Sources are listed per type.
        /// </summary>
        IEnumerable<OutputType> SupportedOutputTypes { get; }
        IEnumerable<string> SourcesForOutputType(OutputType outputType);
    }
}
