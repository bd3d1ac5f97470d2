/*
 * Serves as the analog output instrument's view model, which offers no capture data and no
 * visualization view. Its layout-change attributes come from the instrument's memento, which
 * supplies timing and display settings attributes.
 */
using NationalInstruments.Composition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Internal
{
    internal sealed class InstrumentViewModel : BaseInstrumentViewModel
    {
        public InstrumentViewModel(IInstrument instrument, ICompositionHost host) : base(instrument, host)
        {
        }

        public override IEnumerable<IData> CaptureData => Enumerable.Empty<IData>();

        public override bool CanCapture => false;

        public override bool SupportsCapture => false;

        /// <summary>
        /// The cast assumes the instrument's memento is this analog output InstrumentMemento, which
        /// Instrument creates.
        /// </summary>
        private InstrumentMemento InstrumentMemento => (InstrumentMemento)Instrument.Memento;

        public override IInstrumentView CreateVisualizationView()
        {
            throw new NotSupportedException();
        }

        protected override IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return InstrumentMemento.GetAttributesCausingLayoutChange();
        }
    }
}
