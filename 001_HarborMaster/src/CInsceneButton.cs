/*
 * Detects clicks on a world-space object by casting a ray from the mouse position through the
 * isometric camera against this object's own collider. IsPressed records a press on click-down
 * over the collider. IsReleased is true only when the release also lands on it after such a press.
 * WasHit runs both and returns the recorded press. Init must run first to cache the collider, and
 * with Active false every query returns false.
 */
using UnityEngine;
public class CInsceneButton : MonoBehaviour
{
    private Collider m_Collider = null;
    /// <summary>
    /// Set by IsPressed on a hit. Cleared by any click-up seen by IsReleased while active, whether
    /// or not it lands on the collider.
    /// </summary>
    private bool m_bWasPressed = false;
    private bool m_bActive = true;

    public bool Active
    {
        get { return m_bActive; }
        set { m_bActive = value; }
    }

    public void Init()
    {
        if (m_Collider == null)
            m_Collider = GetComponent<Collider>();

        CDralaviaDebug.Assert(m_Collider);
        m_bWasPressed = false;
    }

    // Checks if a Click happened
    public bool IsPressed()
    {
        if (m_bActive && CInputManager.Instance.InputClickDown)
        {
            Ray ray = ((CCamera2D)CCamera2DIsometric.Instance).Camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (m_Collider.Raycast(ray, out hit, 1000000))
            {
                m_bWasPressed = true;
                return true;
            }
        }

        return false;
    }
    // Is the area pressed now
    public bool IsHit()
    {
        // Unlike IsPressed, this tests the held click state and records nothing.
        if (m_bActive && CInputManager.Instance.InputClick)
        {
            Ray ray = ((CCamera2D)CCamera2DIsometric.Instance).Camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (m_Collider.Raycast(ray, out hit, 1000000))
            {
                return true;
            }
        }

        return false;
    }

    public bool WasHit()
    {
        if (m_bActive)
        {
            // WasHit is true from the click-down frame over the collider until the next click-up
            // frame, when IsReleased clears the flag and false is returned.
            IsPressed();
            IsReleased();

            return m_bWasPressed;
        }

        return false;
    }

    //Return if the button was released
    public bool IsReleased()
    {
        if (m_bActive && CInputManager.Instance.InputClickUp)
        {
            if (m_bWasPressed)
            {
                Ray ray = ((CCamera2D)CCamera2DIsometric.Instance).Camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (m_Collider.Raycast(ray, out hit, 1000000))
                {
                    m_bWasPressed = false;
                    return true;
                }
            }
            // A release outside the collider still clears the press, so dragging off the object
            // and letting go gives no release.
            m_bWasPressed = false;
        }
        return false;
    }
}
