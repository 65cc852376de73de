/*
 * Static GUI helpers. They pick the sprite name and sprite storage for a resource or harbor value,
 * and set a shader saturation value on renderers. They also place GUI elements over map tiles,
 * tween claim icons, and turn RectTransforms into world or screen rectangles. The sprite helpers
 * return a CSpriteRefInfo whose GetSprite does the lookup later. The screen-space helpers pick the
 * projection camera from the canvas render mode.
 */
using Holoville.HOTween;
using UnityEngine;

namespace HarborMaster.Gui
{
    public static class CGuiHelper
    {
        public static CSpriteRefInfo GetSpriteRefInfo(CRTypes.SResourceInfo _resource)
        {
            // NONE and EOL yield null with no log; products yield null with a logged error.
            if (_resource.type == CRTypes.EResourceType.NONE || _resource.type == CRTypes.EResourceType.EOL)
            {
                return null;
            }

            if (CRTypes.IsProduct(_resource.type))
            {
                CDralaviaDebug.LogError("Cannot get a sprite from a product with this method, because products depend on the production building.");
                return null;
            }

            CSpriteRefInfo spriteInfo = new CSpriteRefInfo();
            if (_resource.type == CRTypes.EResourceType.COLLECTABLE)
            {
                spriteInfo.spriteName = CInventoryManager.Instance.GetDescription(_resource.subType, false).Spritename;
                spriteInfo.RefStorage = CSingleton<CCollectableSpriteInfo>.GetInstance().RefStorage;
            }
            else if (_resource.type == CRTypes.EResourceType.EXHIBITION_ITEM)
            {
                spriteInfo.spriteName = CDescriptionRegistry.Instance.GetExhibitionItemDescription(_resource.subType).Spritename;
                spriteInfo.RefStorage = CSingleton<CExhibitionItemSpriteInfo>.GetInstance().RefStorage;
            }
            else
            {
                // Plain resources use the enum member's name as the sprite name, so renaming a
                // member needs the matching sprite renamed in the resource storage.
                spriteInfo.spriteName = _resource.type.ToString();
                spriteInfo.RefStorage = CResourceSpriteInfo.Instance.RefStorage;
            }

            return spriteInfo;
        }
        
        public static CSpriteRefInfo GetSpriteRefInfo(CRTypes.EHarborValue _harborValue)
        {
            if (_harborValue == CRTypes.EHarborValue.NONE)
            {
                return null;
            }
            
            CSpriteRefInfo spriteInfo = new CSpriteRefInfo();
            spriteInfo.spriteName = _harborValue.ToString();
            spriteInfo.RefStorage = CResourceSpriteInfo.Instance.RefStorage;
            
            return spriteInfo;
        }
        
        public static void SetSaturation(GameObject _GameObject, float _Saturation)
        {
            Renderer[] renderers = _GameObject.GetComponentsInChildren<Renderer>();

            foreach (var renderer in renderers)
            {
                if (renderer != null)
                {
                    // Renderer.material gives each renderer its own material instance, so the
                    // shared material is left unchanged. The shader needs a _Saturation property
                    // for this to have any effect.
                    renderer.material.SetFloat("_Saturation", _Saturation);
                }
            }
        }
        
        public static Vector2 GridToGuiPosition(SGridPos _gridPos)
        {
            // Convert TileCam Position to Viewport Position
            Vector2 viewportPosition = CTerrain.TileMap.GetViewportPositionOfTile(CHorseFarmCamera.CurrentCam, _gridPos.x, _gridPos.y);
            // Convert Viewport Position to Camera Position
            viewportPosition.x = viewportPosition.x * (1280f * CGuiManager.Instance.BaseCorrectionFactor.x * CGuiManager.Instance.TargetGuiScalingFactor.x);
            // Viewport coordinates run 0 to 1. Scaling by the 1280x720 reference size times the
            // correction and target factors gives GUI units. Example with all factors 1: viewport
            // (0.75, 0.5) becomes (960, 360), and after the half-size offset below it becomes
            // (320, 0).
            viewportPosition.y = viewportPosition.y * (720f * CGuiManager.Instance.BaseCorrectionFactor.y * CGuiManager.Instance.TargetGuiScalingFactor.x);
            // Offset position to make 0,0 the center of the viewport
            viewportPosition.x -= 1280f * CGuiManager.Instance.BaseCorrectionFactor.x * CGuiManager.Instance.TargetGuiScalingFactor.x * 0.5f;
            viewportPosition.y -= 720f * CGuiManager.Instance.BaseCorrectionFactor.y * CGuiManager.Instance.TargetGuiScalingFactor.x * 0.5f;
            // Gui System use the middle of the viewport as 0,0; the translated (tilecam-space) position of the clicked tile can then directly be assigned to the Icon
            return viewportPosition;
        }

        public static void GuiClaimIconAnimation(CClaimIcon2 _claimIcon)
        {
            // Grows the icon to 1.25 times its current scale over 3 seconds and calls
            // OnClaimAnimationComplete when the tween ends. A second call starts from the
            // already-grown scale.
            Vector3 endScale = _claimIcon.transform.localScale * 1.25f;
            HOTween.To(_claimIcon.transform, 3f, new TweenParms()
                .Prop("localScale", endScale)
                .Ease(EaseType.EaseOutQuad)
                .OnComplete(_claimIcon.OnClaimAnimationComplete));
        }

        // returns a world rect
        public static Rect GetWorldRect(RectTransform rectTransform)
        {
            Vector3[] worldCorners = new Vector3[4];
            rectTransform.GetWorldCorners( worldCorners );
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. So the rect
            // starts at the top-left corner and its size is bottom-right minus top-left: a
            // positive width and, for an unrotated rect, a negative height.
            return new Rect(worldCorners[1], worldCorners[3]-worldCorners[1]);
        }
        
        // returns a screen rect
        public static Rect GetScreenRect(RectTransform rectTransform, Canvas canvas)
        {
            Vector3[] worldCorners = new Vector3[4];
            Vector3[] screenCoords = new Vector3[2];
            rectTransform.GetWorldCorners( worldCorners );
            
            // Camera and world-space canvases project through their worldCamera; overlay canvases
            // pass a null camera.
            if (canvas.renderMode == RenderMode.ScreenSpaceCamera || canvas.renderMode == RenderMode.WorldSpace)
            {
                screenCoords[0] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, worldCorners[1]);
                screenCoords[1] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, worldCorners[3]);
            }
            else
            {
                screenCoords[0] = RectTransformUtility.WorldToScreenPoint(null, worldCorners[1]);
                screenCoords[1] = RectTransformUtility.WorldToScreenPoint(null, worldCorners[3]);
            }
            // Flips y from a bottom-left to a top-left origin. Example with Screen.height 720: the
            // top-left corner at y 600 becomes 120 and the bottom-right at 400 becomes 320, giving
            // a height of 200.
            screenCoords[0].y = Screen.height - screenCoords[0].y;
            screenCoords[1].y = Screen.height - screenCoords[1].y;
            
            return new Rect(screenCoords[0], screenCoords[1]-screenCoords[0]);
        }
        
        // converts a position from the local/relative space of the rect to the screen space
        public static Vector2 LocalToScreen(Vector2 _localPos, RectTransform _rectTransform, Canvas _canvas)
        {
            // TransformPoint returns a Vector3; its z is kept for the projection.
            Vector3 worldPos = _rectTransform.TransformPoint(_localPos);

            if (_canvas.renderMode == RenderMode.ScreenSpaceCamera || _canvas.renderMode == RenderMode.WorldSpace)
            {
                return RectTransformUtility.WorldToScreenPoint(_canvas.worldCamera, worldPos);
            }

            // Unlike GetScreenRect, y is not flipped here, so the result keeps the bottom-left
            // screen origin.
            return RectTransformUtility.WorldToScreenPoint(null, worldPos);
        }
    }

    public class CSpriteRefInfo
    {
        public string               spriteName = null;
        public CSpriteRefStorage    RefStorage = null;
        
        public UnityEngine.Sprite GetSprite()
        {
            // RefStorage must be set; GetSpriteRefInfo fills both fields whenever it returns a
            // value.
            return RefStorage.GetSprite(spriteName);
        }
    }
}
