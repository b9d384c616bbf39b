/*
 * Contract for a sipper pump with events for initialization, start and stop, and operations that
 * sip, draw an air gap, rinse, or pump by steps or by time in a chosen direction. Most operations
 * come in pairs, one without and one with a SipSpeed argument.
 */
using System;

namespace InstrumentInterface
{
    public delegate void PumpStartedDelegate();
    public delegate void PumpStoppedDelegate();
    public delegate void PumpInitializedDelegate();

    public interface ISipper
    {
        event PumpInitializedDelegate PumpInitializedEvent;
        event PumpStartedDelegate PumpStartedEvent;
        event PumpStoppedDelegate PumpStoppedEvent;

        string ModelNumber { get; }
        string SerialNumber { get; }
        int StepsPerMil { get; set; }

        SipDirection Direction { get; set; }

        bool IsInitialized { get; }
        bool IsPumping { get; }
        bool IsPumpingAsync { get; }

        void Init();
        bool Sip();
        bool Sip(SipSpeed speed);
        bool DrawAirGap();
        bool DrawAirGap(SipSpeed speed);
        bool Rinse();
        bool Rinse(SipSpeed speed);
        bool StartSipping();
        bool StartSipping(SipSpeed speed);
        bool StopSipping();
        bool PumpSteps(SipDirection direction, int numSteps);
        bool PumpSteps(SipDirection direction, int numSteps, SipSpeed speed);
        bool PumpTime(SipDirection direction, double duration);
        bool PumpTime(SipDirection direction, double duration, SipSpeed speed);

        /// <summary>
        /// Text-display hooks for a simulated sipper, taking whether to clear the text and a
        /// display time.
        /// </summary>
        void SimSetSipperStatusText(String text, bool clear, Int32 displayTime);
        void SimSetSipperDetailsText(String text, bool clear, Int32 displayTime);
        void SaveCalibration();
    }
}
