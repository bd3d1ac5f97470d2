namespace NationalInstruments.InstrumentFramework.AnalogOutput
{
    /// <summary>
    /// Output types for sources
    /// </summary>
    public enum OutputType
    {
        /// <summary>
        /// The numeric values may be stored or exchanged, so existing values must keep their
        /// numbers.
        /// </summary>
        Voltage = 0,
        Current
    }
}
