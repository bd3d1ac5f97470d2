using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.AnalogOutput.Internal;
using NationalInstruments.InstrumentFramework.AnalogOutput.Resources;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Strings = NationalInstruments.InstrumentFramework.AnalogOutput.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.AnalogOutput
{
    /// <summary>
    /// Class that implements <see cref="IInstrumentFactory"/>.
    /// </summary>
    [ExportInstrumentFactory(UnlocalizedInstrumentName)]
    public sealed class InstrumentFactory : IInstrumentFactory
    {
        /// <summary>
        /// The unlocalized instrument name.
        /// </summary>
        /// <remarks>
        /// Breaking naming convention for a public field (IDE:1006) <see href="https://msdn.microsoft.com/en-us/library/ms229043(v=vs.100).aspx"/>
        /// According to the above MSDN KB, string fields can be fields.
        /// </remarks>
        public const string UnlocalizedInstrumentName = "NationalInstruments.InstrumentFramework.AnalogOutput";

        /// <summary>
        /// The default relative importance of an InstrumentFactory. This transparently allows factories to manually re-rank their position with other instrument types.
        /// </summary>
        /// <remarks>
        /// Marked const so it can be used in other static properties / fields.
        /// Breaking naming convention for a public field (IDE:1006) <see href="https://msdn.microsoft.com/en-us/library/ms229043(v=vs.100).aspx"/>
        /// According to the above MSDN KB, string fields can be fields.
        /// This public named field const value is exposed in the documentation and within the task
        /// and is part of the public API.
        /// </remarks>
        public const double RelativeImportance = 0.22;

        #region IInstrumentFactory
        /// <inheritdoc />
        public string Name => Strings.AnalogOutput;

        /// <inheritdoc />
        public string Description => Strings.AnalogOutputDescription;

        /// <inheritdoc />
        public string SignalType => Strings.AnalogOutput;

        /// <inheritdoc />
        public ImageSource IconDropdown => RenderData.NineGridToImage((RenderData)NineGridImages.analogoutput_dropdown_16x16, new Size(16, 16));

        /// <inheritdoc />
        public ImageSource IconSmall => RenderData.NineGridToImage((RenderData)NineGridImages.analogoutput_16x16, new Size(16, 16));

        /// <inheritdoc />
        public ImageSource IconMedium => RenderData.NineGridToImage((RenderData)NineGridImages.analogoutput_24x24, new Size(24, 24));

        /// <inheritdoc />
        public ImageSource IconLarge => RenderData.NineGridToImage((RenderData)NineGridImages.analogoutput_255x100, new Size(255, 100));

        /// <inheritdoc />
        public bool HasInputChannels => false;

        /// <inheritdoc />
        public bool HasOutputChannels => true;

        /// <inheritdoc />
        public double Weight => RelativeImportance;

        /// <inheritdoc />
        public IEnumerable<InstrumentPanelsPresentation> SupportedPanelsPresentations => Enumerable.Empty<InstrumentPanelsPresentation>();

        /// <inheritdoc />
        public bool SupportsChannelExpansion => true;

        /// <inheritdoc />
        public bool EnableUsageLogger => true;

        /// <inheritdoc />
        public IInstrument CreateInstrument(InstrumentConstructorParameters parameters)
        {
            // A new instrument is built on every call; the factory keeps no state between calls.
            return new Instrument(parameters);
        }
        #endregion
    }
}
