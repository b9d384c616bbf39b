using System;

namespace InstrumentInterface
{
    /// <summary>
    /// Thrown when a single threaded instrument method is invoked while the instrument is busy.
    /// </summary>
    public class InstrumentBusy : SystemException
    {
    }
}
