/*
 * Holds the screen manager instance and a GUI container that is created on the first AddScreen
 * call. Each manager update forwards to the container once it exists, and Instance is valid
 * between OnAddManager and OnRemoveManager.
 */
using UnityEngine;



public class CScreenManager : CDralaviaManagerBase
{    
    static private CScreenManager m_Instance;

    private CLogicGui m_GuiContainer = null;        

    
    static public CScreenManager Instance
    {
        get
        {
            return(m_Instance);
        }
    }

    protected override void OnAddManager()
    {    
        m_GuiContainer = null;
        m_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        m_Instance = null;
    }
    
    protected override void OnUpdateManager(float aTimeElapsed)
    {
        if(m_GuiContainer!=null)
        {   
            m_GuiContainer.OnUpdate();
        }
    }

    public void AddScreen(CGuiScreen _Screen)
    {
        if(m_GuiContainer==null)
        {
            m_GuiContainer = new CLogicGui();
        }
        m_GuiContainer.AddScreen(_Screen);
    }
}
