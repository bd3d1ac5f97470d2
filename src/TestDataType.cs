namespace NationalInstruments.InstrumentFramework.AnalogOutput
{
    /// <summary>
    /// Test data types for outputs
    /// </summary>
    public enum TestDataType
    {
        /// <summary>
        /// Used as a dictionary key for strategies and labels, so a new member needs an entry in
        /// both.
        /// </summary>
        Constant = 0,
        SineWave
    }
}
