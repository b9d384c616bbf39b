/*
 * Contract for an autosampler whose tray holds separate sample and standard positions, each
 * tracked as a current position plus an array of enabled ones, with commands for moving, the
 * probe, rinsing and the pump.
 */
namespace InstrumentInterface
{
    public interface IAutosamplerDeviceHandler
    {
        /// <summary>
        /// 1-based index
        /// </summary>
        int CurrentSamplePosition { get; set; }

        /// <summary>
        /// 1-based index
        /// </summary>
        int[] EnabledSamplePositions { get; set; }

        /// <summary>
        /// 1-based index
        /// </summary>
        int CurrentStandardPosition { get; set; }

        /// <summary>
        /// 1-based index
        /// </summary>
        int[] EnabledStandardPositions { get; set; }

        /// <summary>
        /// Count of tray positions, kept apart from the enabled-position arrays.
        /// </summary>
        int TrayPositions { get; set; }

        void MoveHome();
        void Park();
        void MoveFirstSample();
        void MoveNextSample();
        void MoveFirstStandard();
        void MoveNextStandard();
        void ProbeUp();
        void ProbeDown();
        void Rinse();
        void PumpOff();

        void MoveToPreviousBlank();
    }
}
