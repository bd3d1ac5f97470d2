/*
 * Declares the driver calls an analog output channel needs: query and configure pairs for voltage
 * and current, output parameter updates, writing samples and status. Output configurations call
 * the current pair from their ConfigureOutputType and QueryOutputType overrides.
 */
using NationalInstruments.InstrumentFramework.AnalogOutput.Internal;
using NationalInstruments.InstrumentFramework.Timing;

namespace NationalInstruments.InstrumentFramework.AnalogOutput
{
    /// <summary>
    /// Interface for driver specific implementations to configure and control devices.
    /// </summary>
    public interface IDriverOperations : NationalInstruments.InstrumentFramework.IDriverOperations, Timing.IDriverOperations
    {
        void QueryOutputType(string name, out bool enabled, out OutputType outputType);
        void QueryVoltage(string name, out bool enabled, out string source, out ITestOutputParameters testOutputParameters);
        void ConfigureVoltage(string name, bool enabled, string source, double minimum, double maximum, TestDataType testDataType, ITestOutputParameters testOutputParameters, IUpdateInformation updateInformation);
        /// <summary>
        /// The parameters returned here are handed to the selected test output strategy, which
        /// stores them in its attributes.
        /// </summary>
        void QueryCurrent(string name, out bool enabled, out string source,  out ITestOutputParameters testOutputParameters);
        /// <summary>
        /// Minimum and maximum are the channel limits, and testOutputParameters comes from the
        /// strategy that testDataType selects.
        /// </summary>
        void ConfigureCurrent(string name, bool enabled, string source, double minimum, double maximum, TestDataType testDataType, ITestOutputParameters testOutputParameters, IUpdateInformation updateInformation);
        void ReconfigureOutputParameters(string name, ITestOutputParameters outputParameters);
        void Write(int samplesToWrite);
        void Status();
        void PerformDeviceSpeicifTasks();
    }
}
