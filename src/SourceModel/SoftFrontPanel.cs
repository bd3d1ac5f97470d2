using NationalInstruments.InstrumentFramework.Document.SourceModel;
using System.ComponentModel.Composition;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.SourceModel
{
    /// <summary>
    /// Soft front panel for analog output.
    /// </summary>
    [Export(typeof(NationalInstruments.SoftFrontPanel.Design.ISoftFrontPanel))]
    public sealed class SoftFrontPanel : BaseSoftFrontPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SoftFrontPanel"/> class.
        /// </summary>
        public SoftFrontPanel()
            : base(InstrumentFactory.UnlocalizedInstrumentName)
        {
        }
    }
}
