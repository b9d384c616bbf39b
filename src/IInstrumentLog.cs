/*
 * Contract for an instrument log file that can be enabled, queried and appended to.
 */
namespace InstrumentInterface
{
    public interface IInstrumentLog
    {
        string LogFilename { get; }
        bool Append(string entry);        
        bool IsEnabled();
        bool Enable(bool on_off);        
    }        
}
