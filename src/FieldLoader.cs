/*
 * Spawns bunker prefabs into the scene from placement data. On Start, if the coordinator's name
 * array exists, PlaceBunkers instantiates one prefab per name. It reads position and rotation from
 * parallel arrays at the same index and picks the prefab from a digit inside the name. It then
 * marks the map as set, which IsMapSet reports.
 */
using UnityEngine;

public class FieldLoader : MonoBehaviour
{
    [SerializeField]
    private GameObject[] bunkers;
    private CreateNewRoomSettings m_createRoomSettings;
    private bool mapAlreadySet;

    private void Start()
    {
        if (FPSCoordinator.instance.bunkerNamesArray!=null)
        {
            PlaceBunkers();
        }
    }

    private void LoadMap()
    {
        if (XmlEditor.GetNumberOfElementsInMap("trimpped") > 0)
        {
            for (int i=0; i<XmlEditor.GetNumberOfElementsInMap("trimpped"); i++)
            {
                Instantiate(GetObjectType(XmlEditor.GetType("MYMAP1", "Bunker" + i, "BunkerType")), XmlEditor.GetTranslation("MYMAP1", "Bunker" + i, "Position"), Quaternion.Euler(XmlEditor.GetTranslation("MYMAP1", "Bunker" + i, "Rotation")));
            }
        }
        else
        {
            Debug.Log("No elemets found");
        }
    }

    /// <summary>
    /// Reads the seventh character of the type string as a digit and uses it as the index into
    /// bunkers, so a seventh character of 2 picks bunkers[2].
    /// </summary>
    private GameObject GetObjectType(string type)
    {
        return bunkers[(int)char.GetNumericValue(type[6])];
    }

    public void PlaceBunkers()
    {
        if (FPSCoordinator.instance.bunkerNamesArray.Length > 0)
        { 
            for (int i = 0; i < FPSCoordinator.instance.bunkerNamesArray.Length; i++)
            {
                Instantiate(
                    GetObjectType(
                        FPSCoordinator.instance.bunkerNamesArray[i]),
                        FPSCoordinator.instance.bunkerPositionsArray[i],
                        Quaternion.Euler(FPSCoordinator.instance.bunkerRotationsArray[i]));
            }
            mapAlreadySet = true;
        }
        else
        {
            Debug.Log("No elements foound");
        }
    }

    public bool IsMapSet()
    {
        return mapAlreadySet;
    }


}
