// Stand-in for the NCMB SDK and server: a call of a server script, its parameters in the query.
using System.Collections.Generic;

namespace NCMB {
	public class NCMBScript {
		public enum MethodType {
			POST
		}

		readonly string scriptName;

		public NCMBScript(string scriptName, MethodType method) {
			this.scriptName = scriptName;
		}

		public void ExecuteAsync(IDictionary<string, object> header, IDictionary<string, object> body, IDictionary<string, object> query, NCMBExecuteScriptCallback callback) {
			var q = new Dictionary<string, string>();
			if (query != null)
				foreach (var kv in query)
					q[kv.Key] = kv.Value.ToString();
			NCMBServer.Call(() => NCMBServer.Script(scriptName, q), (r, e) => callback(r, e));
		}
	}
}
