// Stand-in for the outside library ParamObj, which can't be had here. It holds only what
// InstrumentInterface uses.
namespace ParamObj
{
    /// <summary>
    /// An object that can make a new object of its own kind.
    /// </summary>
    public interface ICreateAble
    {
        object CreateNewObject();
    }

    /// <summary>
    /// Marks an object that is not to be copied deeply.
    /// </summary>
    public interface IDoNotDeepCopy
    {
    }

    /// <summary>
    /// Base for the named parameter objects an instrument owns.
    /// </summary>
    public class ParamObject : ICreateAble
    {
        /// <summary>
        /// A copy of this object, of the same runtime type, with the same field values.
        /// </summary>
        public virtual object CreateNewObject()
        {
            return MemberwiseClone();
        }
    }
}
