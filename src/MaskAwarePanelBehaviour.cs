/*
 * Shows the serialized mask while this panel is enabled and hides it when disabled.
 */
using UnityEngine;

public class MaskAwarePanelBehaviour : MonoBehaviour
{
    [SerializeField]
    private GameObject mask;

    void OnEnable()
    {
        mask.SetActive(true);
    }

    void OnDisable()
    {
        mask.SetActive(false);
    }
}
