using System;
using Dralavia;
using HarborMaster;

public class CTestLogic : CLogicBase
{
  public CTestLogic()
    : base()
  {
    // Loads the "Terrain" scene.
    Scene = "Terrain";
  }

  public override void OnStart()
  {
    base.OnStart();

    // just hide the loading screen on loading. the Street is placed per code!
    CLoadingScreen logic = CLogicManager.Instance.GetLogic<CLoadingScreen>();
    // Progress 1 finishes the loading screen with nothing else loaded.
    logic.Progress = 1.0f;
  }

}
