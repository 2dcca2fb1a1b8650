/*
 * Controls the menu panels of the front-end scene. Awake picks the named panels out of the
 * inspector list and deactivates every listed panel. Start then shows either the login menu or the
 * main menu, based on the static PlayerLoggedIn flag. Both setup methods also place the
 * background's "ScaleObject" child at a depth taken from the main camera's field of view.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDScript : MonoBehaviour
{
    /// <summary>
    /// Every entry is deactivated in Awake, whether or not its name matches a known panel.
    /// </summary>
    public List<GameObject> panels;
	[HideInInspector]
    public GameObject mainMenuPanel;
	[HideInInspector]
    public GameObject backGroundPanel;
	[HideInInspector]
    public GameObject loadingPanel;
	[HideInInspector]
    public GameObject loginMenuPanel;
	[HideInInspector]
    public GameObject quitButtonPanel;
	[HideInInspector]
    public GameObject quitLabelPanel;
	[HideInInspector]
    public GameObject versionFailedPanel;
	[HideInInspector]
	public GameObject colorPickerPanel;
    /// <summary>
    /// Static, so it keeps its value across scene loads within a run and decides which menu Start
    /// opens.
    /// </summary>
    public static bool PlayerLoggedIn = false;


    void Awake()
    {
        InitializePanels();
    }

    void Start()
    {
        // Relies on Awake having already filled the panel fields.
        if (!PlayerLoggedIn)
        {
            SetUpLoginMenu();
        }
        else
        {
            SetUpMainMenu();
        }
    }

    internal void SetUpMainMenu()
    {
        loginMenuPanel.SetActive(false);
        mainMenuPanel.SetActive(true);
        backGroundPanel.SetActive(true);
        Transform backgroundTransform = backGroundPanel.transform.Find("ScaleObject");
        // A distance of d = 0.5 / tan(fov/2) makes the visible height, 2·d·tan(fov/2), equal one
        // unit. With a 60° field of view, d = 0.5 / 0.577 ≈ 0.866.
        backgroundTransform.localPosition = new Vector3(0, 0, 0.5f / Mathf.Tan(Camera.main.fieldOfView / 2 * Mathf.Deg2Rad));
        backgroundTransform.localEulerAngles = new Vector3(-90, 0, 0);
    }


    void Update()
    {
    }
    void InitializePanels()
    {
        foreach (GameObject item in panels)
        {
            // Names must match exactly; a panel missing from the list leaves its field null.
            if (item.name.Equals("MainMenuPanel"))
            {
                mainMenuPanel = item;
            }

            else if (item.name.Equals("BackGroundPanel"))
            {
                backGroundPanel = item;
            }
			
			else if (item.name.Equals("ColorPickerPanel"))
            {
                colorPickerPanel = item;
            }
            else if (item.name.Equals("LoadingPanel"))
            {
                loadingPanel = item;
            }
            else if (item.name.Equals("LoginMenuPanel"))
            {
                loginMenuPanel = item;
            }
            else if (item.name.Equals("QuitButtonPannel"))
            {
                quitButtonPanel = item;
            }
            else if (item.name.Equals("QuitLabelPanel"))
            {
                quitLabelPanel = item;
            }
            else if (item.name.Equals("VersionFailedPanel"))
            {
                versionFailedPanel = item;
            }

            // Hides every listed panel, so only what Start turns on is shown.
            item.gameObject.SetActive(false);
        }
    }
    internal void SetUpLoginMenu()
    {
        // Unlike SetUpMainMenu, this leaves the main menu panel hidden.
        backGroundPanel.SetActive(true);
        loginMenuPanel.SetActive(true);
        Transform backgroundTransform = backGroundPanel.transform.Find("ScaleObject");
        backgroundTransform.localPosition = new Vector3(0, 0, 0.5f / Mathf.Tan(Camera.main.fieldOfView / 2 * Mathf.Deg2Rad));
        backgroundTransform.localEulerAngles = new Vector3(-90, 0, 0);
    }
    

    
}
