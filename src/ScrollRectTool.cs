/*
 * Drives a ScrollRect from code. ScrollToTop records a request to reach one or more edges, and
 * CenterToItem records a RectTransform to bring into view. LateUpdate serves whichever is pending,
 * either in one step or by easing the normalized position each frame until it is within a small
 * margin. A pointer press cancels a smooth move to an item so the user can drag.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
  [RequireComponent( typeof( ScrollRect ) )]
  public class ScrollRectTool : MonoBehaviour, IPointerDownHandler
  {
    

    [Flags]
    public enum Direction
    {
      Top    = 1 << 0,
      Right  = 1 << 1,
      Bottom = 1 << 2,
      Left   = 1 << 3,
    };

    
    public bool     scrollOnStart = false;

    [EnumFlag]
    public          Direction direction = Direction.Top | Direction.Left;

    bool            requestedScroll;
    Direction       requestedScrollDirection;

    /// <summary>
    /// The fraction of the remaining distance covered per frame in smooth moves, clamped to 0..1
    /// where it is used; 0 never moves and 1 jumps at once.
    /// </summary>
    [Header( "Smooth scroll setings" )]
    public float    scrollSpeedMultiplier = 0.1f;
    
    float           smoothScrollDoneMargin = 0.001f;
    bool            smoothTransition;
    RectTransform   centerToItem;

    Canvas          _scrollerCanvas;
    ScrollRect      _scroller;

    /// <summary>
    /// Scrolls the list to top.
    /// </summary>
    /// <param name="smooth"> animated or immediate scrolling </param>
    public void ScrollToTop( bool smooth, Direction direction = Direction.Top )
    {
      // A disabled component ignores the request, because LateUpdate, which consumes it, does not
      // run while disabled.
      if( enabled )
      {
        requestedScroll = true;
        requestedScrollDirection = direction;
        smoothTransition = smooth;
      }
    }

    /// <summary>
    /// Scrolls the list to item.
    /// </summary>
    /// <param name="obj"> object to scroll to </param>
    /// <param name="smooth"> animated or immediate scrolling </param>
    public void CenterToItem( GameObject obj, bool smooth )
    {
      RectTransform rect = obj.GetComponent<RectTransform>();
      if( rect != null )
      {
        centerToItem = rect;
        smoothTransition = smooth;
      }
      else
      {
        Debug.LogError( "ScrollRectTool does not support scrolling to objects without Rect transform. Tried: " + obj );
      }
    }

    ScrollRect scroller
    {
      get
      {
        return _scroller != null ? _scroller : (_scroller = GetComponent<ScrollRect>());
      }
    }

    Canvas scrollerCanvas
    {
      get
      {
        return _scrollerCanvas != null ? _scrollerCanvas : (_scrollerCanvas = scroller.GetComponent<RectTransform>().RootCanvas() );
      }
    }

    [ContextMenu("Scroll now")]
    void ScrollNow()
    {
      ScrollToTop( false, direction );
    }
    
    public RectTransform contentArea
    {
      get
      {
        return scroller.content;
      }
    }

    public void OnPointerDown( PointerEventData eventData )
    {
      //Interrupting ongoing item scroll and taking direct control
      if( centerToItem != null && smoothTransition )
      {
        // Only smooth item moves are cancelled; a pending edge request keeps running.
        centerToItem = null;
      }
    }

    /// <summary>
    /// A pending edge scroll takes priority; a smooth edge request stays pending until it reaches
    /// the edge.
    /// </summary>
    void LateUpdate()
    {
      if( requestedScroll )
      {
        if( !smoothTransition )
        {
          requestedScroll = false;
          Canvas.ForceUpdateCanvases();
          RectTransform content = contentArea;
          RectTransform myRT = GetComponent<RectTransform>();
          // For example, content 1000 high in a viewport 400 high gives y = -500 + 200 = -300 for
          // Top and 300 for Bottom. The flags are applied in order, so Bottom overrides Top and
          // Left overrides Right when both are set.
          if( ( requestedScrollDirection & Direction.Top ) == Direction.Top )
          {
            // The vertical offset uses the viewport height.
            content.anchoredPosition = new Vector2( content.anchoredPosition.x, -content.rect.height / 2 + ( myRT.rect.height / 2 ) );
          }
          if( ( requestedScrollDirection & Direction.Right ) == Direction.Right )
          {
            content.anchoredPosition = new Vector2( -content.rect.width / 2, content.anchoredPosition.y );
          }
          if( ( requestedScrollDirection & Direction.Bottom ) == Direction.Bottom )
          {
            content.anchoredPosition = new Vector2( content.anchoredPosition.x, content.rect.height / 2  - ( myRT.rect.height / 2 ) );
          }
          if( ( requestedScrollDirection & Direction.Left ) == Direction.Left )
          {
            content.anchoredPosition = new Vector2( content.rect.width / 2, content.anchoredPosition.y );
          }

          // Clearing the velocity stops leftover inertia from carrying the content away from the
          // edge just set.
          scroller.velocity = Vector2.zero;
          Canvas.ForceUpdateCanvases();
        }
        else
        {
          // Normalized targets use 1 for top or right and 0 for bottom or left, and unset axes
          // keep their current value. Right is checked last, so here it wins over Left.
          Vector2 target = scroller.normalizedPosition;
          if( ( requestedScrollDirection & Direction.Top ) == Direction.Top ) target.y = 1f;
          if( ( requestedScrollDirection & Direction.Bottom ) == Direction.Bottom ) target.y = 0f;
          if( ( requestedScrollDirection & Direction.Left ) == Direction.Left ) target.x = 0f;
          if( ( requestedScrollDirection & Direction.Right ) == Direction.Right ) target.x = 1f;
          if( ScrollToObjSmooth( target, Mathf.Clamp01( scrollSpeedMultiplier ) ) )
            requestedScroll = false;
        }
      }
      else if( centerToItem != null )
      {
        if( !smoothTransition )
        {
          scroller.normalizedPosition = GetScrollPositionForItem( scroller, centerToItem, scrollerCanvas );
          centerToItem = null;
        }
        else
        {
          float speed = Mathf.Clamp01( scrollSpeedMultiplier );
          // The target is recomputed every frame, so it follows the item if layout changes during
          // the move.
          Vector2 target = ScrollRectTool.GetScrollPositionForItem( scroller, this.centerToItem, scrollerCanvas );
          if( ScrollToObjSmooth( target, speed ) )
            centerToItem = null;
        }
      }
    }

    Vector2 GetScrollAmountFromLeftTop()
    {
      var contentRect = scroller.content.GetComponent<RectTransform>();
      float parentHeight = contentRect.rect.height;

      Vector2 anchoredPos = contentRect.anchoredPosition;
      return new Vector2( -anchoredPos.x, anchoredPos.y + parentHeight / 2 );
    }

  //position values 0...1 from left bottom to top right
  public static Vector2 GetScrollPositionForItem(ScrollRect scroller, RectTransform scrollTarget, Canvas rootCanvas)
    {
      Vector2 newPosition = Vector2.zero;

      RectTransform viewportRT = scroller.GetComponent<RectTransform>();
      Rect contentRect = scroller.content.InScreenSpaceRect( rootCanvas );

      // The content rect is inset by half the viewport on each side, which gives the range of
      // viewport centres that keep the viewport inside the content.
      Vector2 minPosition = contentRect.min + 0.5f * viewportRT.rect.size;
      Vector2 maxPosition = contentRect.max - 0.5f * viewportRT.rect.size;
      Vector2 targetPosition = scrollTarget.InScreenSpacePosition( rootCanvas );

      // For example, content spanning x 0..1000 with a viewport 200 wide gives a range of
      // 100..900. An item centred at 500 maps to 0.5, and items closer to an end than half a
      // viewport clamp to 0 or 1.
      newPosition.x = Mathf.Clamp01( ( targetPosition.x - minPosition.x ) / ( maxPosition.x - minPosition.x ) );
      newPosition.y = Mathf.Clamp01( (targetPosition.y - minPosition.y ) / (maxPosition.y - minPosition.y ) );
      
      return newPosition;
    }
    
    bool ScrollToObjSmooth( Vector2 target, float speed )
    {
      bool completed_Hori = true;
      bool completed_Vert = true;

      if( scroller.horizontal )
      {
        // Moves a fixed fraction of the remaining gap: at speed 0.1 going from 0 toward 1, it
        // reaches 0.1, then 0.19, then 0.271, and so on.
        scroller.horizontalNormalizedPosition += ( target.x - scroller.horizontalNormalizedPosition ) * speed;
        if( Mathf.Abs( scroller.horizontalNormalizedPosition - target.x ) > smoothScrollDoneMargin )
          completed_Hori = false;
      }

      if( scroller.vertical )
      {
        scroller.verticalNormalizedPosition += ( target.y - scroller.verticalNormalizedPosition ) * speed;
        if( Mathf.Abs( scroller.verticalNormalizedPosition - target.y ) > smoothScrollDoneMargin )
          completed_Vert = false;
      }

      // An axis the ScrollRect cannot scroll counts as done, so a move on a vertical-only list
      // finishes once y arrives.
      if( !completed_Hori || !completed_Vert )
        return false;

      return true;
    }
  }
}
