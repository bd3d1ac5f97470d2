// Stands in for the host application's framework: its strings, resource and icon helpers, and the MEF
// export attributes and base classes of task documents, panels and envoys.
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace NationalInstruments
{
    public static class ResourceHelpers
    {
        /// <summary>
        /// The URI of a WPF resource of the assembly that holds the type.
        /// </summary>
        public static Uri MakeResourceUri(Type type, string path)
        {
            return new Uri("/" + type.Assembly.GetName().Name + ";component/" + path, UriKind.Relative);
        }
    }
}

namespace NationalInstruments.Core
{
    public enum CodeReadiness
    {
        Ready,
    }

    /// <summary>
    /// The host's renderer is not rebuilt: a nine-grid image renders as its fill over the size asked for.
    /// </summary>
    public abstract class RenderData
    {
        public static ImageSource NineGridToImage(RenderData renderData, Size size)
        {
            var data = (NineGridData)renderData;
            return new DrawingImage(new GeometryDrawing(data.Fill, null, new RectangleGeometry(new Rect(size))));
        }
    }

    public sealed class NineGridData : RenderData
    {
        public Brush Fill { get; private set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>
        /// Reads a nine-grid resource such as &lt;NineGrid Fill="#FF3C78B4" /&gt;; null where there is none.
        /// </summary>
        public static NineGridData FromUri(Uri uri)
        {
            var resource = Application.GetResourceStream(uri);
            if (resource == null)
            {
                return null;
            }

            string fill = XDocument.Load(resource.Stream).Root.Attribute("Fill").Value;
            return new NineGridData { Fill = (Brush)new BrushConverter().ConvertFromInvariantString(fill) };
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Resources
{
    public static class Strings
    {
        public const string FunctionNotValid = "'{0}' is not a valid function for {1}.";
        public const string DeviceAvailableButUnsupportedError = "The device is available, but its channel does not support the output type.";
        public const string ChannelsMissingError = "The device of these channels is missing: {0}.";
        public const string Default = "Default";
        public const string Documentation = "Documentation";
        public const string Pinout = "Pinout";
        public const string Color = "Color";
        public const string Name = "Name";
        public const string Channel = "Channel";
        public const string Output = "Output";
        public const string DeviceModelName = "Device Model";
        public const string AccessoryModelName = "Accessory Model";
        public const string SampleTimingType = "Sample Timing Type";
        public const string SampleRate = "Sample Rate";
        public const string SampleCount = "Sample Count";
    }
}

namespace NationalInstruments.InstrumentFramework.Document.Resources
{
    public static class Strings
    {
        public const string FileExtensionName = "Task File";
    }
}

namespace NationalInstruments.InstrumentFramework.Document.SourceModel
{
    public abstract class BaseSoftFrontPanel : SoftFrontPanel.Design.ISoftFrontPanel
    {
        protected BaseSoftFrontPanel(string instrumentName)
        {
            InstrumentName = instrumentName;
        }

        public string InstrumentName { get; }
    }

    public abstract class BaseTaskDocumentType
    {
    }

    public abstract class BaseTaskInitializeEnvoyFactory : IEnvoyServiceFactory
    {
    }

    public abstract class BaseTaskProjectItemInfoFactory : IEnvoyServiceFactory
    {
    }
}

namespace NationalInstruments.SoftFrontPanel.Design
{
    public interface ISoftFrontPanel
    {
        string InstrumentName { get; }
    }
}

namespace NationalInstruments.SourceModel.Envoys
{
    public interface IEnvoyServiceFactory
    {
    }

    public interface IInitializeEnvoy
    {
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportEnvoyServiceFactoryAttribute : ExportAttribute
    {
        public ExportEnvoyServiceFactoryAttribute(Type serviceType) : base(typeof(IEnvoyServiceFactory))
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BindsToModelDefinitionTypeAttribute : Attribute
    {
        public BindsToModelDefinitionTypeAttribute(string modelDefinitionType)
        {
            ModelDefinitionType = modelDefinitionType;
        }

        public string ModelDefinitionType { get; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProvidedInterfaceAttribute : Attribute
    {
        public ProvidedInterfaceAttribute(Type providedInterface)
        {
            ProvidedInterface = providedInterface;
        }

        public Type ProvidedInterface { get; }
    }
}

namespace NationalInstruments.ProjectExplorer
{
    public interface IProjectItemInfo
    {
    }

    public interface IProjectItemProvideContextMenuItems
    {
    }
}

namespace NationalInstruments.Shell
{
    /// <summary>
    /// Exports a task document type, bound to its model definition type and file extension.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportDocumentAndFileTypeAttribute : ExportAttribute
    {
        public ExportDocumentAndFileTypeAttribute(string modelDefinitionType, Type nameResourceType, string nameResourceKey, Type descriptionResourceType, string descriptionResourceKey,
            Type fileTypeNameResourceType, string fileTypeNameResourceKey, string defaultFileName, string fileExtension, string paletteIdentifier)
            : base(typeof(BaseTaskDocumentType))
        {
            ModelDefinitionType = modelDefinitionType;
            FileExtension = fileExtension;
        }

        public string ModelDefinitionType { get; }

        public string FileExtension { get; }

        public bool LogOnDocumentActivation { get; set; }

        public string OpenDocumentCommandFormat { get; set; }

        public string CreateFileDialogIconPath { get; set; }

        public double RelativeImportance { get; set; }

        public string LargeIconPath { get; set; }

        public string IconPath40x40xml { get; set; }

        public bool SelfInitializeDocument { get; set; }

        public bool EnableChangeTracking { get; set; }

        public bool UseSSH { get; set; }

        public string IconPath { get; set; }

        public string IconPath32x32 { get; set; }

        public bool ShowInRecentProjectDocumentList { get; set; }

        public bool ShowInCreateNewFileDialog { get; set; }

        public NationalInstruments.Core.CodeReadiness CanBeAddedByUser { get; set; }

        public string InitializationDescriptionAndFileType { get; set; }

        public NationalInstruments.Core.CodeReadiness InitializationReadiness { get; set; }

        public bool IncludeInDocumentGroup { get; set; }

        public bool IncludeInProjectGroup { get; set; }
    }
}
