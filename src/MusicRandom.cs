using UnityEngine;

[System.Serializable]
public class MusicRandom
{
	/// <summary>
	/// Stops each music track that is playing.
	/// </summary>
	public static void StopMusic()
	{
		for (int m = Config.MUSIC_CONTINUE; m < Config.MUSIC_CONTINUE + Config.MUSIC_TOTAL; m++) {
			GameObject go = Board.GetSound(m);
			if (go && go.audio.isPlaying) go.audio.Stop();
		}
	}
}
