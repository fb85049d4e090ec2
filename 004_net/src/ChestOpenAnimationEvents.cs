/*
 * Plays a named chest sound effect through the injected audio manager when an animation event
 * calls Drop, TryingToOpen or Open.
 */
using net.fendenor.gaminglib.audio;
using strange.extensions.mediation.impl;

public class ChestOpenAnimationEvents : View
{
    [Inject]
    public IAudioManager AudioManager { get; set; }

    public void Drop()
    {
        AudioManager.PlaySfx("Chest Drop", true);
    }

    public void TryingToOpen()
    {
        AudioManager.PlaySfx("Chest Trying To Open", true);
    }

    public void Open()
    {
        AudioManager.PlaySfx("Chest Open", true);
    }
}
