/*
 * Contract for a temperature reader returning an array of current values alongside a channel
 * count, with unit, rate and sensitivity settings.
 */
namespace InstrumentInterface
{
    public interface ITempReader
    {
        int UnitOfMeasure { get; set; }
        int Channels { get; }
        double[] CurrentValue { get; }
        double Rate { get; set; }
        double Sensitivity { get; set; }        
    }
}
