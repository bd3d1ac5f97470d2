// Stands in for the host application's framework: the configuration lexicon that saves an instrument
// to a .task file's JSON and loads it back.
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public interface IConfigurationExchange
    {
        void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);
    }

    public interface IConfigurationLexicon
    {
        string Channels { get; }

        void ExchangeConfiguration(JContainer container, string key, IAttribute attribute, bool export);

        void ExchangeConfiguration(JContainer container, string key, IConfigurationExchange exchange, bool export);

        void ExchangeConfiguration<T>(JContainer container, string key, IList<T> channels, bool export, IChannelQueueManager channelQueueManager)
            where T : IChannel;
    }

    /// <summary>
    /// Writes an enum attribute as an object holding its value under the CurrentValue key, any other
    /// attribute as a plain value, and each exchanged part as an object of its own.
    /// </summary>
    public abstract class BaseConfigurationLexicon : IConfigurationLexicon
    {
        public abstract string InstrumentCategory { get; }

        public string Channels => "Channels";

        public string CurrentValue => "CurrentValue";

        public string Timing => "Timing";

        public string Alias => "Alias";

        public string Source => "Source";

        public string Enabled => "Enabled";

        public string Function => "Function";

        public string SampleTimingType => "Sample Timing Type";

        public string SampleRate => "Sample Rate";

        public string SampleCount => "Sample Count";

        /// <summary>
        /// Gets the function that a saved channel is made with.
        /// </summary>
        public virtual string GetFunction(JContainer container)
        {
            return (string)container[Function]?[CurrentValue];
        }

        public void ExchangeConfiguration(JContainer container, string key, IAttribute attribute, bool export)
        {
            var value = (AttributeBase)attribute;
            if (export)
            {
                container[key] = value.ToToken(CurrentValue);
            }
            else if (container[key] != null)
            {
                value.FromToken(container[key], CurrentValue);
            }
        }

        public void ExchangeConfiguration(JContainer container, string key, IConfigurationExchange exchange, bool export)
        {
            if (export)
            {
                container[key] = new JObject();
            }

            if (container[key] is JContainer child)
            {
                exchange.ExchangeConfiguration(this, child, export);
            }
        }

        /// <summary>
        /// On import each saved channel is made through the queue manager with its function and source.
        /// </summary>
        public void ExchangeConfiguration<T>(JContainer container, string key, IList<T> channels, bool export, IChannelQueueManager channelQueueManager)
            where T : IChannel
        {
            if (export)
            {
                container[key] = new JArray(channels.Select(channel =>
                {
                    var item = new JObject();
                    channel.ExchangeConfiguration(this, item, true);
                    return item;
                }));
                return;
            }

            foreach (JObject item in container[key] ?? new JArray())
            {
                channelQueueManager.AddChannel(GetFunction(item), (string)item[Source]?[CurrentValue]).ExchangeConfiguration(this, item, false);
            }
        }
    }
}
