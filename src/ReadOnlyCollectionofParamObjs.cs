using System.Collections.Generic;
using ParamObj;

namespace InstrumentInterface
{
	/// <summary>
	/// The whole contents are copied in at construction. Clear, Add and Remove are hidden here and
	/// do nothing, but only when called through this type; calls made through a Dictionary or
	/// IDictionary reference, or the indexer, still change the contents.
	/// </summary>
	public class ReadOnlyCollectionOfParamObjs : Dictionary<string, ParamObject>
	{
		/// <summary>
		/// This constructor basically allows you to create a collection and fully extablish it's contents.
		/// Once you accomplish that you can no longer change the contents of the dictionary.
		/// </summary>
		/// <param name="AllTheDataTheCollectionWillEverHold"></param>
		public ReadOnlyCollectionOfParamObjs(Dictionary<string, ParamObject> AllTheDataTheCollectionWillEverHold) : base(AllTheDataTheCollectionWillEverHold) { }
			
		new public void Clear() { return; }
		/// <summary>
		/// Silently ignores the entry instead of throwing, so a caller gets no sign that nothing
		/// was added.
		/// </summary>
		new public void Add(string s, ParamObject PO) { return; }
		/// <summary>
		/// Always returns false, even when the key is present.
		/// </summary>
		new public bool Remove(string s) { return false; }
	}
}
