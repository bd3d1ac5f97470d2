/*
 * Registers the analog output task document and its ".task" file type with the shell through the
 * export attribute, keyed by the instrument factory's unlocalized name, so opening or creating
 * that file type is routed to this instrument. The display name and file type name come from the
 * "AnalogOutput" entry of this plugin's Strings resources, and the extension name comes from the
 * shared document Strings resources. RelativeImportance reuses the factory's constant, so the
 * document ranks with the same weight (0.22) as the instrument. Users cannot pick it from the
 * create-new-file dialog, and it joins the document group but not the project group.
 */
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.AnalogOutput.Resources;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.Shell;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.SourceModel
{
    /// <summary>
    /// Document type for the Analog Output instrument task file.
    /// </summary>
    [ExportDocumentAndFileType(
        InstrumentFactory.UnlocalizedInstrumentName,
        typeof(Strings),
        "AnalogOutput",
        typeof(Strings),
        "AnalogOutput",
        typeof(NationalInstruments.InstrumentFramework.Document.Resources.Strings),
        "FileExtensionName",
        "AnalogOutput",
        ".task",
        null,
        LogOnDocumentActivation = true,
        OpenDocumentCommandFormat = "openDocument {0}",
        CreateFileDialogIconPath = "pack://application:,,,/NationalInstruments.InstrumentFramework.AnalogOutput.Plugin;component/resources/images/analogoutput_16x16.png",
        RelativeImportance = InstrumentFactory.RelativeImportance,
        LargeIconPath = "pack://application:,,,/NationalInstruments.InstrumentFramework.AnalogOutput.Plugin;component/resources/images/analogoutput_32x32.png",
        IconPath40x40xml = "pack://application:,,,/NationalInstruments.InstrumentFramework.AnalogOutput.Plugin;component/resources/ninegridimages/analogoutput_40x40.xml",
        SelfInitializeDocument = true,
        EnableChangeTracking = true,
        UseSSH = true,
        IconPath = "pack://application:,,,/NationalInstruments.InstrumentFramework.AnalogOutput.Plugin;component/resources/images/analogoutput_16x16.png",
        IconPath32x32 = "pack://application:,,,/NationalInstruments.InstrumentFramework.AnalogOutput.Plugin;component/resources/images/analogoutput_32x32.png",
        ShowInRecentProjectDocumentList = true,
        ShowInCreateNewFileDialog = false,
        CanBeAddedByUser = CodeReadiness.Ready,
        InitializationDescriptionAndFileType = null,
        InitializationReadiness = CodeReadiness.Ready,
        IncludeInDocumentGroup = true,
        IncludeInProjectGroup = false)]
    public sealed class TaskDocumentType : BaseTaskDocumentType
    {
        #region Constants
        // Holds the same text as the resource key literals passed to the attribute above, but the
        // attribute uses its own literals, so changing this value alone changes neither name.
        private const string NameResourceKey = "AnalogOutput";
        #endregion
    }
}
