namespace NationalInstruments.InstrumentFramework.AnalogOutput.TestOutput
{
    /// <summary>
    /// Base class for implementing <see cref="ITestOutputParameters"/>.
    /// </summary>
    public abstract class BaseTestOutputParameters : ITestOutputParameters
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="BaseTestOutputParameters"/> class.
        /// </summary>
        /// <param name="value">Value used in the test.</param>
        protected BaseTestOutputParameters(double value)
        {
            // Holds the constant level for constant tests and the amplitude for sine tests, as the
            // derived classes pass it.
            Value = value;
        }

        /// <summary>
        /// Gets the value used in the test that was installed and configured on the output type.
        /// </summary>
        public double Value { get; }
    }
}
