/*
 * Plays a tutorial video by the route chosen in playType. It then adds an exit requirement that
 * holds until DragonFireMovie reports its player inactive, whichever route was used.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class TAVideo : TABehaviour<TutorialVideoDef>
  {
  }

  [Serializable]
  public class TutorialVideoDef : TutorialDef
  {
    
    public enum PlayType
    {
      STREAMINGASSETS,
      DOWNLOADED,
      STREAMING,
      UNITYWRAPPER
    }

    public enum WrapVideoMode
    {
      /// <summary>
      /// These values are cast directly to Unity's FullScreenMovieControlMode, so their order and
      /// numbers must match it.
      /// </summary>
      Full = 0,
      Minimal,
      CancelOnInput,
      Hidden

    }

    /// <summary>
    /// videoUrl is passed unchanged to whichever player playType selects.
    /// </summary>
    public string       videoUrl;
    public PlayType     playType = PlayType.STREAMING;
    public WrapVideoMode mode;

    protected override void ActivateInstantly()
    {
      switch (playType)
      {
        case PlayType.STREAMINGASSETS:
        // Both local-file routes share the download-and-play call.
        case PlayType.DOWNLOADED:
          Singleton<DragonFireMovie>.Instance.DownloadAndPlayMovie(videoUrl);
          break;
            
        case PlayType.STREAMING:
          Singleton<DragonFireMovie>.Instance.PlayMovie(videoUrl, false,   DragonFireMovie.EType.STREAMING, false, DragonFireMovie.DisplayType.PRESERVE_VIDEO_ASPECT);
          break;

        case PlayType.UNITYWRAPPER:
          // mode is used only on this route.
          var currentmode = (FullScreenMovieControlMode)mode;
          Handheld.PlayFullScreenMovie(videoUrl, Color.black, currentmode);
          break;
      }
     

      var requirement = new DelegateRequirement(CheckVideoHasEnded);
      exitRequirements.Add(requirement);

      Debug.Log("Attempted to play video");
    }

    private bool CheckVideoHasEnded()
    {
      return !Singleton<DragonFireMovie>.Instance.IsPlayerActive();
    }
  }
}
