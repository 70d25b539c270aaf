// Stand-in for the Unity engine: TextAsset, a file under Resources read as bytes or UTF-8 text.
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		readonly byte[] m_Bytes;

		internal TextAsset(string name, byte[] bytes) {
			objName = name;
			m_Bytes = bytes;
		}

		public byte[] bytes {
			get { return m_Bytes; }
		}

		public string text {
			get { return Encoding.UTF8.GetString(m_Bytes); }
		}
	}
}
