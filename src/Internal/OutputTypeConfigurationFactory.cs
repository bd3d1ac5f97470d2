/*
 * Maps an output type to its UI information, and builds voltage or current configurations from
 * device capabilities, returning them as the shared base type.
 */
using NationalInstruments.InstrumentFramework.AnalogOutput.Current.Internal;
using NationalInstruments.InstrumentFramework.AnalogOutput.Voltage.Internal;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Internal
{
    internal static class OutputTypeConfigurationFactory
    {
        public static UIInformation GetUIInformation(OutputType outputType)
        {
            if (outputType == OutputType.Current)
            {
                return CurrentConfiguration.CreateUIInformation();
            }

            if (outputType == OutputType.Voltage)
            {
                return VoltageConfiguration.CreateUIInformation();
            }

            // Any output type other than Current or Voltage yields null, so callers must handle a
            // missing entry.
            return null;
        }

        public static OutputConfiguration CreateVoltageConfiguration(IDeviceCapabilities deviceCapabilities)
        {
            return new VoltageConfiguration(deviceCapabilities);
        }

        public static OutputConfiguration CreateCurrentConfiguration(IDeviceCapabilities deviceCapabilities)
        {
            return new CurrentConfiguration(deviceCapabilities);
        }
    }
}
