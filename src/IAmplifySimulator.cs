/*
 * Contract for driving a simulator: choosing blank and data sets by name for each application, and
 * setting or reading arm, heater, temperature, stirrer and noise state.
 */
using System.Collections.Generic;

namespace InstrumentInterface
{
    public interface IAmplifySimulator
    {
        List<string> AvailableBlanks();
        void SetBlanks(string name);
        List<string> SimulatorDataNames();
        List<string> ApplicationNames();
        void SetData(string applicationName, string dataName);
        string GetDataNameForApplication(string application);
        string CurrentBlankName();

        bool ArmUp { get; set; }
        /// <summary>
        /// Method counterpart of the Heater property; the interface declares both forms.
        /// </summary>
        bool HeaterOn();
        bool Heater { get; set; }

        double HeaterTemp();
        double HeaterTemperature { get; set; }

        int StirrerSpeed();
        int StirSpeed { get; set; }
        
        bool SimulatorNoise { get; set; }
    }
}
