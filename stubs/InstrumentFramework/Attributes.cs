// Stands in for the host application's framework: attributes, units and the view models made from
// them. View models are plain objects holding what they were given.
using NationalInstruments.Controls;
using NationalInstruments.PlatformFramework;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace NationalInstruments
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            return new[] { item };
        }
    }
}

namespace NationalInstruments.Controls
{
    public enum NumericTextBoxInteractionModes
    {
        TextInput,
        ArrowButtonsFixed,
        AlwaysReadOnly,
    }

    public enum StringControlType
    {
        ModelessText,
    }

    public enum EnumControlType
    {
        Default,
        ComboBox,
        FullComboBox,
    }
}

namespace NationalInstruments.PlatformFramework
{
    public sealed class EnumValueInformation : InstrumentFramework.IEnumValueInformation
    {
        public EnumValueInformation(string label)
        {
            Label = label;
        }

        public EnumValueInformation(InstrumentFramework.IKeyedEnumValueInformation information)
        {
            Label = information.LocalizedFunctionLabel;
        }

        public string Label { get; }

        public bool Enabled { get; set; } = true;
    }
}

namespace NationalInstruments.InstrumentFramework
{
    public enum AttributeAccessBehavior
    {
        AlwaysReadWrite,
        MonitorModeReadOnly,
        AlwaysReadOnly,
    }

    public sealed class HelpSource
    {
        public HelpSource(object owner, string topic)
        {
            Owner = owner;
            Topic = topic;
        }

        public object Owner { get; }

        public string Topic { get; }
    }

    public enum Units
    {
        NoUnits,
        Volts,
        VoltsPeak,
        Amperes,
        AmperesPeakToPeak,
        Hertz,
    }

    public interface IUnits
    {
        Units Units { get; }

        IUnits Duplicate();
    }

    public static class UnitsFactory
    {
        public static IUnits CreateMetricUnits(Units units) => new UnitsInformation(units);

        public static IUnits CreateIntegerUnits(Units units) => new UnitsInformation(units);

        private sealed class UnitsInformation : IUnits
        {
            public UnitsInformation(Units units)
            {
                Units = units;
            }

            public Units Units { get; }

            public IUnits Duplicate() => new UnitsInformation(Units);
        }
    }

    public interface IAttribute
    {
    }

    public interface IAttribute<T> : IAttribute
    {
        T CurrentValue { get; set; }
    }

    public interface IStringAttribute : IAttribute<string>
    {
        IStringAttribute Duplicate();

        IStringViewModelAttribute CreateStringViewModelAttribute(IInstrument instrument, IGroupViewModelAttribute parent, string label, Predicate<string> canApply, StringControlType controlType);

        IStringViewModelAttribute CreateReadOnlyStringViewModelAttribute(IInstrument instrument, IGroupViewModelAttribute parent, string label, StringControlType controlType);
    }

    public interface IDoubleAttribute : IAttribute<double>
    {
        double Minimum { get; }

        double Maximum { get; }

        IUnits Units { get; }

        bool IsAvailable { get; }

        void UpdateRange(double minimum, double maximum, IUnits units);

        void UpdateRangeAndValue(double minimum, double maximum, double value, IUnits units);

        void MarkAvailable();

        IDoubleAttribute Duplicate();

        IDoubleViewModelAttribute CreateDoubleViewModelAttribute(IInstrument instrument, IGroupViewModelAttribute parent, string label, NumericTextBoxInteractionModes interactionMode);

        IDoubleViewModelAttribute CreateReadOnlyDoubleViewModelAttribute(IInstrument instrument, IGroupViewModelAttribute parent, string label);
    }

    public interface IIntegerAttribute : IAttribute<long>
    {
        IIntegerAttribute Duplicate();
    }

    public interface IEnumAttribute<T> : IAttribute<T>
    {
        IDictionary<T, IEnumValueInformation> SupportedEnumValueInformationPairs { get; }

        void UpdateSupportedEnumValueInformationPairsAndValue(IDictionary<T, IEnumValueInformation> pairs, T value);

        IEnumAttribute<T> Duplicate();

        IEnumViewModelAttribute CreateEnumViewModelAttribute(IInstrument instrument, IGroupViewModelAttribute parent, string label, EnumControlType controlType);

        IEnumViewModelAttribute CreateReadOnlyEnumViewModelAttribute(IInstrument instrument, IGroupViewModelAttribute parent, string label);
    }

    /// <summary>
    /// Every attribute the factory makes; the lexicon writes and reads it as a JSON token.
    /// </summary>
    public abstract class AttributeBase : IAttribute
    {
        protected AttributeBase(AttributeAccessBehavior access)
        {
            Access = access;
        }

        public AttributeAccessBehavior Access { get; }

        internal abstract JToken ToToken(string currentValueKey);

        internal abstract void FromToken(JToken token, string currentValueKey);

        internal ViewModelAttribute CreateView(IInstrument instrument, IGroupViewModelAttribute parent, string label, bool readOnly, object control)
        {
            return new ViewModelAttribute(this, instrument, parent, label, readOnly || Access == AttributeAccessBehavior.AlwaysReadOnly, control);
        }
    }

    public class ValueAttribute<T> : AttributeBase, IAttribute<T>
    {
        public ValueAttribute(T value, AttributeAccessBehavior access) : base(access)
        {
            CurrentValue = value;
        }

        public virtual T CurrentValue { get; set; }

        internal override JToken ToToken(string currentValueKey) => new JValue((object)CurrentValue);

        internal override void FromToken(JToken token, string currentValueKey) => CurrentValue = token.ToObject<T>();
    }

    public sealed class StringAttribute : ValueAttribute<string>, IStringAttribute
    {
        public StringAttribute(string value, AttributeAccessBehavior access) : base(value, access)
        {
        }

        public IStringAttribute Duplicate() => (IStringAttribute)MemberwiseClone();

        public IStringViewModelAttribute CreateStringViewModelAttribute(IInstrument instrument, IGroupViewModelAttribute parent, string label, Predicate<string> canApply, StringControlType controlType)
        {
            ViewModelAttribute view = CreateView(instrument, parent, label, false, controlType);
            view.CanApply = canApply;
            return view;
        }

        public IStringViewModelAttribute CreateReadOnlyStringViewModelAttribute(IInstrument instrument, IGroupViewModelAttribute parent, string label, StringControlType controlType) => CreateView(instrument, parent, label, true, controlType);
    }

    /// <summary>
    /// A coercible double clamps every value into its range.
    /// </summary>
    public sealed class DoubleAttribute : ValueAttribute<double>, IDoubleAttribute
    {
        private readonly bool coercible;
        private double value;

        public DoubleAttribute(AttributeAccessBehavior access, IUnits units, double minimum, double maximum, double value, bool coercible) : base(value, access)
        {
            this.coercible = coercible;
            UpdateRangeAndValue(minimum, maximum, value, units);
        }

        public override double CurrentValue
        {
            get { return value; }
            set { this.value = coercible ? Math.Max(Minimum, Math.Min(Maximum, value)) : value; }
        }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public IUnits Units { get; private set; }

        public bool IsAvailable { get; private set; }

        public void UpdateRange(double minimum, double maximum, IUnits units) => UpdateRangeAndValue(minimum, maximum, value, units);

        public void UpdateRangeAndValue(double minimum, double maximum, double value, IUnits units)
        {
            Minimum = minimum;
            Maximum = maximum;
            Units = units;
            CurrentValue = value;
        }

        public void MarkAvailable() => IsAvailable = true;

        public IDoubleAttribute Duplicate() => (IDoubleAttribute)MemberwiseClone();

        public IDoubleViewModelAttribute CreateDoubleViewModelAttribute(IInstrument instrument, IGroupViewModelAttribute parent, string label, NumericTextBoxInteractionModes interactionMode)
            => CreateView(instrument, parent, label, interactionMode == NumericTextBoxInteractionModes.AlwaysReadOnly, interactionMode);

        public IDoubleViewModelAttribute CreateReadOnlyDoubleViewModelAttribute(IInstrument instrument, IGroupViewModelAttribute parent, string label) => CreateView(instrument, parent, label, true, null);
    }

    public sealed class IntegerAttribute : ValueAttribute<long>, IIntegerAttribute
    {
        public IntegerAttribute(AttributeAccessBehavior access, long value) : base(value, access)
        {
        }

        public IIntegerAttribute Duplicate() => (IIntegerAttribute)MemberwiseClone();
    }

    /// <summary>
    /// Holds its supported value pairs; the lexicon writes it as an object under the CurrentValue key.
    /// </summary>
    public sealed class EnumAttribute<T> : ValueAttribute<T>, IEnumAttribute<T>
    {
        public EnumAttribute(AttributeAccessBehavior access, IDictionary<T, IEnumValueInformation> pairs, T value) : base(value, access)
        {
            SupportedEnumValueInformationPairs = pairs;
        }

        public IDictionary<T, IEnumValueInformation> SupportedEnumValueInformationPairs { get; private set; }

        public void UpdateSupportedEnumValueInformationPairsAndValue(IDictionary<T, IEnumValueInformation> pairs, T value)
        {
            SupportedEnumValueInformationPairs = pairs;
            CurrentValue = value;
        }

        public IEnumAttribute<T> Duplicate() => (IEnumAttribute<T>)MemberwiseClone();

        public IEnumViewModelAttribute CreateEnumViewModelAttribute(IInstrument instrument, IGroupViewModelAttribute parent, string label, EnumControlType controlType) => CreateView(instrument, parent, label, false, controlType);

        public IEnumViewModelAttribute CreateReadOnlyEnumViewModelAttribute(IInstrument instrument, IGroupViewModelAttribute parent, string label) => CreateView(instrument, parent, label, true, null);

        internal override JToken ToToken(string currentValueKey) => new JObject { [currentValueKey] = CurrentValue.ToString() };

        internal override void FromToken(JToken token, string currentValueKey) => CurrentValue = token[currentValueKey].ToObject<T>();
    }

    public static class AttributeFactory
    {
        public static IEnumAttribute<T> CreateEnumAttribute<T>(AttributeAccessBehavior access, UpdateBehavior updateBehavior, HelpSource helpSource, IDictionary<T, IEnumValueInformation> pairs, T value)
            => new EnumAttribute<T>(access, pairs, value);

        public static IEnumAttribute<T> CreateEnumCoercibleAttribute<T>(AttributeAccessBehavior access, UpdateBehavior updateBehavior, HelpSource helpSource, IDictionary<T, string> labels, T value)
            => new EnumAttribute<T>(access, labels.ToDictionary(pair => pair.Key, pair => (IEnumValueInformation)new EnumValueInformation(pair.Value)), value);

        public static IDoubleAttribute CreateDoubleAttribute(AttributeAccessBehavior access, UpdateBehavior updateBehavior, HelpSource helpSource, IUnits units, double minimum, double maximum, double value)
            => new DoubleAttribute(access, units, minimum, maximum, value, false);

        public static IDoubleAttribute CreateDoubleCoercibleAttribute(AttributeAccessBehavior access, UpdateBehavior updateBehavior, HelpSource helpSource, IUnits units, double minimum, double maximum, double value)
            => new DoubleAttribute(access, units, minimum, maximum, value, true);

        public static IIntegerAttribute CreateIntegerAttribute(AttributeAccessBehavior access, UpdateBehavior updateBehavior, HelpSource helpSource, IUnits units, long minimum, long maximum, long value)
            => new IntegerAttribute(access, value);
    }

    public interface IEnumValueInformation
    {
        string Label { get; }

        bool Enabled { get; set; }
    }

    public interface IKeyedEnumValueInformation
    {
        string LocalizedFunctionLabel { get; }

        string LocalizedFunctionName { get; }

        ImageSource Icon { get; }
    }

    /// <summary>
    /// How one value of an enum shows; values sort by their order, then by label.
    /// </summary>
    public class UIInformation<T> : IKeyedEnumValueInformation, IComparable<UIInformation<T>>
    {
        public UIInformation(T function, int order, ImageSource icon, string localizedFunctionLabel, string localizedFunctionName, bool isDefault)
        {
            Function = function;
            Order = order;
            Icon = icon;
            LocalizedFunctionLabel = localizedFunctionLabel;
            LocalizedFunctionName = localizedFunctionName;
            IsDefault = isDefault;
        }

        public T Function { get; }

        public int Order { get; }

        public ImageSource Icon { get; }

        public string LocalizedFunctionLabel { get; }

        public string LocalizedFunctionName { get; }

        public bool IsDefault { get; }

        public int CompareTo(UIInformation<T> other)
        {
            int order = Order.CompareTo(other.Order);
            return order != 0 ? order : string.CompareOrdinal(LocalizedFunctionLabel, other.LocalizedFunctionLabel);
        }
    }

    public interface IViewModelAttribute
    {
        string Label { get; }

        bool ShowInTable { get; }
    }

    public interface IGroupViewModelAttribute : IViewModelAttribute
    {
        IEnumerable<IViewModelAttribute> Children { get; set; }
    }

    public interface IStringViewModelAttribute : IViewModelAttribute
    {
        bool ParticipatesInMultiselect { get; set; }
    }

    public interface IEnumViewModelAttribute : IViewModelAttribute
    {
        bool ParticipatesInMultiselect { get; set; }
    }

    public interface IDoubleViewModelAttribute : IViewModelAttribute
    {
        bool LiveUpdate { get; set; }
    }

    public sealed class ViewModelAttribute : IGroupViewModelAttribute, IStringViewModelAttribute, IEnumViewModelAttribute, IDoubleViewModelAttribute
    {
        public ViewModelAttribute(IAttribute attribute, IInstrument instrument, IGroupViewModelAttribute parent, string label, bool isReadOnly, object control)
        {
            Attribute = attribute;
            Instrument = instrument;
            Parent = parent;
            Label = label;
            IsReadOnly = isReadOnly;
            Control = control;
        }

        public IAttribute Attribute { get; }

        public IInstrument Instrument { get; }

        public IGroupViewModelAttribute Parent { get; }

        public string Label { get; }

        public bool IsReadOnly { get; }

        public object Control { get; }

        public HelpSource Help { get; set; }

        public bool IsExpanded { get; set; }

        public bool IsAdvanced { get; set; }

        public Predicate<string> CanApply { get; set; }

        public bool ShowInTable => !IsReadOnly;

        public IEnumerable<IViewModelAttribute> Children { get; set; } = Enumerable.Empty<IViewModelAttribute>();

        public bool ParticipatesInMultiselect { get; set; } = true;

        public bool LiveUpdate { get; set; }
    }

    public static class ViewModelAttributeFactory
    {
        public static IGroupViewModelAttribute CreateGroupViewModelAttribute(string label, bool isExpanded, bool isAdvanced, IGroupViewModelAttribute parent, HelpSource helpSource)
        {
            return new ViewModelAttribute(null, null, parent, label, false, null) { IsExpanded = isExpanded, IsAdvanced = isAdvanced, Help = helpSource };
        }
    }

    public interface ITableRowViewModel
    {
    }

    public interface ISelectableItemViewModel
    {
    }
}

namespace NationalInstruments.InstrumentFramework.ViewModels
{
    public sealed class TableRowViewModel : ITableRowViewModel
    {
        public TableRowViewModel(IChannel channel, IStringViewModelAttribute name, IDoubleViewModelAttribute value, IEnumViewModelAttribute source, IEnumerable<IViewModelAttribute> attributes)
        {
            Channel = channel;
            Name = name;
            Value = value;
            Source = source;
            Attributes = attributes;
        }

        public IChannel Channel { get; }

        public IStringViewModelAttribute Name { get; }

        public IDoubleViewModelAttribute Value { get; }

        public IEnumViewModelAttribute Source { get; }

        public IEnumerable<IViewModelAttribute> Attributes { get; }
    }
}

namespace NationalInstruments.InstrumentFramework.Document.Plugin
{
    public static class SelectableItemViewModelFactory
    {
        public static ISelectableItemViewModel CreateSelectableItemViewModel(IChannel channel, params IViewModelAttribute[] attributes)
        {
            return new SelectableItemViewModel(channel, attributes);
        }

        private sealed class SelectableItemViewModel : ISelectableItemViewModel
        {
            public SelectableItemViewModel(IChannel channel, IViewModelAttribute[] attributes)
            {
                Channel = channel;
                Attributes = attributes;
            }

            public IChannel Channel { get; }

            public IViewModelAttribute[] Attributes { get; }
        }
    }
}
