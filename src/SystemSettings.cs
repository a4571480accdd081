/*
 * Keeps one settings object, created on first read of instance, with defaults of language "en",
 * both volumes at 1 and cloudSave 1. SoundSettings copies its two volumes, or any given pair, into
 * MasterAudio's sound and music levels.
 */
namespace SystemSettings {
	public class SettingData {
		private static SettingData _instance = null;

		public string language = "en";
		public float sfxVolume = 1f;
		public float musicVolume = 1f;
		public int cloudSave = 1;

		public static SettingData instance{
			get{
				if(_instance == null){
					_instance = new SettingData();
				}
				return _instance;
			}
		}
	}

	public static class SoundSettings {
		public static void updateVolume() {
			updateVolume(SettingData.instance.sfxVolume, SettingData.instance.musicVolume);
		}

		public static void updateVolume(float sfx, float music) {
			MasterAudio.SoundVolume = sfx;
			MasterAudio.MusicVolume = music;
		}
	}
}
