using System;

namespace InstrumentInterface
{
	public enum InstrumentStatus
	{
		/// <summary>
		/// Every error status is negative, so a check for less than zero catches all of them.
		/// </summary>
		NotAtSetTemperature = -3,
		CommunicationError = -2,
		TimeoutError = -1,
		Ready = 0,
		Busy = 1
	}

    public enum OperationEventType
    {
		Error = 0,
        Started = 1,
        Progress = 2,
        ProgressEx = 3,
        Completion = 4,
        Abort = 5
    }

    #region Operation result (return value) enums
    
	/// <summary>
	/// Only Success is zero, so any non-zero value means the operation did not succeed.
	/// </summary>
	public enum OperationStatus
	{
		Success = 0,
		UserCanceledCollect = 1,
		Error = 2,
		Failed = 3
	}

	/// <summary>
	/// Pipelines now have the ability to abort based on the return value of individual pipeline stages
	/// </summary>
	public enum PipelineStatus
	{
		Continue = 0,
		Complete = 1,
		Abort = 2,
		SkipStage = 3,
		Restart = 4
	}

	#endregion
}
