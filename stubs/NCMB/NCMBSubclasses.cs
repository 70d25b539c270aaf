// Stand-in for the NCMB SDK and server: the built-in classes a find response can name; nothing
// here stores them.
namespace NCMB {
	public class NCMBRole : NCMBObject {
		public NCMBRole() : base("role") { }
	}

	public class NCMBInstallation : NCMBObject {
		public NCMBInstallation() : base("installation") { }
	}

	public class NCMBPush : NCMBObject {
		public NCMBPush() : base("push") { }
	}

	public class NCMBFile : NCMBObject {
		public NCMBFile() : base("file") { }
	}
}
