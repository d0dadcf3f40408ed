#if UNITY_EDITOR
using System.Collections.Generic;
using System.Text;

namespace Obnedor.Ads {
// PlistMakerクラス
// 概要：Plist作成クラス
// 詳細：Plist(ios/Info.plist)用のテキストを作成する機能
public class PlistMaker {
	private const string INDENT_TEXT = "  ";
	private StringBuilder m_Builder;
	private int m_Indent;

	public PlistMaker() {
		m_Builder = new StringBuilder();
		m_Indent = 0;
	}

	private string Indent {
		get {
			string indentString = string.Empty;
			for (int i = 0; i < m_Indent; i++) {
				indentString += INDENT_TEXT;
			}

			return indentString;
		}
	}

	public void AddKey(string value) {
		m_Builder.AppendFormat("{0}<key>{1}</key>\n", Indent, value);
	}

	public void AddString(string value) {
		m_Builder.AppendFormat("{0}<string>{1}</string>\n", Indent, value);
	}

	public void AddTag(string tag, string value) {
		m_Builder.AppendFormat("{0}<{1}>{2}</{1}>\n", Indent, tag, value);
	}

	public void BeginTag(string tag) {
		m_Builder.AppendFormat("{0}<{1}>\n", Indent, tag);
		AddIndent();
	}

	public void EndTag(string tag) {
		DecIndent();
		m_Builder.AppendFormat("{0}</{1}>\n", Indent, tag);
	}

	public void AddIndent() {
		m_Indent++;
	}

	public void DecIndent() {
		m_Indent--;
		if (m_Indent < 0) {
			m_Indent = 0;
		}
	}

	public void SetIndent(int indent) {
		m_Indent = indent;
		if (m_Indent < 0) {
			m_Indent = 0;
		}
	}

	public int GetIndent() {
		return m_Indent;
	}

	public void Clear() {
		m_Builder.Remove(0, m_Builder.Length);
		m_Indent = 0;
	}

	public override string ToString() {
		string resultString = Indent + "<plist>\n";
		resultString += m_Builder.ToString();
		resultString += "\n" + Indent + "</plist>";

		return resultString;
	}
}
} // namespace Obnedor.Ads
#endif // UNITY_EDITOR
