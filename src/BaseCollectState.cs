/*
 * Abstract per-request state for collect operations, adding cancel, busy, error, async-operation
 * and pipeline fields to a ParamObject.
 */
using System;
using System.ComponentModel;
using ParamObj;

namespace InstrumentInterface
{
	public abstract class BaseCollectState : ParamObject
	{
		public Guid requestID;
		public AsyncOperation asyncOp;
		public Exception ex;
		public bool canceled;
		public bool busy;
		public IPipeline Pipeline;

		public BaseCollectState()
		{
			// Each instance gets a fresh identifier when it is constructed.
			requestID = Guid.NewGuid();
		}
	}
}
