/*
 * Runs a street editing dialog. While it is open, clicks on the tile map place or remove street
 * tiles, and a colored rectangle follows the pointer to show whether a street may go on the
 * hovered tile. OnStart locks selection input, shows the grid and hooks the camera's scroll event;
 * OnEnd undoes these, saves the streets and destroys the markers. Each PostUpdate first handles a
 * finished click and then updates the pointer marker. The scroll event cancels a pending click, so
 * dragging the map does not edit tiles.
 */
using Dralavia;
using UnityEngine;
using UnityEngine.UI;

public class CStreetBuilder : CDialog
{
    Text TextInfoVal;
    Text TxtCoordVal;
    /// <summary>
    /// Set by OnScrollMove when the camera scrolls, and reset on both press and release.
    /// </summary>
    bool m_bIsScrolling = false;
    /// <summary>
    /// True only when the current press began with fewer than two touches and not over a UI
    /// element.
    /// </summary>
    bool m_bClicked = false;
    ToggleGroup m_TileSelector;
    Toggle m_SelectStreet;
    /// <summary>
    /// Slot 0 is the green placeable marker and slot 1 the red blocked marker; they are created and
    /// destroyed together, so a check on slot 0 stands for both.
    /// </summary>
    GameObject[] m_ObjHighlight = new GameObject[2];

    public CStreetBuilder()
        : base()
    {
        Scene = "StreetBuilder";
    }

    public override void OnStart()
    {
        CSelectionManager.Instance.LockInput();
        CTerrainManager.Instance.Terrain.GridRenderer.Show(true);

        TextInfoVal = FindElement<Text>("TxtInfoVal");
        if(null != TextInfoVal)
        {
            TextInfoVal.text = "Not Scrolling";
        }

        TxtCoordVal = FindElement<Text>("TxtCoordVal");
        if (null != TxtCoordVal)
        {
            TxtCoordVal.text = "- / -";
        }

        m_TileSelector = FindElement<ToggleGroup>("TileSelector");
        m_SelectStreet = FindElement<Toggle>("Street");

        CCamera2DSmooth.Instance.OnScrollMove += OnScrollMove;

        // LockInput is called twice here and UnlockInput twice in OnEnd, so the calls stay paired.
        CSelectionManager.Instance.LockInput();
    }

    public override void OnEnd()
    {
        CSelectionManager.Instance.UnlockInput();

        // hide the grid
        CTerrainManager.Instance.Terrain.GridRenderer.Show(false);

        CCamera2DSmooth.Instance.OnScrollMove -= OnScrollMove;

        // Writes the streets changed while the dialog was open to the savegame before it closes.
        CStreetManager.Instance.SyncStreetsToSavegame();

        TextInfoVal = null;
        TxtCoordVal = null;

        // remove highlight
        if (m_ObjHighlight[0])
        {
            Object.Destroy(m_ObjHighlight[0]);
            m_ObjHighlight[0] = null;

            Object.Destroy(m_ObjHighlight[1]);
            m_ObjHighlight[1] = null;
        }

        CSelectionManager.Instance.UnlockInput();
        base.OnEnd();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override void PostUpdate()
    {
        // The label shows the scroll state as it was before this frame's input is handled.
        if (null != TextInfoVal)
        {
            if(m_bIsScrolling)
            {
                TextInfoVal.text = "Do Scrolling";
            }
            else
            {
                TextInfoVal.text = "Not Scrolling";
            }
        }

        SGridPos pos = default(SGridPos);

        if (CInputManager.Instance.InputClickDown)
        {
            m_bIsScrolling = false;
            // A press with two or more touches, or one over a UI element, never counts as a click.
            m_bClicked = CInputManager.Instance.GetTouchCount() < 2 && !CSelectionManager.IsPointerOverGameObject();
        }
        else if (CInputManager.Instance.InputClickUp)
        {
            // A scroll event between press and release clears m_bClicked, so dragging the map
            // neither places nor removes a tile.
            if (!m_bIsScrolling && m_bClicked)
            {
                // only test for touch when not scrolling
                if (CTerrain.TileMap.GetTileAtScreenPosition(CCamera2DSmooth.Instance.Camera, Input.mousePosition, out pos.x, out pos.y))
                {
                    tk2dTileMap map = CTerrain.TileMap;

                    // With any tile toggle on, the click places a tile; with none on, it removes
                    // the street at the tile.
                    if (m_TileSelector.AnyTogglesOn())
                    {
                        // The Street toggle places the bark road tile only when the grid accepts
                        // the street there.
                        if (m_SelectStreet.isOn)
                        {
                            int nStreetTile = 0;
                            // The sprite id is looked up by name on each click; if the name is not
                            // found, nothing is placed.
                            if (map.GetSpriteIdByName("034_barkRoad_none", ref nStreetTile))
                            {
                                if (CTerrain.Current.Grid.TryPlaceStreet(pos))
                                {
                                    tk2dRuntime.TileMap.TilePlacer.SplatTileIngame(map, pos.x, pos.y, 1, nStreetTile, 0, false);
                                }
                            }
                        }
                        else
                        {
                            // Any other toggle places the asphalt road tile without asking the
                            // grid.
                            int nStreetTile = 0;
                            if (map.GetSpriteIdByName("018_asphaltRoad_none", ref nStreetTile))
                            {
                                tk2dRuntime.TileMap.TilePlacer.SplatTileIngame(map, pos.x, pos.y, 1, nStreetTile, 0, false);
                            }
                        }
                    }
                    else
                    {
                        if (CTerrain.Current.Grid.TryRemoveStreet(pos))
                        {
                            // The same call as placement, but with sprite id -1.
                            tk2dRuntime.TileMap.TilePlacer.SplatTileIngame(map, pos.x, pos.y, 1, -1, 0, false);
                        }
                    }
                }
            }
            // Both flags are cleared on every release, whether or not a tile was changed.
            m_bIsScrolling = false;
            m_bClicked = false;
        }

        HandleScrolling();

        base.PostUpdate();
    }

    /// <summary>
    /// Runs every PostUpdate: while scrolling it hides the coordinates and destroys the markers;
    /// otherwise it tracks the tile under the pointer.
    /// </summary>
    private void HandleScrolling()
    {
        SGridPos pos = default(SGridPos);

        if (m_bIsScrolling)
        {
            if (null != TxtCoordVal)
            {
                TxtCoordVal.text = "- / -";
            }

            // remove highlight
            if (m_ObjHighlight[0])
            {
                Object.Destroy(m_ObjHighlight[0]);
                m_ObjHighlight[0] = null;

                Object.Destroy(m_ObjHighlight[1]);
                m_ObjHighlight[1] = null;
            }
        }
        else
        {
            if (CTerrain.TileMap.GetTileAtScreenPosition(CCamera2DSmooth.Instance.Camera, Input.mousePosition, out pos.x, out pos.y))
            {
                if (!m_ObjHighlight[0])
                {
                    // On the first frame over the map both markers are created hidden; they are
                    // moved and shown from the next frame on.
                    m_ObjHighlight[0] = CTerrain.Current.AddHighlightRect(pos, 1, 1, new Color(0f, 1f, 0f, 0.5f));
                    m_ObjHighlight[0].layer = 11;
                    m_ObjHighlight[0].SetActive(false);

                    // add a highlighting rectangle wherever the pointer points at
                    m_ObjHighlight[1] = CTerrain.Current.AddHighlightRect(pos, 1, 1, new Color(1f, 0f, 0f, 0.5f));
                    m_ObjHighlight[1].layer = 11;
                    m_ObjHighlight[1].SetActive(false);
                }
                else
                {
                    // move highlighting rectangle to pointer position
                    Vector3 v3Newpos = CTerrain.TileMap.GetTileCenterPosition(pos.x, pos.y);
                    m_ObjHighlight[0].transform.position = v3Newpos;
                    m_ObjHighlight[1].transform.position = v3Newpos;

                    // Exactly one marker is active: green when IsStreetPlaceable accepts the tile,
                    // red otherwise.
                    bool bPlaceable = CTerrain.Current.Grid.IsStreetPlaceable(pos);
                    m_ObjHighlight[0].SetActive(bPlaceable);
                    m_ObjHighlight[1].SetActive(!bPlaceable);
                }

                if (null != TxtCoordVal)
                {
                    TxtCoordVal.text = pos.x.ToString() + " / " + pos.y.ToString();
                }
            }
            else
            {
                // When the pointer is off the map, the coordinates are reset and the markers
                // destroyed, so they are built anew when it returns.
                if (null != TxtCoordVal)
                {
                    TxtCoordVal.text = "- / -";
                }

                // remove highlight
                if (m_ObjHighlight[0])
                {
                    Object.Destroy(m_ObjHighlight[0]);
                    m_ObjHighlight[0] = null;

                    Object.Destroy(m_ObjHighlight[1]);
                    m_ObjHighlight[1] = null;
                }
            }
        }
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);
        HandleButtonInput(_Button, _EventIdentifier);
    }

    void HandleButtonInput(Selectable _Button, string _EventIdentifier)
    {
        // Closing removes this dialog from the logic manager; the other identifiers are passed to
        // the base class only.
        if (_EventIdentifier == "btn_close")
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
    }

    /// <summary>
    /// Subscribed in OnStart and unsubscribed in OnEnd; clearing m_bClicked here keeps a drag from
    /// being taken as a click on release.
    /// </summary>
    public void OnScrollMove()
    {
        m_bIsScrolling = true;
        m_bClicked = false;
    }
}
