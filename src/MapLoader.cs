/*
 * Builds a tile map in the scene from a JSON map file and its XML tilesets, both read from
 * StreamingAssets. GeneratePrefabDictionary must run first to index m_TilesPrefabs by name.
 * GenerateMap then merges every tileset's tile types into one table keyed by global id. It
 * instantiates one prefab per cell of the first layer under a mapHolder object that carries a
 * MapController, choosing each prefab by its type's group name and its Y rotation from that
 * group's first property.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using System.Xml;
using System.Xml.Serialization;
using Revolution.Game.Map;

public class MapLoader : MonoBehaviour
{
    public string m_JsonFileName;
    public List<GameObject> m_TilesPrefabs;
    [HideInInspector]
    public Dictionary<string, GameObject> m_PrefabDic = new Dictionary<string, GameObject>();

    /// <summary>
    /// Indexes the prefab list by GameObject name; when two prefabs share a name, the first in the
    /// list is kept. GenerateMap looks prefabs up here by group name, so this must be rerun after
    /// m_TilesPrefabs changes.
    /// </summary>
    public void GeneratePrefabDictionary()
    {
        m_PrefabDic.Clear();
        for (int i = 0; i < m_TilesPrefabs.Count; i++)
        {
            string id = m_TilesPrefabs[i].name;
            //is exist
            if (m_PrefabDic.ContainsKey(id))
            {
                continue;
            }
            m_PrefabDic.Add(id, m_TilesPrefabs[i]);
        }
    }

    /// <summary>
    /// The extension is appended only when missing, so "level1" and "level1.json" both resolve to
    /// StreamingAssets/level1.json. A missing file or bad JSON is logged and yields null.
    /// </summary>
    private JsonMapInfo LoadJsonMapConfig(string jsonFileName)
    {
        //json
        if (!jsonFileName.EndsWith(".json"))
        {
            jsonFileName += ".json";
        }
        string filePath = string.Format("{0}/{1}", Application.streamingAssetsPath, jsonFileName);
        try
        {
            string jsonStr = File.ReadAllText(filePath);
            return JsonUtility.FromJson<JsonMapInfo>(jsonStr);
        }
        catch (Exception e)
        {
            Debug.LogError("An error occured when trying to load json file");
            Debug.Log(e.Message);
        }
        return null;
    }

    private XmlTilesetInfo LoadXmlTilesetInfo(string tilesetFileName)
    {
        //xml
        string xmlPath = string.Format("{0}/{1}", Application.streamingAssetsPath, tilesetFileName);
        var serializer = new XmlSerializer(typeof(XmlTilesetInfo));
        FileStream fs = null;
        try
        {
            fs = new FileStream(xmlPath, FileMode.Open);
            // The reader ignores DTDs and has no resolver, so it fetches no external references
            // named in the tileset file.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            // The as cast yields null if the root is not an XmlTilesetInfo; the finally block
            // closes the stream on success and failure alike.
            return serializer.Deserialize(XmlReader.Create(fs, settings)) as XmlTilesetInfo;
        }
        catch (Exception e)
        {
            Debug.LogError("An error occured when trying to load xml file");
            Debug.Log(e.Message);
        }
        finally
        {
            if (fs != null)
            {
                fs.Close();
            }
        }
        return null;
    }

    public void GenerateMap()
    {
        //load json config file
        JsonMapInfo configInfo = LoadJsonMapConfig(m_JsonFileName);
        if (configInfo != null)
        {
            //join all tiletypes from all tilesets
            Dictionary<int, TileType> types = new Dictionary<int, TileType>();
            foreach (var tilesetSource in configInfo.tilesets)
            {
                //load tileset xml config
                XmlTilesetInfo tilesetInfo = LoadXmlTilesetInfo(tilesetSource.source);
                // A tileset that failed to load is skipped; a tile naming one of its types then
                // fails below and no map is left.
                if (tilesetInfo == null)
                {
                    continue;
                }
                //all tiletypes
                for (int i = 0; i < tilesetInfo.types.Length; i++)
                {
                    TileType type = tilesetInfo.types[i];
                    //dictionary key as firstgid + tiletype id
                    int key = type.id + tilesetSource.firstgid;
                    types.Add(key, type);
                }
            }

            //generate Map
            int index = 0;
            //map holder
            GameObject mapHolder = GameObject.Find("mapHolder");
            if (!mapHolder)
            {
                mapHolder = new GameObject("mapHolder");
            }
            //map controller
            MapController ctrl = mapHolder.GetComponent<MapController>();
            if (!ctrl)
            {
                ctrl = mapHolder.AddComponent<MapController>();
            }
            // Only the first layer is built.
            MapLayer layer = configInfo.layers[0];
            TileType tileType = null;
            int tileTypeID = 0;
            //rows
            for (int y = layer.height - 1; y >= 0; y--)
            {
                //columns
                for (int x = 0; x < layer.width; x++)
                {
                    // The layer data is read in order through index while y counts down, so the
                    // first row of data lands at the largest z. For height 2 and width 3,
                    // data[0..2] go to y=1 and data[3..5] go to y=0.
                    try
                    {
                        /*tile type*/
                        tileTypeID = layer.data[index];
                        tileType = types[tileTypeID];
                        /*Tile group*/
                        GameObject tilePrefab = m_PrefabDic[tileType.group.name];
                        GameObject tile = Instantiate(tilePrefab, mapHolder.transform);
                        // Each cell is one world unit on the XZ plane, with the map's y used as
                        // world z.
                        tile.transform.position = new Vector3(x, 0, y);
                        TileController item = tile.GetComponent<TileController>();
                        if (!item)
                        {
                            item = tile.AddComponent<TileController>();
                        }
                        item.Position = new IntVector2(x, y);
                        //rotation
                        tile.transform.rotation = Quaternion.Euler(0, tileType.group.properties[0].value, 0);
                        index++;
                    }
                    catch (Exception e)
                    {
                        // A missing gid, prefab name or group property ends up here. The holder is
                        // destroyed at once, along with every tile placed so far, so no partial
                        // map remains.
                        Debug.LogError(e.Message);
                        if (tileType != null)
                        {
                            Debug.LogError(tileType.group.name);
                        }
                        Debug.LogError("Error when trying to generate a map");
                        //destroy gameobject
                        DestroyImmediate(GameObject.Find("mapHolder"));
                        return;
                    }
                }
            }

        }
    }
}
