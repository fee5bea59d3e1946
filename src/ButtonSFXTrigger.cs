/*
 * Connects the inherited TriggerAudio to clicks on the Button on this object, once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonSFXTrigger : UISFXTrigger
{
    // Use this for initialization
    void Start()
    {
        BindTiggerListener(GetComponent<Button>());
    }

    public void BindTiggerListener(Button button)
    {
        button.onClick.AddListener( TriggerAudio);
    }
}
