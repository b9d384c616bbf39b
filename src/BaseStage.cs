using System;

namespace InstrumentInterface
{
    /// <summary>
    /// Base for a single pipeline step. Derived stages set m_ID and m_Name, implement Execute, and
    /// report progress through RaiseStateChange.
    /// </summary>
    public abstract class BaseStage : IPipelineStage
    {
        protected int m_ID;
        protected string m_Name;

        /// <summary>
        /// Executes the stage with the specified <paramref name="InstrumentObject"/>.
        /// </summary>
        /// <param name="InstrumentObject"></param>
        /// <returns>PipeLineStatus enumeration.</returns>
        public abstract PipelineStatus Execute(IInstrument InstrumentObject);

        /// <summary>
        /// Gets the ID of the stage.
        /// </summary>
        public int ID
        {
            get { return m_ID; }
        }

        /// <summary>
        /// Gets the Name of the stage.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// This event is used to provide status on the external devices, e.g. close to done, etc.
        /// </summary>
        public event HasChangedHandler StateChange;
        /// <summary>
        /// Method to raise the object's Changed Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="oea"></param>
        protected virtual void RaiseStateChange(object sender, OperationEventArgs oea)
        {
            HasChangedHandler handler = StateChange;
            if (handler != null)
            {
                // A containing pipeline forwards these events upward. A handler that throws is
                // ignored so the others still run.
                foreach (Delegate d in handler.GetInvocationList())
                {
                    HasChangedHandler sch = d as HasChangedHandler;
                    try
                    {
                        sch(sender, oea);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        protected BaseStage() { }
    }
}
