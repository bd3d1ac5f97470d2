using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Timing;

namespace NationalInstruments.InstrumentFramework.AnalogOutput
{
    /// <summary>
    /// Interface for getting the analog output capabilities of a source.
    /// </summary>
    public interface ISourceCapabilities : NationalInstruments.InstrumentFramework.ISourceCapabilities
    {
        /// <summary>
        /// Sources with only software timing cannot produce sine waves; verification rejects that
        /// pairing.
        /// </summary>
        IEnumerable<TimingType> TimingTypes { get; }

        IEnumerable<TestDataType> TestDataTypes { get; }

        IEnumerable<IRange> RangesForOutputType(OutputType outputType);

        /// <summary>
        /// Gives the widest range for the output type. It bounds Minimum and Maximum, and its span
        /// bounds the amplitude.
        /// </summary>
        IRange MaximumRangeForOutputType(OutputType outputType);
    }
}
