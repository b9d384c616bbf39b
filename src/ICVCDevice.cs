/*
 * Contract exposing only a read-only CVCSerialNumber string.
 */
namespace InstrumentInterface
{
    public interface ICVCDevice
    {
        string CVCSerialNumber { get; }
    }
}
