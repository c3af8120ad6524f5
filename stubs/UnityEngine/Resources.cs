// Stand-in for the engine (Unity): Resources, the assets the host registered; missing art and sound are blank placeholders.
using System;

namespace UnityEngine {
	public static class Resources {
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance) {
			if (EngineHost.assets.TryGetValue(path, out Object asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
			Type placeholder = systemTypeInstance;
			if (placeholder == typeof(Object)) placeholder = path.StartsWith("Movies/") ? typeof(MovieTexture) : null;
			if (placeholder != typeof(AudioClip) && placeholder != typeof(Sprite) && placeholder != typeof(Texture) && placeholder != typeof(Texture2D) && placeholder != typeof(MovieTexture)) return null;
			Object blank = (Object)Activator.CreateInstance(placeholder, true);
			blank.name = path.Substring(path.LastIndexOf('/') + 1);
			// The blank is cached, so a later load of this path and type returns the same object.
			// Unity would give null.
			EngineHost.assets[path] = blank;
			return blank;
		}
	}
}
