/*
 * Adds text to a sibling text list and fades the list in if it is hidden. The list fades out and
 * deactivates 5 seconds after the last message.
 */
using UnityEngine;

public class GameStatisticsInput : MonoBehaviour
{
    UITextList uiTextList;
	// Use this for initialization
	void Start () {
        uiTextList = (transform.parent.transform.FindChild("Text List").GetComponent<UITextList>());
        uiTextList.name = "NotifyList";
	}
    internal void UpdateGameStatistics(string text)
    {
        uiTextList.Add(text);
        if (!uiTextList.gameObject.activeSelf)
        {
            uiTextList.gameObject.SetActive(true);
            TweenAlpha alphaTweener = TweenAlpha.Begin(uiTextList.gameObject, 0.5f, 1.0f);
            alphaTweener.from = 0.0f;
            alphaTweener.eventReceiver = gameObject;
            alphaTweener.callWhenFinished = "FadeInComplete";
        }
        // Cancelling first and then invoking again restarts the countdown, so each new message
        // keeps the list visible for another 5 seconds.
        CancelInvoke("DisableChatAfterYield");
        Invoke("DisableChatAfterYield", 5.0f);
    }

    void FadeOutComplete(UITweener tweener)
    {
        uiTextList.gameObject.SetActive(false);
    }

    void DisableChatAfterYield()
    {
        TweenAlpha alphaTweener = TweenAlpha.Begin(uiTextList.gameObject, 0.5f, 0.0f);
        alphaTweener.from = 1.0f;
        alphaTweener.eventReceiver = gameObject;
        // FadeOutComplete deactivates the list when the 0.5-second fade ends, so the next message
        // takes the fade-in path again.
        alphaTweener.callWhenFinished = "FadeOutComplete";
    }
}
