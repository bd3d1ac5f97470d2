/*
 * Loads bitmap resources embedded in this assembly by relative path. Each is exposed as a static
 * property that loads a fresh, frozen image on every access.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media.Imaging;
using NationalInstruments.Controls;
using System.Windows.Resources;
using NationalInstruments;
using NationalInstruments.InstrumentFramework.AnalogOutput;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Resources
{
    /// <summary>
    /// Provide access to the bitmap resources
    /// </summary>
    public class Images
    {
        public const string Current_16x16Source = "resources/images/current_16x16.png";
        public const string Voltage_16x16Source = "resources/images/voltage_16x16.png";
        public const string analogoutput_32x32Source = "resources/images/analogoutput_32x32.png";
        public const string analogoutput_16x16Source = "resources/images/analogoutput_16x16.png";
        
        /// <summary>
        /// Private constructor, because the class offers only static members.
        /// </summary>
        private Images()
        {
        }
        
        public static BitmapImage GetResource(string name)
        {
            StreamResourceInfo streamResource = null;
            try
            {
                // An IOException while opening the resource stream makes the method return null
                // instead of throwing.
                streamResource = Application.GetResourceStream(ResourceHelpers.MakeResourceUri(typeof(Images),name));
            }
            catch (IOException) 
            {
                return null;
            }
            
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = streamResource.Stream;
            image.EndInit();
            // Freezing makes the image immutable, so WPF can share it across threads.
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Each property calls GetResource again, so callers that need the image repeatedly should
        /// keep the returned instance.
        /// </summary>
        public static BitmapImage Current_16x16 { get { return GetResource(Current_16x16Source); } }
        public static BitmapImage Voltage_16x16 { get { return GetResource(Voltage_16x16Source); } }
        public static BitmapImage analogoutput_32x32 { get { return GetResource(analogoutput_32x32Source); } }
        public static BitmapImage analogoutput_16x16 { get { return GetResource(analogoutput_16x16Source); } }
    }
}
