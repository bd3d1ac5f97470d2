namespace NationalInstruments.InstrumentFramework.AnalogOutput
{
    /// <summary>
    /// Represents the parameters of a test output.
    /// </summary>
    public interface ITestOutputParameters
    {
        /// <summary>
        /// For a constant this is the level. For a sine wave it is the amplitude.
        /// </summary>
        double Value { get; }
    }
}
