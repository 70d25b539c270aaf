// Stand-in for the NCMB SDK and server: the error a request or a missing field reports.
using System;

namespace NCMB {
	public class NCMBException : Exception {
		// The session or signature was refused
		public static readonly string INCORRECT_HEADER = "E401001";

		public string ErrorCode { get; set; }
		public string ErrorMessage { get; set; }

		public NCMBException(string message) : base(message) {
			ErrorMessage = message;
		}
	}
}
