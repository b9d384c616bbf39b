using System.Collections.Generic;
using ParamObj;

namespace InstrumentInterface
{
    /// <summary>
    /// Each classes that wishes to participate in an instrument operation should implement this method.
    /// </summary>
    public interface IPipelineStage
    {
        int ID { get; }
        string Name { get; }
        PipelineStatus Execute(IInstrument InstrumentObject);
        event HasChangedHandler StateChange;
    }
	
	/// <summary>
	/// A pipeline is itself a stage, so one pipeline can be nested as a stage inside another.
	/// </summary>
	public interface IPipeline : IPipelineStage, IList<IPipelineStage>
	{
		/// <summary>
		/// This method gets invoked by the instrument before the pipeline will be executed..
		/// </summary>
		/// <returns></returns>
		bool Prepare(IInstrument Instrument);
		/// <summary>
		/// Receives the status the pipeline ended with, so clean up can differ after an Abort.
		/// </summary>
		bool CleanUp(IInstrument Instrument, PipelineStatus Status);
	}  
}
