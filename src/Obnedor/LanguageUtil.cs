using UnityEngine;

namespace Obnedor {
	public class LanguageUtil {
		public static T ChoseByLanguage<T>(T jp, T world) {
#if OBNEDOR_TARGET_JAPAN
			return jp;
#else
			return world;
#endif
		}
	}
}
