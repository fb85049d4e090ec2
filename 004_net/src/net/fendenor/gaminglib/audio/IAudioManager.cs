using UnityEngine;

namespace net.fendenor.gaminglib.audio
{
  /// <summary>
  /// Playback contract for sound effects and music, addressed by string key or by a direct clip.
  /// </summary>
  public interface IAudioManager
  {
    void Initialize();
    /// <summary>
    /// With oneShot true the effect is played as a one-off; with false it can be stopped later
    /// through StopSfx. With loop true it repeats until StopSfx, whatever oneShot says.
    /// </summary>
    void PlaySfx(string key, bool oneShot = true, bool loop = false);
    void PlaySfx(AudioClip audioClip, bool oneShot = true, bool loop = false);
    /// <summary>
    /// Takes any number of keys through params; callers pass the set that one sound is picked from.
    /// </summary>
    void PlayRandomSfx(params string[] keys);
    void StopSfx(string key);
    void PlayMusic(string key);
    void StopMusic(string key);
    /// <summary>
    /// Fades the named music track out over duration seconds instead of cutting it off.
    /// </summary>
    void StopMusicByDecreasingVolume(string key, float duration);
    void AdjustMusicVolume(float value, float duration = 0f);
    void Mute(bool mute);
  }
}
