using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Bunker placement editor. bunker is the chosen prefab, targetTempBunker is the preview that
/// follows the mouse, target is the selected placed bunker, and canDropObject marks a pending pick.
/// </summary>
public class FieldEditor : MonoBehaviour 
{
	[SerializeField] private	GameObject[]			bunkers;
	[SerializeField] private	GameObject				tempBunker;
	[SerializeField] private	GameObject[]			targetSpecificUIObjects;
	
	[SerializeField] private	float					rotationSpeed;
	[SerializeField] private	GameObject				gameButtons;
	[SerializeField] private	GameObject				mapsSavePopup;
	[SerializeField] private	GameObject				userMapsPopup;
	[SerializeField] private	UILabel					notificationText;
	[SerializeField] private	GameObject				mapNamePrefab;
	[SerializeField] private	GameObject				cantSaveMapPopupPanel;
	[SerializeField] private	GameObject				startAWarning;
	private						GameObject				bunker;
	private						GameObject				target;
	private						GameObject				targetTempBunker;
	private						bool					canDropObject;
	private						ArrayList				mapNameList;
	
	void Start()
	{
		canDropObject = false;
		NGUITools.SetActive(mapsSavePopup, false);
		NGUITools.SetActive(userMapsPopup, false);
		notificationText.text = string.Empty;		
	}
	
	void Update()
	{
		// Order matters: a press selects first, the UI then reflects the selection, and dragging
		// moves it in the same frame.
		ManageInput();
		CheckTargetStatus();
		ManageObjectMovement();
	}
	
	private void ManageInput()
	{
		if(Input.GetMouseButtonDown(0))
		{//if the  user click the mouse button determine which bunker he has clicked
			SetTargetObject();
		}
		if(Input.GetMouseButtonUp(0))
		{//if the mouse click button is up create the new bunker on the mouse position
			InstanstiateBunker();
		}
	}

	private void ManageObjectMovement()
	{
		if(Input.GetMouseButton(0))
		{//if the mouse button is pressed move the bunker where ever the mouse position is
			if(target)
			{
				RaycastHit hit;
				// The mask skips layer 14 so the ray can reach the grid within 100 units. Only x
				// and z follow the hit; height is kept.
				if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100, ~(1<<14))) 
				{
					if(hit.transform.gameObject.tag=="Grid")
					{
						Vector2 position;
						position.x = hit.point.x;
						position.y = hit.point.z;
						
						target.transform.position = new Vector3(position.x, target.transform.position.y, position.y);
					}
				}				
			}
			if(targetTempBunker)
			{
				// Input.mousePosition has z 0, so this point lies on the camera plane. Only x and
				// z are used, and height is fixed at 1.
				Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				targetTempBunker.transform.position = new Vector3(position.x, 1, position.z);
			}
		}
	}
	
	private void CheckTargetStatus()
	{//this function checks whether any bunker if selected and then enables specifics button to overlook the bunker
		if(target)
		{//when target is selected
			foreach(GameObject brick in targetSpecificUIObjects)
			{
				NGUITools.SetActive(brick, true);
			}
		}
		else
		{//when no target is selected
			foreach(GameObject brick in targetSpecificUIObjects)
			{
				NGUITools.SetActive(brick, false);
			}
		}
	}
	
	/// <summary>
	/// Deselects the current target (gray) and arms a drop. no must be below bunkers.Length; the
	/// buttons pass 0 to 5.
	/// </summary>
	private void InstanstiateTempBunker(int no)
	{
		if(target)
		{
			// If there is a target selected then set its color to gray
			SetBunkerColor(target, Color.gray);
			target = null;
		}
		canDropObject = true;
		bunker = bunkers[no];
		Debug.Log(bunker.name);
		
		//create the tempbunker where the mouse position is
		Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		targetTempBunker = (GameObject)Instantiate(tempBunker, new Vector3(position.x, 1, position.z), Quaternion.identity);
	}
	
	/// <summary>
	/// Releasing over the Grid with a pending pick swaps the preview for the real bunker at the
	/// hit's x and z, at the prefab's own height, and selects it. Releasing anywhere else discards
	/// the preview and the pick.
	/// </summary>
	private void InstanstiateBunker()
	{
		RaycastHit hit;
		
		if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
		{
			if(hit.transform.gameObject.tag=="Grid")
			{
				Vector2 position;
				position.x = hit.point.x;
				position.y = hit.point.z;
				
				if(bunker && canDropObject)
				{//if tempbunker is not null drop the main bunker on the mouse position and destroy tempbunker
					Debug.Log(bunker.name);
					Destroy(targetTempBunker);
					
					canDropObject = false;
					target = (GameObject)Instantiate(bunker, new Vector3(position.x, bunker.transform.position.y, position.y), Quaternion.identity);
					SetBunkerColor(target, Color.white);
				}				
			}
			else
			{
				if(targetTempBunker)
				{
					Destroy(targetTempBunker);
				}				
				canDropObject = false;
			}			
		}
		else
		{//else destroy tempbunker
			if(targetTempBunker)
			{
				Destroy(targetTempBunker);
			}	
			canDropObject = false;
		}
	}	
	/// <summary>
	/// White marks the selected bunker and gray the others. Clicking the grid clears the selection.
	/// </summary>
	private void SetTargetObject() 
	{//this function select the required bunker at the mouse position
		RaycastHit hit;
		
		if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
		{//if the mouse position is over bunker set him to target 
			Debug.Log(hit.transform.name);
			if(hit.transform.gameObject.tag=="Bunker")
			{
				if(target && target!=hit.transform.gameObject)
				{//reset the previous color of the bunker gray
					SetBunkerColor(target, Color.gray);
				}
				target = hit.transform.gameObject;
				SetBunkerColor(target, Color.white);
			}
			else if(hit.transform.gameObject.tag=="Grid" && target)
			{
				SetBunkerColor(target, Color.gray);
				target = null;
			}
		}
	}
	
	private void SetBunkerColor(GameObject bunker, Color _color) 
	{//set the required color specified for the bunker
		MeshRenderer[]	meshRenderer = bunker.gameObject.GetComponentsInChildren<MeshRenderer>();
		
		foreach(MeshRenderer mesh in meshRenderer)
		{
			// Reading .material gives each renderer its own material instance, so only this bunker
			// changes color.
			mesh.material.color = _color;
		}
	}	
	
	
	//1st button of the bunker create the first bunker
	private void SelectObject1()
	{
		InstanstiateTempBunker(0);
	}
	//2nd button of the bunker create the second bunker
	private void SelectObject2()
	{
		InstanstiateTempBunker(1);
	}
	//3rd button of the bunker create the third bunker
	private void SelectObject3()
	{
		InstanstiateTempBunker(2);
	}
	//4th button of the bunker create the fourth bunker
	private void SelectObject4()
	{
		InstanstiateTempBunker(3);
	}
	//5th button of the bunker create the fifth bunker
	private void SelectObject5()
	{
		InstanstiateTempBunker(4);
	}
	//6th button of the bunker create the sixth bunker
	private void SelectObject6()
	{
		InstanstiateTempBunker(5);
	}
	
	
	
	//1 button of the rotation of the bunker where 1 is left
	private void RotateLeft()
	{
		if(target)
		{
			// Turns rotationSpeed × deltaTime degrees per call, e.g. 90 × 0.02 s = 1.8°.
			target.transform.Rotate(-Vector3.up * Time.deltaTime * rotationSpeed);
		}
	}
	//2nd button of the rotation of the bunker where 2nd is right
	private void RotateRight()
	{
		if(target)
		{
			target.transform.Rotate(Vector3.up * Time.deltaTime * rotationSpeed);
		}
	}
	
	private void CanelMapSave()
	{//cancel the saving of the map
		NGUITools.SetActive(gameButtons, true);
		NGUITools.SetActive(mapsSavePopup, false);
		cantSaveMapPopupPanel.SetActive(false);
	}
	
	/// <summary>
	/// mapNameList is created by ShowMyMaps, which must have run first.
	/// </summary>
	private void CloseMapNames()
	{
		for(int i = 0; i < mapNameList.Count; i++) {
			// Remove the created Map Name prefabs.
			Destroy((GameObject)mapNameList[i]);
		}
		mapNameList.Clear();
		NGUITools.SetActive(gameButtons, true);
		NGUITools.SetActive(userMapsPopup, false);
	}
	
	// Save the custom user Map when tapped on Save button
	public IEnumerator SaveNow()
	{
		string mapName = GameObject.Find("MapNameLabel").GetComponent<UILabel>().text;
		
		// "Map Name" is the placeholder text. Non-alphanumerics are stripped, e.g. "My Map #1"
		// becomes "MyMap1".
		if(mapName != "Map Name")
		{
			mapName = System.Text.RegularExpressions.Regex.Replace(mapName, "[^a-zA-Z0-9]", string.Empty);
			Debug.Log(mapName);
			
			// Every object tagged Bunker is saved, and each one needs an ObjectManager.
			GameObject[]	bunkers				= GameObject.FindGameObjectsWithTag("Bunker");
			Vector3[]		bunkerPosition		= new Vector3[bunkers.Length];
			Vector3[]		bunkerRotation		= new Vector3[bunkers.Length];
			string[]		bunkerType			= new string[bunkers.Length];
			
			int		counter			= 0;
			foreach(GameObject go in bunkers)
			{
				bunkerPosition[counter]	=	go.gameObject.transform.position;
				bunkerRotation[counter]	=	go.gameObject.transform.eulerAngles;
				bunkerType[counter]		=	go.gameObject.GetComponent<ObjectManager>().GetBunkerType();
				counter++;
			}

			Debug.Log(PlayerStatistics.instance.playerID);

			bool nameTaken = false;

			yield return StartCoroutine(CustomMapEditor.SaveCustomMap(mapName, bunkerPosition, bunkerRotation, bunkerType, counter, (value) => {
				nameTaken = value;	
			}));

			if(nameTaken)
			{
				cantSaveMapPopupPanel.SetActive(true);
				cantSaveMapPopupPanel.transform.Find("Label").GetComponent<UILabel>().text = "Oops!! Map Name Must Be Uniqe\nTry another name...";
			}
			else
			{
				cantSaveMapPopupPanel.SetActive(true);
				cantSaveMapPopupPanel.transform.Find("Label").GetComponent<UILabel>().text = "Successfully Saved The Map!!!";
				
				MainMenuHUD.customMapsList.Add(mapName) ;
			}
			// The label goes back to the placeholder whatever the outcome.
			GameObject.Find("MapNameLabel").GetComponent<UILabel>().text = "Map Name";
			NGUITools.SetActive(gameButtons, true);
			NGUITools.SetActive(mapsSavePopup, false);
		}
		else
		{
			this.startAWarning.SetActive(true);
			this.StartCoroutine(PlayFadeInOutAnim(this.startAWarning));
		}
	}

	public void DeactivateWarning()
	{
		this.startAWarning.SetActive(false);
		this.startAWarning.GetComponent<UILabel>().color = Color.red;
	}

	/// <summary>
	/// Fades in over 0.5 s, waits 0.5 s, then fades out over 0.5 s. DeactivateWarning restores the
	/// red color.
	/// </summary>
	private IEnumerator PlayFadeInOutAnim(GameObject go)
	{
		TweenAlpha.Begin(go, 0.5f, 1.0f);
		yield return new WaitForSeconds(0.5f);
		TweenAlpha.Begin(go, 0.5f, 0.0f);
	}
	
	// Check if the map can be saved
	private IEnumerator CheckIfMapCanBeSaved()
	{
		target = null;
		GameObject[]	bunkers	= GameObject.FindGameObjectsWithTag("Bunker");
		if(bunkers.Length > 0)
		{
			ArrayList mapNames = new ArrayList();
			yield return StartCoroutine(CustomMapEditor.GetMapNames(value => mapNames = value));
			// Saving is blocked only when the server reports exactly four maps.
			if(mapNames.Count != 4) {
				NGUITools.SetActive(gameButtons, false);
				NGUITools.SetActive(mapsSavePopup, true);
			}
			else {
				notificationText.text = "Cannot save more than 4 Maps";
				// ResetNotification cancels itself, so it runs once after 3 s and the 100 s repeat
				// is never reached.
				InvokeRepeating("ResetNotification", 3, 100);
			}
		}
		else
		{
			notificationText.text = "No Bunkers To Save Map";		
			InvokeRepeating("ResetNotification", 3, 100);
		}
	}
	
	private void BackToGame()
	{
		notificationText.text = "Restarting Game to Save Maps...";
		InvokeRepeating("ResetNotification", 3, 100);
		FPSCoordinator.instance.menuLabelName = "LevelMenu";
		StartCoroutine(RestartGame());
		Application.LoadLevel("StartMenuScene");
	}
	
	private IEnumerator RestartGame()
	{
		yield return new WaitForSeconds(3);
	}
	
	private void DeleteBunker()
	{
		if(target)
		{
			Destroy(target);
		}
	}
	
	private void ResetNotification()
	{
		notificationText.text = string.Empty;
		CancelInvoke("ResetNotification");
	}
	
	// Show Maps done by the users individually
	private IEnumerator ShowMyMaps()
	{
		target = null;
		NGUITools.SetActive(gameButtons, false);
		NGUITools.SetActive(userMapsPopup, true);
		ArrayList mapNames = new ArrayList ();
		yield return StartCoroutine (CustomMapEditor.GetMapNames (value => mapNames = value));	

		mapNameList = new ArrayList ();
		Debug.Log(mapNames.Count);
		for (int i = 0; i < mapNames.Count; i++) {
			GameObject mapNameRow = (GameObject)Instantiate(mapNamePrefab, Vector3.zero, mapNamePrefab.transform.rotation);
			mapNameRow.transform.parent = userMapsPopup.transform;
			mapNameRow.transform.localPosition = new Vector3(mapNamePrefab.transform.position.x, mapNamePrefab.transform.position.y - (i * 100), mapNamePrefab.transform.position.z);
			mapNameRow.transform.localScale = new Vector3(1f, 1f, 1f);

			mapNameRow.gameObject.GetComponentInChildren<UILabel>().text = (string)mapNames[i];
			mapNameRow.gameObject.GetComponentInChildren<CloseButtonManager>().MapName = (string)mapNames[i];
			mapNameList.Add(mapNameRow);
		}

	}
	
	// Delete the selected Map
	private IEnumerator DeleteRespectiveMap(string name)
	{
		bool mapDeleted = false;
		yield return StartCoroutine (CustomMapEditor.DeleteMap (name, value => mapDeleted = value));
		if(mapDeleted)
		{
			MainMenuHUD.customMapsList.Remove(name);
		}
	}
}
