using NationalInstruments.InstrumentFramework.AnalogOutput.Internal;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.AnalogOutput
{
    /// <summary>
    /// Lexicon for analog output instruments.
    /// </summary>
    public sealed class ConfigurationLexicon : BaseConfigurationLexicon
    {
        #region keys
        /// <summary>
        /// This string is both the category name and the key, so changing it changes how saved task
        /// files are matched to this instrument.
        /// </summary>
        private const string InstrumentCategoryKey = "Analog Output";

        /// <summary>
        /// Key names below are read from saved task files; renaming any of them stops existing
        /// files from loading that setting.
        /// </summary>
        private const string OutputTypeKey = "OutputType";
        private const string OutputConfigurationKey = "Output Configuration";

        private const string MinimumKey = "Minimum";
        private const string MaximumKey = "Maximum";

        private const string TestDataTypeKey = "TestDataType";
        private const string ConstantValueKey = "Constant Value";
        private const string AmplitudeKey = "Amplitude";
        private const string DesiredFrequencyKey = "Desired Frequency";
        private const string ActualFrequencyKey = "Actual Frequency";
        private const string PeriodsPerBufferKey = "Periods Per Buffer";
        #endregion

        /// <summary>
        /// Gets the instrument category for the analog output instruments.
        /// </summary>
        public override string InstrumentCategory { get { return InstrumentCategoryKey; } }

        /// <summary>
        /// Gets the output type key.
        /// </summary>
        public string OutputType { get { return OutputTypeKey; } }

        /// <summary>
        /// Gets the output configuration key.
        /// </summary>
        public string OutputConfiguration { get { return OutputConfigurationKey; } }

        /// <summary>
        /// Gets the minimum key.
        /// </summary>
        public string Minimum { get { return MinimumKey; } }

        /// <summary>
        /// Gets the maximum key.
        /// </summary>
        public string Maximum { get { return MaximumKey; } }

        /// <summary>
        /// Gets the test data type key.
        /// </summary>
        public string TestDataType { get { return TestDataTypeKey; } }

        /// <summary>
        /// Gets the constant value key.
        /// </summary>
        public string ConstantValue { get { return ConstantValueKey; } }

        /// <summary>
        /// Gets the amplitude key.
        /// </summary>
        public string Amplitude { get { return AmplitudeKey; } }

        /// <summary>
        /// Gets the desired frequency key.
        /// </summary>
        public string DesiredFrequency { get { return DesiredFrequencyKey; } }

        /// <summary>
        /// Gets the actual frequency key.
        /// </summary>
        public string ActualFrequency { get { return ActualFrequencyKey; } }

        /// <summary>
        /// Gets the periods per buffer key.
        /// </summary>
        public string PeriodsPerBuffer { get { return PeriodsPerBufferKey; } }

        /// <inheritdoc />
        public override string GetFunction(JContainer container)
        {
            // Only the top-level OutputType entry is checked here; when it is absent the base
            // lexicon decides the function.
            var value = container[OutputType];
            if (null == value)
            {
                return base.GetFunction(container);
            }

            return value[CurrentValue].ToString();
        }

        /// <summary>
        /// Gets the test data type from the channel JSON token.
        /// </summary>
        /// <param name="channelJsonToken">Channel json token that holds the information.</param>
        /// <returns>The test type.</returns>
        public TestDataType GetTestDataType(JToken channelJsonToken)
        {
            // A missing Output Configuration, TestDataType or CurrentValue reaches the null check.
            var value = channelJsonToken[OutputConfiguration]?[TestDataType]?[CurrentValue];
            if (null == value)
            {
                // Files without a test data type fall back to a constant signal.
                return AnalogOutput.TestDataType.Constant;
            }

            // The stored token must convert to a TestDataType member or ToObject throws.
            return value.ToObject<TestDataType>();
        }

        /// <summary>
        /// Gets the amplitude value from the channel JSON token.
        /// </summary>
        /// <param name="channelJsonToken">Channel json token that holds the information.</param>
        /// <returns>The amplitude value.</returns>
        public double GetAmplitudeValue(JToken channelJsonToken)
        {
            var value = channelJsonToken[OutputConfiguration]?[Amplitude];
            if (null == value)
            {
                // A missing amplitude reads as 0.0 rather than failing, which cannot be told apart
                // from a stored zero.
                return default(double);
            }

            return value.ToObject<double>();
        }

        /// <summary>
        /// Gets the constant value from the channel JSON token.
        /// </summary>
        /// <param name="channelJsonToken">Channel json token that holds the information.</param>
        /// <returns>The constant value.</returns>
        public double GetConstantValue(JToken channelJsonToken)
        {
            var value = channelJsonToken[OutputConfiguration]?[ConstantValue];
            if (null == value)
            {
                // A missing constant value also reads as 0.0, not the 5.0 V default set on new
                // voltage configurations.
                return default(double);
            }

            return value.ToObject<double>();
        }
    }
}
