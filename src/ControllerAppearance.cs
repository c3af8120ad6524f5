/*
 * Displays a controller icon and a channel icon chosen by index; both stay hidden until Initialize
 * is called.
 */
using UnityEngine;

public class ControllerAppearance : MonoBehaviour {

    public SpriteRenderer channel;
    public SpriteRenderer controller;
    public Sprite[] channelSprites;
    public Sprite[] controllerSprites;

    public void Start()
    {
        channel.enabled = false;
        controller.enabled = false;
    }

    public void Initialize(int controllerNum, int channelNum)
    {
        // The channel sprite is cleared first, so it stays empty when either index is -1 or
        // controllerNum is 0.
        channel.sprite = null;
        if (channel.GetComponent<CharacterSelectVisibility>())
        {
            // Visibility follows the channel's CharacterSelectVisibility for the current state,
            // and the controller renderer is then expected to carry one too.
            channel.enabled = channel.GetComponent<CharacterSelectVisibility>().IsToBeShown();
            controller.enabled = controller.GetComponent<CharacterSelectVisibility>().IsToBeShown();
        }
        else
        {
            channel.enabled = true;
            controller.enabled = true;
        }
        if (controllerNum==-1 || channelNum ==-1)
        {
            return;
        }
        controller.sprite = controllerSprites[controllerNum];
        // Controller index 0 shows a controller icon but no channel icon.
        if (controllerNum != 0)
        {
            channel.sprite = channelSprites[channelNum];
        }
	}
}
