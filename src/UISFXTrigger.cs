using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Plays the interface's sounds through MasterAudio. Each method plays its own sound group, named
/// in the inspector; TriggerAudio plays m_SFXName, the one sound of a button or panel.
/// </summary>
public class UISFXTrigger : MonoBehaviour
{
    public string m_SFXName = "UIButtonClick";

    [Header("Mission Report")]
    [SerializeField]
    private string m_ReportWinSFXName = "UIMessageMissionReport";
    [SerializeField]
    private string m_ReportLoseSFXName = "UIMessageMissionReport";

    [Header("Panels")]
    [SerializeField]
    private string m_OpenPaperPanelSFXName = "UIOpenPaperPanel";
    [SerializeField]
    private string m_OpenTurnFlagSFXName = "UIOpenTurnFlag";
    [SerializeField]
    private string m_CloseDialogSFXName = "UICloseDialog";

    [Header("Combat")]
    [SerializeField]
    private string m_SelectUnitSFXName = "UISelectUnit";
    [SerializeField]
    private string m_SelectMoveTileSFXName = "UISelectMoveTile";

    [Header("Deploy")]
    [SerializeField]
    private string m_LevelUpSFXName = "UILevelUp";

    public void TriggerAudio()
    {
        MasterAudio.PlaySound(m_SFXName);
    }

    public void TriggerReportWin()
    {
        MasterAudio.PlaySound(m_ReportWinSFXName);
    }

    public void TriggerReportLose()
    {
        MasterAudio.PlaySound(m_ReportLoseSFXName);
    }

    /// <summary>
    /// Stops every voice of the named sound group now playing.
    /// </summary>
    public void Stop(string sfxName)
    {
        MasterAudio.StopAllOfSound(sfxName);
    }

    public void TriggerOpenPaperPanel()
    {
        MasterAudio.PlaySound(m_OpenPaperPanelSFXName);
    }

    public void TriggerSelectUnit()
    {
        MasterAudio.PlaySound(m_SelectUnitSFXName);
    }

    public void TriggerSelectMoveTile()
    {
        MasterAudio.PlaySound(m_SelectMoveTileSFXName);
    }

    public void TriggerOpenTurnFlag()
    {
        MasterAudio.PlaySound(m_OpenTurnFlagSFXName);
    }

    public void TriggerLevelUp()
    {
        MasterAudio.PlaySound(m_LevelUpSFXName);
    }

    public void TriggerCloseDialog()
    {
        MasterAudio.PlaySound(m_CloseDialogSFXName);
    }
}
