// STAND-IN for the OLE DB Data Link dialog (MSDASC.DataLinks, a COM component, Windows only).
// No OLE DB provider can be installed here (Mono has no OLE DB), so each prompt fails as the
// dialog does on a machine without one: a COMException with REGDB_E_CLASSNOTREG, which the
// caller answers by letting the user type the connection string.
using System.Runtime.InteropServices;

namespace MSDASC
{
    public class DataLinks
    {
        private const int REGDB_E_CLASSNOTREG = -2147221164;

        public object PromptNew()
        {
            throw new COMException("No OLE DB provider is installed.", REGDB_E_CLASSNOTREG);
        }

        public bool PromptEdit(ref object connection)
        {
            throw new COMException("No OLE DB provider is installed.", REGDB_E_CLASSNOTREG);
        }
    }
}
