namespace NationalInstruments.InstrumentFramework.AnalogOutput.TestOutput.Sine
{
    /// <summary>
    /// Defines the test outputs read from the device for Sine type.
    /// </summary>
    public class TestOutputParameters : BaseTestOutputParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TestOutputParameters"/> class.
        /// </summary>
        /// <param name="amplitude">Amplitude value used in the test.</param>
        /// <param name="periodsPerBuffer">Number of periods per buffer.</param>
        public TestOutputParameters(double amplitude, int periodsPerBuffer)
            : base(amplitude)
        {
            // Stored as given; no range check is made, so zero or negative counts pass through.
            PeriodsPerBuffer = periodsPerBuffer;
        }

        /// <summary>
        /// Gets the number of periods per buffer.
        /// </summary>
        public int PeriodsPerBuffer { get; }
    }
}
