// Stand-in for the outside library NorleriaDefines, which can't be had here. It holds only the
// attributes InstrumentInterface uses.
using System;

namespace NorleriaDefines
{
    public class PersistOnlyAttribute : Attribute
    {
    }

    public class AccessOnlyAttribute : Attribute
    {
    }

    public class ParamAttribute : Attribute
    {
    }
}
