// Stand-in for the NCMB SDK and server: the callbacks of the requests, called on a later frame.
using System.Collections.Generic;

namespace NCMB {
	public delegate void NCMBCallback(NCMBException e);
	public delegate void NCMBQueryCallback<T>(List<T> objects, NCMBException e);
	public delegate void NCMBExecuteScriptCallback(byte[] data, NCMBException e);
}
