using System;
using ParamObj;

namespace InstrumentInterface
{
	/// <summary>
	/// Interface representing instrument ...
	/// </summary>                                
	public interface IInstrument : IDevice
	{
		/// <summary>
		/// hmm... something to the effect that the instrument object can store the outcome of the last instrument collect operation.
		/// It remains to be seen wether accessing this property will really remain to be the best way to poll an object
		/// to determine its outcome status, but so far it seems the most appropriate way to do that, especially 
		/// if the instrument object is computer on a different machine then the client that invoked the collect operation
		/// In the fact of all that it is probably worthwhile to continue the concept of providing feedback to the user via the 
		/// stateChange event, or otherwise, its just that this mechanism might become obsolete after we remove the GUI from the client application.
		/// </summary>
		OperationStatus LastOperationStatus { get; set; }

        /// <summary>
        /// if instrument failed this is where the error information would be stored. 
        /// it's an array of strings but maybe should be struct type object eventually
        /// </summary>
		object LastOperationError { get; set; }

		/// <summary>
		/// Indicates how much progress the instrument has made on the current operation. Since the current operation
		/// may be clearing the status buffer, inserting a sample, returning a sample or collecting a scan, the value represented by
		/// this property represents the combined values of all the possible representations Clear % Complete, Insert % complete Return % complete etc.
		/// The GUI client may choose to calculate a specific value based on the current instrument state, in this case specifically
		/// for the purpose, or any other value based any algorithm that he may choose.
		/// </summary>
		double PercentComplete { get; set; }
		
		/// <summary>
		/// sometimes we need to return the results of a scan that is not saved in the instrument because
		/// we execute it from a pipeline and save it only after we check if the peak height is not zero.
		/// </summary>
		object MostRecentPipelineResult { get; set; }			
		
		/// <summary>
		/// How would you like to setup your instrument today, sir?
		/// </summary>
		IPipeline Pipeline { get; set; }

		/// <summary>
		/// Access data about potential instrument collect and aspirate commands. Contains information such as subtype information.
		/// </summary>
		ReadOnlyCollectionOfParamObjs ParameterObjects { get; }

		/// <summary>
		/// Returns true if halt was initiated
		/// </summary>
		bool Halted { get;}
		/// <summary>
		/// Returns false when the halt does not finish within the timeout.
		/// </summary>
		bool WaitHalt(int timeout);

		/// <summary>
		/// Clears the halt so that a later Start is not stopped at once.
		/// </summary>
		void ResetHalt();

		PipelineStatus TopPipelineStatus
		{
			get;
			set;
		}

		object AppContext { get; }
		InstrumentStatus Status { get;	}

		bool AddParameterObject(string Name, ParamObject PO);
		bool RemoveParameterObject(string Name);
		ParamObject GetParameterObject(string POName);
		void Halt();
		/// <summary>
		/// With false the call is expected to run to the end before it returns; with true it
		/// returns early and completion comes through CompleteCollect.
		/// </summary>
		bool Start(bool DoAsyncOperation);
		ICreateAble GetDataFactory();
		IPipeline GetNamedPipeline(string PipelineName);
		/// <summary>
		/// The pipeline passed in is meant to be cloned, so later use of the name does not share
		/// state with the caller's copy.
		/// </summary>
		bool AddNamedPipeline(string PipelineName, IPipeline cloneablePipeline);
		IEditMeasureSettings GetSettingsEditor(int TypeOfEditorHint);
			
		void AppendInstrSettingsForReports(Object idv);
		object GetPseudoDataVector();
		
		// Events
		event BeginHandler BeginCollect;
		event CompleteHandler CompleteCollect;

		/// <summary>
		/// Changes in configuration state of a device or instrument. Examples are a down-arm moving to its raised position,
		/// the user activating a sip by pressing the sipper switch, an arm changing from the home to raised position, a heater 
		/// reaching its target temperature, etc.
		/// </summary>
		event HasChangedHandler StateChange;
	}
}
