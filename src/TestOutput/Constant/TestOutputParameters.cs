namespace NationalInstruments.InstrumentFramework.AnalogOutput.TestOutput.Constant
{
    /// <summary>
    /// Defines the test outputs read from the device for Constant type.
    /// </summary>
    public class TestOutputParameters : BaseTestOutputParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TestOutputParameters"/> class.
        /// </summary>
        /// <param name="value">Value used in the test.</param>
        public TestOutputParameters(double value)
            : base(value)
        {
        }
    }
}
