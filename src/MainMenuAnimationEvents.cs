/*
 * Three public no-argument methods, each playing one title-screen sound on the foreground channel
 * through AudioManager.
 */
using UnityEngine;

public class MainMenuAnimationEvents : MonoBehaviour
{
    public void playSlashSound()
    {
        AudioManager.Instance.play("title/slice", AudioType.foreground);
    }
    
    public void playMummyLaugh()
    {
        AudioManager.Instance.play("title/mummy-moan", AudioType.foreground);
    }
    
    public void playBrideLaugh()
    {
        AudioManager.Instance.play("title/bride-laugh", AudioType.foreground);
    }
}
