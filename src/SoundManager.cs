/*
 * Keeps one instantiated sound group per role id, loaded from Resources by the role's lowercase
 * name plus _DSG, and destroys them all on Clear.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager:MonoBehaviour{

    private Dictionary<int,GameObject> m_DynamicSoundGroups;
    public void Load(int roleID) {
        if (m_DynamicSoundGroups == null) {
            m_DynamicSoundGroups = new Dictionary<int, GameObject>();
        }

        if (!m_DynamicSoundGroups.ContainsKey(roleID)) { 
            string roleName = Revolution.Game.GameManager.Instance.RoleLayerManager.LayerToName(roleID).ToLower();
            
            GameObject bundle=Resources.Load("Prefabs/SFX/" + roleName + "_DSG") as GameObject;
            
            // A missing prefab is logged and not cached, so a later Load for that role tries
            // again; volumes are not refreshed in that case.
            if(bundle==null){
                Debug.Log("Missing Dynamic Sound Group to " + roleName);
                return;
            }
            m_DynamicSoundGroups[roleID] = Instantiate(bundle);
        }
        Revolution.Game.VolumeHelper.Refresh();
    }

    /// <summary>
    /// Load must have run at least once, since it creates the dictionary; unused assets are
    /// unloaded after the groups are destroyed.
    /// </summary>
    public void Clear()
    {
        foreach (GameObject group in m_DynamicSoundGroups.Values) {
            Destroy(group);
        }
        m_DynamicSoundGroups.Clear();
        Resources.UnloadUnusedAssets();
    }
}
