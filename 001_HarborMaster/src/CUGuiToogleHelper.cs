/*
 * Keeps the GameObjectIsOn object's active state equal to the Toggle on the same GameObject, once
 * at Start and again on every value change; without a GameObjectIsOn, nothing is shown or hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using Dralavia;

[RequireComponent(typeof(Toggle))]
public class CUGuiToogleHelper : MonoBehaviour {

    public GameObject GameObjectIsOn;

    private Toggle m_toggle;

    public void Start()
    {
        m_toggle = GetComponent<Toggle>();
        m_toggle.onValueChanged.AddListener(OnToggleValueChanged);
        if (GameObjectIsOn != null)
        {
            GameObjectIsOn.SetActive(m_toggle.isOn);
        }
    }

    void OnToggleValueChanged(bool _value)
    {
        if (GameObjectIsOn != null)
        {
            GameObjectIsOn.SetActive(_value);
        }
    }

}
