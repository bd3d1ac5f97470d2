/*
 * Loads nine-grid image definitions stored as XML resources in this assembly. Each is exposed
 * through a static property that reloads it on every access.
 */
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.Core;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Resources
{
    public class NineGridImages
    {
        public const string analogoutput_16x16Source = "resources/ninegridimages/analogoutput_16x16.xml";
        public const string analogoutput_255x100Source = "resources/ninegridimages/analogoutput_255x100.xml";
        public const string analogoutput_dropdown_16x16Source = "resources/ninegridimages/analogoutput_dropdown_16x16.xml";
        public const string analogoutput_24x24Source = "resources/ninegridimages/analogoutput_24x24.xml";
        public const string analogoutput_40x40Source = "resources/ninegridimages/analogoutput_40x40.xml";

        /// <summary>
        /// Only static members are offered, so no instances are created.
        /// </summary>
        private NineGridImages()
        {
        }

        public static NineGridData GetResource(string name)
        {
            NineGridData data = NineGridData.FromUri(ResourceHelpers.MakeResourceUri(typeof(NineGridImages), name));
            // When FromUri yields null, null is returned before any alignment is set.
            if (data == null)
            {
                return null;
            }

            // Stretches in both directions, so the image fills whatever space its container gives
            // it.
            data.HorizontalAlignment = HorizontalAlignment.Stretch;
            data.VerticalAlignment = VerticalAlignment.Stretch;
            return data;
        }

        /// <summary>
        /// Each property parses the resource again through GetResource, so keep the result if it is
        /// used repeatedly.
        /// </summary>
        public static NineGridData analogoutput_16x16 { get { return GetResource(analogoutput_16x16Source); } }
        public static NineGridData analogoutput_255x100 { get { return GetResource(analogoutput_255x100Source); } }
        public static NineGridData analogoutput_dropdown_16x16 { get { return GetResource(analogoutput_dropdown_16x16Source); } }
        public static NineGridData analogoutput_24x24 { get { return GetResource(analogoutput_24x24Source); } }
        public static NineGridData analogoutput_40x40 { get { return GetResource(analogoutput_40x40Source); } }
    }
}
