// Stand-in for the NCMB SDK and server: a member of the "user" class, with sign up, log in, log out
// and the current user.
namespace NCMB {
	public class NCMBUser : NCMBObject {
		internal static NCMBUser current;

		public NCMBUser() : base("user") { }

		public string UserName {
			get { return ContainsKey("userName") ? (string)this["userName"] : null; }
			set { this["userName"] = value; }
		}

		// Sent with the sign up, never stored on the object
		public string Password { get; set; }

		public static NCMBUser CurrentUser {
			get {
				NCMBServer.Sync();
				return current;
			}
		}

		public void SignUpAsync(NCMBCallback callback) {
			string password = Password;
			Send(sent => {
				sent.Add(new NCMBOp("password", "Set", password));
				return NCMBServer.SignUp(sent);
			}, e => {
				if (e == null)
					current = this;
				if (callback != null)
					callback(e);
			});
		}

		public static void LogInAsync(string userName, string password, NCMBCallback callback) {
			NCMBServer.Call(() => NCMBServer.LogIn(userName, password), (r, e) => {
				if (e == null) {
					var user = new NCMBUser();
					user._mergeFromServer(r, true);
					current = user;
				}
				if (callback != null)
					callback(e);
			});
		}

		public static void LogOutAsync(NCMBCallback callback) {
			NCMBServer.Call(() => true, (r, e) => {
				if (e == null)
					current = null;
				if (callback != null)
					callback(e);
			});
		}

		public static void LogOutAsync() {
			LogOutAsync(null);
		}
	}
}
