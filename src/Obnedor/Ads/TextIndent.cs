/*
 * Tracks a nesting level and renders it as a prefix of two spaces per level, built fresh on each
 * Spacer read; negative levels give an empty prefix.
 */
namespace Obnedor.Ads {
/// <summary>
/// プリフィックスを管理するクラス
/// プリフィックス：コメントの前に指定する記号
/// インデントを操作することで、プリフィックスの後に存在する文言をすべて下げることができる。
/// </summary>
public class TextIndent {
	const string INDENT_STRING = "  ";

	int indent;

	public TextIndent() {
	}

	public int Indent {
		get {
			return indent;
		}
		set {
			indent = value;
		}
	}

	public string Spacer {
		get {
			string spacer = string.Empty;
			for (int i = 0; i < indent; i++) {
				spacer = spacer + INDENT_STRING;
			}
			return spacer;
		}
	}

	public void Reset() {
		indent = 0;
	}
}
} // namespace Obnedor.Ads
