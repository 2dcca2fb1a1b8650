/*
 * Stores bunker layouts for named maps in one XML file and reads them back by map name. Under the
 * root each map is an element named after the map, holding Bunker0, Bunker1 and so on. Each bunker
 * has Position and Rotation x, y, z values and a BunkerType holding a Type text. Every method
 * opens the file afresh in its own XmlDocument, and the writing methods save it again, so nothing
 * is kept between calls except the static path. WriteToXml creates the file when it is absent and
 * then appends a map; the getters search by map, bunker and section name.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System.Collections;
using System.Diagnostics;

public class XmlEditor : MonoBehaviour {

    /// <summary>
    /// Computed once when the class is first used; every method reads and writes this single file,
    /// so all maps share it.
    /// </summary>
    public static string filepath = Application.dataPath + "/Resources/Data.xml";

    //Just to create new xml file
    public static void CreateNewXML()
    {
        // Builds a document holding only the declaration and an empty PaintBallCustomMaps root,
        // and saving it replaces whatever file was at filepath, so any maps stored there are lost.
        XmlDocument xmlDoc = new XmlDocument();
        XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", null, null);
        XmlElement root = xmlDoc.CreateElement("PaintBallCustomMaps");
        // The document is still empty, so the declaration lands as its first node and the root
        // appended next follows it.
        xmlDoc.InsertBefore(xmlDeclaration, xmlDoc.DocumentElement);
        xmlDoc.AppendChild(root);
        //Saving file
        xmlDoc.Save(filepath);
    }

    /// <summary>
    /// Expects the file to exist, as WriteToXml ensures, and length to be no larger than any of the
    /// three arrays; the map name becomes an element name and no check is made for an existing map
    /// of the same name.
    /// </summary>
    public static void AddNewMapToXML(string mapName, UnityEngine.Vector3[] position, UnityEngine.Vector3[] rotation, string[] bunkerType, int length)
    {
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, loading does not fetch external resources such as referenced DTDs.
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(filepath);
        XmlElement root = xmlDoc.DocumentElement;
		XmlElement map = xmlDoc.CreateElement(mapName);
        // Each index i becomes element Bunker i with position[i], rotation[i] and bunkerType[i]
        // beneath it, so the three arrays must be aligned by index.
        for (int i=0; i<length; i++)
        {
            #region Node Elements in Each Map
            //initializing all elements
            XmlElement bunker = xmlDoc.CreateElement("Bunker" + i); 
            //Position
            XmlElement positionParent = xmlDoc.CreateElement("Position");
            
            XmlElement positionX = xmlDoc.CreateElement("x");
            // ToString uses the current culture, and GetTranslation parses with float.Parse under
            // the current culture too, so values read back as written under the same settings.
            positionX.InnerText = position[i].x.ToString();

            XmlElement positionY = xmlDoc.CreateElement("y");
            positionY.InnerText = position[i].y.ToString();

            XmlElement positionZ = xmlDoc.CreateElement("z");
            positionZ.InnerText = position[i].z.ToString();
            //Rotation
            XmlElement rotationParent = xmlDoc.CreateElement("Rotation");
           
            XmlElement rotationX = xmlDoc.CreateElement("x");
            rotationX.InnerText = rotation[i].x.ToString();

            XmlElement rotationY = xmlDoc.CreateElement("y");
            rotationY.InnerText = rotation[i].y.ToString();

            XmlElement rotationZ = xmlDoc.CreateElement("z");
            rotationZ.InnerText = rotation[i].z.ToString();
            //BunkerType
            XmlElement bunkerTypeParent = xmlDoc.CreateElement("BunkerType");
            XmlElement bunkerTypeChild = xmlDoc.CreateElement("Type");
            // This text is later read by GetType, and FieldLoader uses its seventh character to
            // choose a prefab.
            bunkerTypeChild.InnerText = bunkerType[i];
            #endregion
            #region AppendingElements
            //appending all elements to according element
            positionParent.AppendChild(positionX);
            positionParent.AppendChild(positionY);
            positionParent.AppendChild(positionZ);
            rotationParent.AppendChild(rotationX);
            rotationParent.AppendChild(rotationY);
            rotationParent.AppendChild(rotationZ);
            bunkerTypeParent.AppendChild(bunkerTypeChild);
            bunker.AppendChild(positionParent);
            bunker.AppendChild(rotationParent);
            bunker.AppendChild(bunkerTypeParent);
			map.AppendChild(bunker);
            // Appending a node that is already a child moves it rather than copying it, so after
            // the loop the root holds one map element; with length 0 the loop never runs and the
            // map is not added.
            root.AppendChild(map);
            #endregion
        }
        //Saving file
        xmlDoc.Save(filepath);
    }

    public static bool DoesXMlExist()
    {
        if (File.Exists(filepath))
        {
            return true;
        }
        return false;
    }

   public static void WriteToXml(string mapName, UnityEngine.Vector3[] position, UnityEngine.Vector3[] rotation, string[] bunkerType, int length)
   {
       // Creating the file first means the Load inside AddNewMapToXML finds a document with a root
       // element to append to.
       if (!DoesXMlExist())
       {
           UnityEngine.Debug.Log("Doesn't exist create one now");
           CreateNewXML();
       }
       AddNewMapToXML(mapName, position, rotation, bunkerType, length);
   }

    /// <summary>
    /// Check if this map already exists
    /// </summary>
    /// <param name="name">name of map</param>
    /// <returns></returns>
    public static bool DoesMapAlreadyExists(string name)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        if (File.Exists(filepath))
        {
            xmlDoc.Load(filepath);
            XmlElement root = xmlDoc.DocumentElement;
            // Only direct children of the root are compared, so a bunker name passed here does not
            // match; with no file the result is false.
            foreach (XmlNode map in root)
            {
                if (map.Name == name)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static UnityEngine.Vector3 GetTranslation(string mapname, string elementName, string typename)
    {
        // Each axis stays 0 unless a matching x, y or z node is found, so a missing file, map,
        // bunker or section yields (0, 0, 0).
        float Xval = 0f, Yval = 0f, Zval = 0f;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        if (File.Exists(filepath))
        {
            xmlDoc.Load(filepath);
            //initialize all nodes
            XmlNodeList myMapNode = xmlDoc.GetElementsByTagName(mapname);
            foreach (XmlNode myMap in myMapNode)
            {
                XmlNodeList bunkerNode = myMap.ChildNodes;
                foreach (XmlNode bunker in bunkerNode)
                {
                    if (bunker.Name == elementName)
                    {
                        XmlNodeList PositionRotationNode = bunker.ChildNodes;
                        foreach (XmlNode PositionRotation in PositionRotationNode)
                        {
                            if (PositionRotation.Name == typename)
                            {
                                XmlNodeList xyzNode = PositionRotation.ChildNodes;
                                foreach (XmlNode xyz in xyzNode)
                                {
                                    if (xyz.Name == "x")
                                    {
                                        // float.Parse throws on text that is not a number, so a
                                        // malformed value stops the whole read.
                                        Xval = float.Parse(xyz.InnerText);
                                    }
                                    if (xyz.Name == "y")
                                    {
                                        Yval = float.Parse(xyz.InnerText);
                                    }
                                    if (xyz.Name == "z")
                                    {
                                        Zval = float.Parse(xyz.InnerText);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return new UnityEngine.Vector3(Xval, Yval, Zval);
    }

    public static string GetType(string mapname, string elementName, string typename)
    {
        // Stays null when no Type node matches, and callers receive that null unchanged.
        string value = null;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        if (File.Exists(filepath))
        {
            xmlDoc.Load(filepath);
            //initialize all nodes
            XmlNodeList myMapNode = xmlDoc.GetElementsByTagName(mapname);
            foreach (XmlNode myMap in myMapNode)
            {
                XmlNodeList bunkerNode = myMap.ChildNodes;
                foreach (XmlNode bunker in bunkerNode)
                {
                    if (bunker.Name == elementName)
                    {
                        XmlNodeList PositionRotationNode = bunker.ChildNodes;
                        foreach (XmlNode PositionRotation in PositionRotationNode)
                        {
                            if (PositionRotation.Name == typename)
                            {
                                XmlNodeList xyzNode = PositionRotation.ChildNodes;
                                foreach (XmlNode xyz in xyzNode)
                                {
                                    if (xyz.Name == "Type")
                                    {
                                        value = xyz.InnerText;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Just collection all map names from xml file
    /// </summary>
    /// <returns>List of names for all avaliable maps</returns>
    public static ArrayList GetMapNamesFromXML()
    {
        ArrayList names = new ArrayList();
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        if (File.Exists(filepath))
        {
            xmlDoc.Load(filepath);
            XmlElement root = xmlDoc.DocumentElement;
            foreach (XmlNode map in root)
            {
                // The Default map is left out, so callers get only the other maps; an absent file
                // gives an empty list.
                if (map.Name!="Default")
                names.Add(map.Name);
            }
        }
        return names;
    }

    public static int GetNumberOfElementsInMap(string mapName)
    {
        // Counts bunker children across every element named mapName; a map holding Bunker0 to
        // Bunker4 gives 5, and an absent file or map gives 0.
        int counter = 0;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        if (File.Exists(filepath))
        {
            xmlDoc.Load(filepath);
            //Get all element with name of MYMAP n
            XmlNodeList myMapNode = xmlDoc.GetElementsByTagName(mapName);
            foreach (XmlNode myMap in myMapNode)
            {
                //Get each childnodes
                XmlNodeList bunkerNode = myMap.ChildNodes;
                //Count each child node whose name contains Bunker
                foreach (XmlNode bunker in bunkerNode)
                {
                    // Contains matches any child whose name includes Bunker, not only the Bunker0,
                    // Bunker1 pattern that AddNewMapToXML writes.
                    if (bunker.Name.Contains("Bunker"))
                    {
                        counter++;
                    }
                }
            }
        }
        return counter;
    }

    /// <summary>
    /// Given a map name this drops that map with all its bunkers; given a name such as Bunker0 it
    /// would drop that bunker from every map.
    /// </summary>
    public static void DeleteFromList(string name)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        if (File.Exists(filepath))
        {
            xmlDoc.Load(filepath);
            // Removes elements with this name at any depth, then rewrites the file. The list is live,
            // so it is walked from the end.
            XmlNodeList Maps = xmlDoc.GetElementsByTagName(name);
            for (int i=Maps.Count-1; i>=0; --i)
            {
                Maps[i].ParentNode.RemoveChild(Maps[i]);
            }
        }
        xmlDoc.Save(filepath);
    }
}
