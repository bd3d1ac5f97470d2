using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.SourceModel
{
    /// <summary>
    /// Initialize Envoy used to Initialize a task document from a source model file.
    /// </summary>
    [ExportEnvoyServiceFactory(typeof(IInitializeEnvoy))]
    [BindsToModelDefinitionType(InstrumentFactory.UnlocalizedInstrumentName)]
    public sealed class TaskInitializeEnvoyFactory : BaseTaskInitializeEnvoyFactory
    {
    }
}
