/*
 * Parses avatar item names that start with PREFIX. The text after the prefix, up to the first
 * SEPARATOR, is parsed as an IconItemType, and the text after that separator is the resource file
 * name.
 */
namespace Obnedor {
	using UnityEngine;
	using Object = UnityEngine.Object;
    public class AvatarUtil {
        public const string PREFIX = "fi_";
        public const string SEPARATOR = "_";

        public static IconItemType GetItemType(string name) {
            if (string.IsNullOrEmpty(name)) {
                return IconItemType.unknown;
            }

            // Drops the first PREFIX.Length characters. For example, "fi_abc_02" becomes "abc_02"
            // and then "abc"; if the enum has no such name, the parse fails and the result is
            // unknown.
            name = name.Substring(PREFIX.Length, name.Length - PREFIX.Length);
            int separatorIndex = name.IndexOf(SEPARATOR);
            if (separatorIndex > 0) {
                name = name.Substring(0, separatorIndex);
            }

            IconItemType type = IconItemType.unknown;
            try {
                type = (IconItemType) System.Enum.Parse(typeof(IconItemType), name);
            }
            catch {
                type = IconItemType.unknown;
            }

            return type;
        }

        public static IconItemType GetRandomItemType() {
            // Random.Range with int bounds excludes its maximum, so the value runs from 1 to one
            // less than the count of enum names and is never 0.
            int value = Random.Range(1, System.Enum.GetNames(typeof(IconItemType)).Length);
            return (IconItemType) value;
        }

        /// <summary>
        /// 実際のリソースのファイル名に変換する。
        /// </summary>
        public static string GetResourceFilename(string name) {
            if (string.IsNullOrEmpty(name)) {
                return string.Empty;
            }

            name = name.Substring(PREFIX.Length, name.Length - PREFIX.Length);
            int separatorIndex = name.IndexOf(SEPARATOR);
            if (separatorIndex > 0) {
                // For "fi_abc_02" this yields "02". When no separator follows the prefix, the
                // whole remainder is returned.
                name = name.Substring(separatorIndex + 1, name.Length - separatorIndex - 1);
            }

            return name;
        }
    }
}
