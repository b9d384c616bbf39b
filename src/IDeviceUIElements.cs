using System.Windows.Forms;

namespace InstrumentInterface
{
	/// <summary>
	/// Summary description for IDeviceUIElements.
	/// </summary>
	public interface IDeviceUIElements
	{
		/// <summary>
		/// Images are returned as object, so callers must cast them to the type they expect.
		/// </summary>
		object GetImage(int ImageID);
		string GetString(int StringID);		
	}
}
