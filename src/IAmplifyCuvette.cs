/*
 * Contract for a cuvette device with an active switch, a temperature set point and reading,
 * stirrer control, named boolean settings and device send/read calls.
 */
namespace InstrumentInterface
{
    public interface IAmplifyCuvette
    {
        bool Active { get; set; }

        double TemperatureSetting { get; set; }
        double TemperatureReading { get; }
        
        bool SetByName(string name, bool setting);
        
        int SendToDevice(int value);

        int ReadSettingsFromDevice(int value);

        bool StirrerOn { get; set; }
        int StirSpeed { get; set; }
    }
}
