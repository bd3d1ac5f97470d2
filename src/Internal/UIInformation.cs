/*
 * Narrows the generic UI information to OutputType, forwarding icon, labels and default flag, and
 * passing 0 as the base's second argument.
 */
using System.Windows.Media;

namespace NationalInstruments.InstrumentFramework.AnalogOutput.Internal
{
    internal class UIInformation : UIInformation<OutputType>
    {
        public UIInformation(OutputType item, ImageSource icon, string localizedFunctionLabel, string localizedFunctionName, bool isDefault = false)
            : base(item, 0, icon, localizedFunctionLabel, localizedFunctionName, isDefault)
        {
        }
    }
}
