// Stand-in for the MasterAudio library: sounds and playlists are printed, volumes kept.
using System;

public static class MasterAudio {
	public static float SoundVolume = 1f, MusicVolume = 1f;

	public static void PlaySoundAndForget(string sound) {
		Console.WriteLine("Sound: " + sound);
	}

	public static void PlaySoundAndForget(string sound, float volume, float pitch) {
		Console.WriteLine("Sound: " + sound);
	}

	public static void ChangePlaylistByName(string playlist, bool playFirstClip) {
		Console.WriteLine("Playlist: " + playlist);
	}
}
