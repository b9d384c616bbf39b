/*
 * Low-level access: commands and firmware downloads sent to a named device that return text
 * responses, plus summed scan reads.
 */
namespace InstrumentInterface
{
    public interface IRawDevice
    {
        bool WriteCmd(string deviceName, string cmd, out string response);
        bool DownloadFirmware(string deviceName, string cmd, string firmware, out string response);
        bool ReadScans(int NumScans, out int[] summedScans);
    }
}
