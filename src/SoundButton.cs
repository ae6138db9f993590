/*
 * Plays a configurable sound, chosen by group and name, through the audio manager on each click.
 */
using UnityEngine;

public class SoundButton : MonoBehaviour
{
	public string ClickSoundGroup = "Sounds";
	public string ClickSoundName = "tap";

	public void OnClick()
	{
		InstancesManager.AudioManager.PlaySoundInGroup(ClickSoundGroup, ClickSoundName);
	}
}
