/*
 * Shows a floating text popup that follows a unit's world position on the combat HUD, then hides
 * itself when the animator's current state has run its length. Init must be called before any
 * PlayAtPosition: it caches the Animator, the RectTransform and a reusable end-of-frame wait, and
 * starts the object inactive. PlayAtPosition sets the text and cancels any running follow loop
 * before starting a new one, so a repeated call replaces the popup rather than stacking a second
 * loop. Each frame the loop asks the HUD controller to turn the target's world position into
 * anchored HUD coordinates.
 */
using System.Collections;
using System.Text;

using TMPro;

using UnityEngine;

using Revolution.UI.GameCombat;

[RequireComponent(typeof(Animator))]
public class CombatFeedback : MonoBehaviour
{
    public TextMeshProUGUI m_Text;
    private RectTransform m_RectTransform;
    private Animator m_Animator;

    private Coroutine m_Coroutine;
    private CombatHUDController m_CombatHudController;
    /// <summary>
    /// Created once in Init and yielded on every frame of Playing, so the loop does not allocate a
    /// new wait per frame.
    /// </summary>
    private WaitForEndOfFrame m_WaitForEndOfFrame;

    public void Init(CombatHUDController combatHudController)
    {
        m_CombatHudController = combatHudController;

        m_Animator = GetComponent<Animator>();
        m_RectTransform = GetComponent<RectTransform>();
        m_WaitForEndOfFrame = new WaitForEndOfFrame();
        gameObject.SetActive(false);
    }

    public void PlayAtPosition(StringBuilder text, Transform transform)
    {
        m_Text.SetText(text);
        // Stopping the old loop restarts the countdown and retargets the popup; without it two
        // loops would move and hide the same RectTransform.
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
        }
        gameObject.SetActive(true);
        if(m_CombatHudController.gameObject.activeSelf)
        {
            m_Coroutine = StartCoroutine(Playing(transform));
        }
    }

    private IEnumerator Playing(Transform transform)
    {
        // The text lasts as long as the state playing on layer 0.
        float t = m_Animator.GetCurrentAnimatorStateInfo(0).length;
        // Placed before the first yield so the first shown frame already sits over the target.
        m_RectTransform.anchoredPosition = m_CombatHudController.AdjustPositionToResolution(transform.position);
        while (t > 0f)
        {
            yield return m_WaitForEndOfFrame;
            // t counts down in seconds; for a 1.2 s state, the popup hides after about 1.2 s of
            // frames.
            t -= Time.deltaTime;
            m_RectTransform.anchoredPosition = m_CombatHudController.AdjustPositionToResolution(transform.position);
        }

        this.gameObject.SetActive(false);
    }
}
