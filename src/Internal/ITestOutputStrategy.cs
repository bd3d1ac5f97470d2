using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Internal
{
    public interface ITestOutputStrategy
    {
        /// <summary>
        /// Gets a values indicating the configuration of the test strategy.
        /// </summary>
        ITestOutputParameters TestOutputParameters { get; set; }

        /// <summary>
        ///Gets a collection of view model attributes.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="parent">The parent group.</param>
        /// <returns>The attributes.</returns>
        IEnumerable<IViewModelAttribute> CreateViewModelAttributes(IInstrument instrument, IGroupViewModelAttribute parent);

        /// <summary>
        /// Gives the value to display along with its allowed range and units, for the active test
        /// data type.
        /// </summary>
        void GetDisplayValue(out double value, out double minimum, out double maximum, out IUnits units);
    }
}
