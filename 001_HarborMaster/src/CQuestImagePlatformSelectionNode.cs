/*
 * Each update, reads the current platform from CPlatformHider and copies the matching one of five
 * image inputs to the single output contact, or sets the output to null when the platform is None
 * or any value not handled below.
 */
using CCMonoBehaviour;
using UnityEngine;
using Dralavia;
using Dralavia.VSL;

[Dralavia.VSL.VSLNode("Platform Select Image", "Sprites/")]
public class CQuestImagePlatformSelectionNode : CVSLNode
{
  [NodeInputContactField("Mobile")]
  CImageContact MobileImage;

  [NodeInputContactField("Browser")]
  CImageContact BrowserImage;

  [NodeInputContactField("Editor")]
  CImageContact EditorImage;

  [NodeInputContactField("Console")]
  CImageContact ConsoleImage;

  [NodeInputContactField("Standalone")]
  CImageContact StandaloneImage;

  [NodeOutputContactField("Standalone")]
  CImageContact OutImage;

  public override void Update()
  {
    base.Update();

    PlatformType platform = CPlatformHider.QueryCurrentPlatform();

    switch (platform)
    {
      default:
      case PlatformType.None:
       OutImage.Value = null;
        break;

      case PlatformType.Editor:
        OutImage.Value = EditorImage.Value;
        break;

      // The Web platform value is served by the input labelled Browser.
      case PlatformType.Web:
        OutImage.Value = BrowserImage.Value;
      break;
      
      case PlatformType.Mobile:
        OutImage.Value = MobileImage.Value;
        break;

      case PlatformType.Standalone:
        OutImage.Value = StandaloneImage.Value;
        break;

      case PlatformType.Console:
        OutImage.Value = ConsoleImage.Value;
        break;

    }
  }
}
