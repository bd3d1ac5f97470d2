/*
 * Tells the timing framework which timing settings an analog output channel must use, based only
 * on the test data type given at construction; timing mode and sample count are never forced.
 */
using NationalInstruments.InstrumentFramework.Timing;
using System;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Internal
{
    /// <summary>
    /// Defines the timing requirements for the Sine based on its test data type.
    /// </summary>
    internal sealed class AutoManageTimingConstraints : IAutoManageTimingConstraints
    {
        private readonly TestDataType testDataType;

        public AutoManageTimingConstraints(TestDataType testDataType)
        {
            this.testDataType = testDataType;
        }

        public TimingMode? RequiredTimingMode => null;

        public long? RequiredSampleCount => null;

        /// <summary>
        /// A constant output leaves the timing type open, while a sine wave requires buffer
        /// transfer.
        /// </summary>
        public TimingType? RequiredTimingType
        {
            get
            {
                switch (testDataType)
                {
                    case TestDataType.Constant:
                        return null;
                    case TestDataType.SineWave:
                        return TimingType.BufferTransfer;
                    // Any other TestDataType value throws, so a new test data type needs its own
                    // case here.
                    default:
                        throw new NotImplementedException($"Need to update {nameof(RequiredTimingType)} for {testDataType}");
                }
            }
        }
    }
}
