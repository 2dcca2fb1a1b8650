/*
 * Shows a rising feed of three-label lines: sender, message and target. For each new entry,
 * ShiftGrid first reparents every existing line under the upper-limit transform and tweens it up
 * 25 units, carrying the lines with it. SetupNewLine then spawns the new line at the lower limit.
 * Each line handles its own fade-in and its fade-out after 10 seconds. It is destroyed when that
 * fade ends or once it rises past the dead end, and it then removes itself from
 * statisticsLine_List.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameStatisticsHandler : MonoBehaviour
{
	public GameObject statisticsLine_Prefab;
	/// <summary>
	/// Lines currently shown. SetupNewLine adds entries, and each line's OnDestroy removes its own.
	/// </summary>
	public List<GameObject> statisticsLine_List;

	int linesCreated;


	Transform gridLowerLimit;
	Transform gridUpperLimit;

	GameObject statisticsLine_GO;
	GameObject newLine;


	float timeSinceLevelLoad;
	float newLineCreateTime;
	float oldLineCreatedTime;

	void Start()
	{
		gridLowerLimit = transform.Find("Panel_Limits/LowerLimit");
		gridUpperLimit = transform.Find("Panel_Limits/UpperLimit");
		statisticsLine_GO = transform.Find("GameStatistics_Labels").gameObject;
	
	}

	void Update()
	{
		// Pressing T adds a line through the same path as a real update.
		if(Input.GetKeyDown(KeyCode.T))
		{
            UpdateGameStatistics("Test", "Test", "Test");
		}
	}

    /// <summary>
    /// The values are handed to SetupNewLine, which shows them after the shift finishes, so each
    /// call keeps its own line.
    /// </summary>
    internal void UpdateGameStatistics(string sender, string message, string target)
    {
        StartCoroutine(SetupNewLine(sender, message, target));
    }

    internal IEnumerator SetupNewLine(string sender, string message, string target)
    {
        // Waits for ShiftGrid, so the old lines have moved up before the new one appears at the
        // lower limit.
        yield return (StartCoroutine("ShiftGrid", gameObject));

        GameObject statistics_Line = (GameObject)Instantiate(statisticsLine_Prefab.gameObject);
        newLine = statistics_Line;
        statistics_Line.transform.parent = statisticsLine_GO.transform;
        statistics_Line.transform.localScale = new Vector3(0.65f, 0.65f, 0.65f);
        // The new line is parented to the labels object, not the upper limit, so it stays in place
        // until the next entry reparents it.
        statistics_Line.transform.position = gridLowerLimit.position;
        // Starts the 10-second timer after which the line fades out and is destroyed.
        statistics_Line.transform.GetComponent<GameStatisticsLineScript>().LineRemoveAfterSeconds(10);
        statistics_Line.transform.Find("Sender_Label").GetComponent<UILabel>().text = sender; 
        statistics_Line.transform.Find("Message_Label").GetComponent<UILabel>().text = message;
        statistics_Line.transform.Find("Target_Label").GetComponent<UILabel>().text = target;
        statistics_Line.transform.GetComponent<GameStatisticsLineScript>().FadeInThisLine();
        statisticsLine_List.Add(statistics_Line.gameObject);
    }

    internal IEnumerator ShiftGrid(GameObject newLine)
    {
        int i = 0;
        while (i < statisticsLine_List.Count)
        {
            // Destroyed lines compare equal to null in Unity, so they are skipped.
            if (statisticsLine_List[i])
            {
                statisticsLine_List[i].transform.parent = gridUpperLimit;
            }
            i++;
        }

        // The upper limit keeps climbing, 25 units per entry, over 0.02 seconds; the wait below
        // matches the tween's length.
        TweenPosition moveObj = TweenPosition.Begin(gridUpperLimit.gameObject, 0.02f, new Vector3(gridUpperLimit.localPosition.x, gridUpperLimit.localPosition.y + 25.0f, gridUpperLimit.localPosition.z));
        moveObj.method = UITweener.Method.EaseIn;

        yield return new WaitForSeconds(0.02f);
    }
}
