using System;
using System.Collections.Generic;

using ParamObj;
using NorleriaDefines;

namespace InstrumentInterface
{
    /// <summary>
    /// Base for pipelines made of a list of stages; a pipeline can itself be used as a stage.
    /// </summary>
    public abstract class BasePipeline : IPipeline, IPipelineStage, IList<IPipelineStage>
    {
        #region Members

        List<IPipelineStage> m_List;

        protected int m_ID;
        protected string m_Name;
        #endregion Members

        #region ctor

        public BasePipeline()
        {
            m_List = new List<IPipelineStage>();
        }

        public BasePipeline(IList<IPipelineStage> lst)
        {
            // Copies the given stages and subscribes to their StateChange, as Add and Insert do.
            m_List = new List<IPipelineStage>(lst);
            foreach (IPipelineStage ps in m_List)
            {
                ps.StateChange += new HasChangedHandler(this.OnStateChange);
            }
        }

        #region state ops
        /// <summary>
        /// default behavior is to prepare any pipelines that may be in the list
        /// </summary>
        /// <param name="Instrument"></param>
        /// <returns></returns>
        public virtual bool Prepare(IInstrument Instrument)
        {
            bool bRet = true;
            // by default - this is the "pipeline" collection that the owner or 
            // someone running the pipeline just wants to run "something".
            foreach (IPipelineStage st in m_List)
            {
                if (st is IPipeline)
                {
                    IPipeline ip = st as IPipeline;
                    // The &= means every nested pipeline is prepared, even after one has failed.
                    bRet &= ip.Prepare(Instrument);
                }
            }
            return bRet;
        }

        /// <summary>
        /// default behavior is to cleanup any pipelines that may be in the list
        /// </summary>
        /// <state>the cleanup phase of the instrument state</state>
        /// <param name="Instrument"></param>
        /// <returns></returns>
        public virtual bool CleanUp(IInstrument Instrument, PipelineStatus Status)
        {
            bool bRet = true;
            foreach (IPipelineStage st in m_List)
            {
                if (st is IPipeline)
                {
                    IPipeline ip = st as IPipeline;
                    bRet &= ip.CleanUp(Instrument, Status);
                }
            }
            return bRet;
        }
        #endregion
        #endregion ctor

        #region IPipelineStage Members

        int IPipelineStage.ID
        {
            get { return m_ID; }
        }

        string IPipelineStage.Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// The stages are run in a loop. Restart starts again from the first stage, and Continue
        /// after a full pass also loops again, so a pass ends only with Abort, Complete or another
        /// status.
        /// </summary>
        PipelineStatus IPipelineStage.Execute(IInstrument InstrumentObject)
        {
            PipelineStatus status = PipelineStatus.Abort;
            do
            {
                foreach (IPipelineStage ps in this)
                {
                    if (InstrumentObject.Halted)
                    {
                        status = PipelineStatus.Abort;
                        break;
                    }
                    else if (status == PipelineStatus.SkipStage)
                    {
                        status = PipelineStatus.Continue;
                    }
                    else
                    {
                        status = ps.Execute(InstrumentObject);
                        if ((status == PipelineStatus.Abort) || (status == PipelineStatus.Complete))
                        {
                            break;
                        }
                        else if (status == PipelineStatus.Restart)
                        {
                            break;
                        }
                    }
                }
            } while ((status == PipelineStatus.Continue) || (status == PipelineStatus.Restart));

            // Cleans up with the local status, but returns the instrument's TopPipelineStatus,
            // which the stages are expected to set.
            CleanUp(InstrumentObject, status);
            return InstrumentObject.TopPipelineStatus;
        }

        public virtual event HasChangedHandler StateChange;

        protected void OnStateChange(object sender, OperationEventArgs change)
        {
            if (StateChange != null)
            {
                StateChange(this, change);
            }
        }
        #endregion

        #region IList<IPipelineStage> Members

        /// <summary>
        /// Retrieves the index of a specific item.
        /// </summary>
        /// <param name="item">The object to locate</param>
        /// <returns>The index of <paramref name="item"/>.</returns>
        public int IndexOf(IPipelineStage item)
        {
            return m_List.IndexOf(item);
        }

        /// <summary>
        /// Inserts <paramref name="item"/> into the <see cref="BasePipeline"/> at the specified <paramref name="index"/>.
        /// </summary>
        /// <param name="index">Index for the insert</param>
        /// <param name="item">Object to insert</param>
        public void Insert(int index, IPipelineStage item)
        {
            // Every stage in the list has its StateChange forwarded through this pipeline, so
            // nested events bubble up.
            item.StateChange += new HasChangedHandler(this.OnStateChange);
            m_List.Insert(index, item);
        }

        /// <summary>
        /// Removes the stage at the <paramref name="index"/> index.
        /// </summary>
        /// <param name="index">Index to remove</param>
        public void RemoveAt(int index)
        {
            m_List[index].StateChange -= new HasChangedHandler(this.OnStateChange);
            m_List.RemoveAt(index);
        }
        /// <summary>
        /// Gets or sets the stage at the specified index.
        /// </summary>
        /// <param name="index">Index of the item</param>
        /// <returns>PipelineStage at <paramref name="index"/>.</returns>
        public IPipelineStage this[int index]
        {
            get
            {
                return m_List[index];
            }
            set
            {
                IPipelineStage ps = value;
                // The stage being replaced is detached, as RemoveAt does.
                m_List[index].StateChange -= new HasChangedHandler(this.OnStateChange);
                ps.StateChange += new HasChangedHandler(this.OnStateChange);
                m_List[index] = (IPipelineStage)ps;
            }
        }

        #endregion

        #region ICollection<IPipelineStage> Members

        /// <summary>
        /// Adds a process to the process collection.
        /// </summary>
        /// <param name="item">stage to add.</param>
        public void Add(IPipelineStage item)
        {
            m_List.Add(item);
            item.StateChange += new HasChangedHandler(this.OnStateChange);
        }

        /// <summary>
        /// Clears the process collection.
        /// </summary>
        public void Clear()
        {
            foreach (IPipelineStage ps in m_List)
            {
                ps.StateChange -= new HasChangedHandler(this.OnStateChange);
            }
            m_List.Clear();
        }

        /// <summary>
        /// Indicates if <paramref name="item"/> exists in the collection.
        /// </summary>
        /// <param name="item"></param>
        /// <returns>true if it exists, false otherwise.</returns>
        public bool Contains(IPipelineStage item)
        {
            return m_List.Contains(item);
        }

        /// <summary>
        /// Copies the collection into an array at the specified <paramref name="arrayIndex"/>.
        /// </summary>
        /// <param name="array">Array to copy the stages into.</param>
        /// <param name="arrayIndex">Index to begin inserting objects into the array.</param>
        public void CopyTo(IPipelineStage[] array, int arrayIndex)
        {
            m_List.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of stages in the collection.
        /// </summary>
        public int Count
        {
            get { return m_List.Count; }
        }

        /// <summary>
        /// Gets whether this collection is a read-only collection.
        /// </summary>
        public bool IsReadOnly
        {
            get { return ((System.Collections.Generic.ICollection<IPipelineStage>)m_List).IsReadOnly; }
        }

        /// <summary>
        /// Remove <paramref name="item"/>
        /// </summary>
        /// <param name="item">stage to remove</param>
        /// <returns>true if successfully removed, false otherwise.</returns>
        public bool Remove(IPipelineStage item)
        {
            // The handler is detached even if the item is not in the list.
            item.StateChange -= new HasChangedHandler(this.OnStateChange);
            return m_List.Remove(item);
        }

        #endregion

        #region IEnumerable<IPipelineStage> Members

        public System.Collections.Generic.IEnumerator<IPipelineStage> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)m_List).GetEnumerator();
        }

        #endregion
    }
}
