/*
 * Drives one line of the statistics feed. On Start it places its three labels from right to left.
 * It also animates its fade-in pop and its timed fade-out. It is destroyed either when that fade
 * ends or when it rises above the handler's DeadEnd transform, and OnDestroy then removes it from
 * the handler's list.
 */
using UnityEngine;
using System.Collections;

public class GameStatisticsLineScript : MonoBehaviour
{
	
	UILabel targetLabel;
	UILabel messageLabel;
	UILabel senderLabel;

	Camera nguiCamera;

	float targetLabelWidth;
	float messageLabelWidth;
	float senderLabelWidth;

	Vector3 targetLabelScreenPos;
	Vector3 messageLabelScreenPos;
	Vector3 senderLabelScreenPos;

	Vector3 targetLabelScreenPos_modified;
	Vector3 messageLabelScreenPos_modified;
	Vector3 senderLabelScreenPos_modified;
	
	GameStatisticsHandler gameStatisticsHandler;
	Transform deadEnd;
	/// <summary>
	/// Gap in local units between neighbouring labels, used by ManageLabelSpacing.
	/// </summary>
	int paddingBetweenLabels = 10;
	
	void Start()
	{
		nguiCamera = transform.root.transform.Find("Camera").camera;

		gameStatisticsHandler = GameObject.FindWithTag("StatisticsPanel").GetComponent<GameStatisticsHandler>();
		deadEnd = gameStatisticsHandler.transform.Find("Panel_Limits/DeadEnd"); 

		targetLabel = transform.FindChild("Target_Label").GetComponent<UILabel>();
		messageLabel = transform.FindChild("Message_Label").GetComponent<UILabel>();
		senderLabel = transform.FindChild("Sender_Label").GetComponent<UILabel>();

		// Widths are read once. SetupNewLine has already set the label texts in the same frame as
		// the Instantiate call.
		targetLabelWidth = targetLabel.width;
		messageLabelWidth = messageLabel.width;
		senderLabelWidth = senderLabel.width;

		ManageLabelSpacing();
	}
	
	void Update()
	{
        // The handler's grid shift pushes lines upward; past the dead end a line is destroyed
        // without fading.
        if (transform.position.y > deadEnd.position.y)
        {
            Destroy(gameObject);
        }

	}

	internal void ManageLabelSpacing()
	{
		
		// Layout runs right to left from the target label. Example: a target at x 200 with width
		// 80 puts the message at 110, and a message width of 60 then puts the sender at 40.
		messageLabel.transform.localPosition = new Vector3(targetLabel.transform.localPosition.x - targetLabelWidth - paddingBetweenLabels, messageLabel.transform.localPosition.y, messageLabel.transform.localPosition.z);
		senderLabel.transform.localPosition = new Vector3(messageLabel.transform.localPosition.x - messageLabelWidth - paddingBetweenLabels, senderLabel.transform.localPosition.y, senderLabel.transform.localPosition.z);

	}

	internal IEnumerator ShiftThisLine(float shiftTime)
	{

		TweenPosition shiftLine = TweenPosition.Begin(gameObject, 0.15f, new Vector3(this.transform.localPosition.x, this.transform.localPosition.y + 35.0f, this.transform.localPosition.z));
		shiftLine.method = UITweener.Method.EaseIn;
		shiftLine.from = this.transform.localPosition;
		yield return new WaitForSeconds(0.15f);
		gameStatisticsHandler.statisticsLine_List.Add(gameObject);
	}

	internal void LineRemoveAfterSeconds(int timer)
	{
		Invoke("RemoveLine", timer);
	}

	internal void RemoveLine()
	{
		foreach (Transform t in this.transform)
		{
			TweenAlpha alphaTweener = TweenAlpha.Begin(t.gameObject, 0.8f, 0.0f);
			alphaTweener.from = 1.0f;
			// Of the three labels SetupNewLine fills, only Message_Label contains a capital M. So
			// only one tween's end calls DestroyLine, and the line is destroyed once.
			if (t.name.Contains("M"))
			{
				alphaTweener.callWhenFinished = "DestroyLine";
				alphaTweener.eventReceiver = gameObject;
			}
		}
	}

	internal void FadeInThisLine()
	{
		foreach (Transform t in this.transform)
		{
			TweenAlpha alphaTweener = TweenAlpha.Begin(t.gameObject, 0.2f, 1.0f);
			alphaTweener.from = 0.0f;
		}

		// Pops the line from 0.65 to 0.8 scale; RescaleDown then brings it back to the 0.65 set by
		// SetupNewLine.
		TweenScale scaleTweener = TweenScale.Begin(gameObject, 0.2f, new Vector3(0.8f, 0.8f, 0.8f));
		scaleTweener.from = new Vector3(0.65f, 0.65f, 0.65f);
		scaleTweener.method = UITweener.Method.EaseOut;
		scaleTweener.callWhenFinished = "RescaleDown";
		scaleTweener.eventReceiver = gameObject;
	}

	void RescaleDown()
	{
		TweenScale scaleTweener = TweenScale.Begin(gameObject, 0.2f, new Vector3(0.65f, 0.65f, 0.65f));
		scaleTweener.from = new Vector3(0.8f, 0.8f, 0.8f);
		scaleTweener.method = UITweener.Method.EaseIn;
	}

	internal void DestroyLine()
	{
		Destroy(gameObject);
    }
    void OnDestroy()
    {
        // Runs on both destroy paths, so this line never stays in the handler's list.
        gameStatisticsHandler.statisticsLine_List.Remove(gameObject);
    }
}
