using NationalInstruments.InstrumentFramework.AnalogOutput.Internal;

namespace NationalInstruments.InstrumentFramework.AnalogOutput
{
    /// <summary>
    /// Provides <see cref="IKeyedEnumValueInformation"/> for specified <see cref="OutputType"/>.
    /// </summary>
    public class UIInformationProvider
    {
        /// <summary>
        /// Gets the <see cref="IKeyedEnumValueInformation"/> for the specified <see cref="OutputType"/>.
        /// </summary>
        /// <param name="type">Output Type.</param>
        /// <returns>Supported <see cref="OutputType"/>.</returns>
        public static IKeyedEnumValueInformation GetSupportedUIInformation(OutputType type)
        {
            // Passes straight through to the shared configuration factory, so this class adds no
            // per-type rules of its own.
            return OutputTypeConfigurationFactory.GetUIInformation(type);
        }
    }
}
