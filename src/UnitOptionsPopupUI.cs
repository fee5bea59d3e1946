using UnityEngine;


/// <summary>
/// Holds inspector references to one object per unit option.
/// </summary>
public class UnitOptionsPopupUI : MonoBehaviour
{

    /// <summary>
    /// prefab allow show unit ? 
    /// </summary>
    [SerializeField]
    private GameObject m_Cancel;
    /// <summary>
    /// prefab attack ? 
    /// </summary>
    [SerializeField]
    private GameObject m_Attack;
    /// <summary>
    /// prefab JoinOut ? 
    /// </summary>
    [SerializeField]
    private GameObject m_JoinOut;
    /// <summary>
    /// prefab heal ? 
    /// </summary>
    [SerializeField]
    private GameObject m_Heal;
    /// <summary>
    /// prefab joinIn ? 
    /// </summary>
    [SerializeField]
    private GameObject m_JoinIn;
    /// <summary>
    /// prefab move
    /// </summary>
    [SerializeField]
    private GameObject m_Move;
    /// <summary>
    /// prefab repair 
    /// </summary>
    [SerializeField]
    private GameObject m_Repair;

    /// <summary>
    /// Both Unity callbacks are empty, so this component only keeps the serialized references.
    /// </summary>
    void Start()
    {
    }

    void Update()
    {
    }
}
