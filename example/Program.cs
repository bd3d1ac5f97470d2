// Does the host's part and no more: composes the plug-in with MEF, creates the instrument on two
// simulated devices, and drives it as the host's task editor would.
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.AnalogOutput;
using NationalInstruments.InstrumentFramework.AnalogOutput.Resources;
using NationalInstruments.InstrumentFramework.AnalogOutput.Simulation;
using NationalInstruments.InstrumentFramework.Timing;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;

internal static class Program
{
    private static void Main()
    {
        // Looks only in the executable's folder, and only at the plug-in assembly with exactly
        // this file name, so the plug-in must be copied beside the program.
        var catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "NationalInstruments.InstrumentFramework.AnalogOutput.Plugin.dll");
        // MEF returns each export with its metadata as a dictionary, and the "Name" entry comes
        // from the factory attribute's Name. Single throws when no export, or more than one,
        // carries the unlocalized name.
        IInstrumentFactory factory = new CompositionContainer(catalog).GetExports<IInstrumentFactory, IDictionary<string, object>>()
            .Single(export => (string)export.Metadata["Name"] == InstrumentFactory.UnlocalizedInstrumentName).Value;
        Console.WriteLine(factory.Name + ": " + factory.Description);

        var deviceManager = new DeviceManager();
        // Dev1 gets a voltage range of -10 to 10, a current range of 0 to 0.02 and two timing
        // types. Dev2 below gets only a voltage range of -5 to 5 and software timing.
        deviceManager.Add(new DeviceInformation("Dev1", DeviceType.AnalogOutput, new SimulatedDevice("Dev1", 2, new Dictionary<OutputType, IRange>
        {
            { OutputType.Voltage, new Range(-10, 10) },
            { OutputType.Current, new Range(0, 0.02) },
        }, TimingType.OnboardClock, TimingType.SoftwareTimed), "Simulated voltage and current output"));
        deviceManager.Add(new DeviceInformation("Dev2", DeviceType.AnalogOutput, new SimulatedDevice("Dev2", 4, new Dictionary<OutputType, IRange>
        {
            { OutputType.Voltage, new Range(-5, 5) },
        }, TimingType.SoftwareTimed), "Simulated voltage output"));
        var driverFactory = new SimulatedDriverFactory();
        IInstrument instrument = factory.CreateInstrument(new InstrumentConstructorParameters(deviceManager, driverFactory));

        // Single throws unless each call returns exactly one channel.
        IChannel constant = instrument.AddChannels().Single();
        IChannel sine = instrument.AddChannels().Single();
        // T is inferred from the value, so numbers are written as doubles. Writing 4 instead of
        // 4.0 for the amplitude would make T int, no field would hold an IAttribute<int>, and the
        // lookup in Set would throw.
        Set(instrument, constant, Strings.Voltage, 2.5);
        Set(instrument, sine, Strings.TestOutputType, TestDataType.SineWave);
        Set(instrument, sine, Strings.Amplitude, 4.0);

        instrument.UpdateConfiguration(new UpdateInformation(UpdateBehavior.UpdateAll));
        instrument.QueryConfiguration();
        // These are the states the simulated driver was given, read from the factory's driver
        // rather than from the memento.
        foreach (KeyValuePair<string, ChannelState> channel in driverFactory.Driver.Channels)
        {
            ChannelState state = channel.Value;
            Console.WriteLine($"{channel.Key}: {state.OutputType} on {state.Source}, {state.TestDataType} {state.Parameters.Value} within [{state.Minimum}, {state.Maximum}]");
        }

        instrument.Start();
        // PollInterval is taken as seconds: the program waits one interval, polls once, then
        // cancels.
        Thread.Sleep(TimeSpan.FromSeconds(instrument.PollInterval));
        instrument.Poll();
        instrument.Cancel();
        Console.WriteLine(string.Join(", ", driverFactory.Driver.Log));

        string path = Path.Combine(Path.GetTempPath(), "analog-output.task");
        instrument.SaveTask(path);
        Console.WriteLine(File.ReadAllText(path));
        // A second instrument, on the same device manager and driver factory, reads the saved file
        // back.
        IInstrument loaded = factory.CreateInstrument(new InstrumentConstructorParameters(deviceManager, driverFactory));
        loaded.LoadTask(path);
        Console.WriteLine("Loaded: " + string.Join(", ", loaded.Memento.HardwareChannels.Select(channel => channel.Alias.CurrentValue + " on " + channel.Source.CurrentValue)));
    }

    /// <summary>
    /// Sets a field of the channel's configuration pane, found by its label, as a person would.
    /// </summary>
    private static void Set<T>(IInstrument instrument, IChannel channel, string label, T value)
    {
        // Group view models carry a null attribute, which fails the type test. First throws when
        // no field matches both label and type.
        ViewModelAttribute field = Flatten(channel.CreateConfigurationPaneViewModelAttributes(instrument))
            .First(attribute => attribute.Label == label && attribute.Attribute is IAttribute<T>);
        ((IAttribute<T>)field.Attribute).CurrentValue = value;
    }

    private static IEnumerable<ViewModelAttribute> Flatten(IEnumerable<IViewModelAttribute> attributes)
    {
        // Walks the tree in pre-order: a group listing A and B, with C under A, gives the group,
        // A, C, B. Cast throws if any view model is not a ViewModelAttribute.
        return attributes.Cast<ViewModelAttribute>().SelectMany(attribute => new[] { attribute }.Concat(Flatten(attribute.Children)));
    }
}
