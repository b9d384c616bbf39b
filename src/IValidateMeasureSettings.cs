/*
 * Contract for checking, given an application context, whether settings controls are valid and
 * whether they changed.
 */
using System;
using System.Windows.Forms;
using ParamObj;

namespace InstrumentInterface
{
    public interface IValidateMeasureSettings
    {
        bool AreControlContentsValid(Object AppContext);
        bool SettingsHaveChanged(Object AppContext);
    }
}
