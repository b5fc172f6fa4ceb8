/*
 * A vertical layout that shifts every odd-indexed child sideways when equal-width children would
 * not fit the panel height, forming a zigzag column. Horizontal layout runs the base layout first
 * and then moves the odd children.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InterlacedVerticalLayoutGroup : VerticalLayoutGroup
{
  public enum Direction
  {
    left,
    right
  }
  public float margin;
  public Direction direction = Direction.right;

  protected InterlacedVerticalLayoutGroup()
  {
  }

  public override void CalculateLayoutInputHorizontal()
  {
    base.CalculateLayoutInputHorizontal();
  }

  public override void CalculateLayoutInputVertical()
  {
    base.CalculateLayoutInputVertical();
  }

  public override void SetLayoutHorizontal()
  {
    childForceExpandHeight = false;
    childForceExpandWidth = false;

    base.SetLayoutHorizontal();

    if (rectChildren.Count > 0)
    {
      // The first child's width plus margin is used as the size of every cell.
      float cellWidth = Math.Abs(rectChildren[0].sizeDelta.x) + margin;
      float panelHeight = Math.Abs(rectTransform.sizeDelta.y);

      bool enteredTheInterlacingLayout = cellWidth * rectChildren.Count > panelHeight;

      if (enteredTheInterlacingLayout)
      {
        float cellRadius = cellWidth / 2;
        float panelRadius = panelHeight / rectChildren.Count / 2;

        // With cells as circles of radius cellWidth/2 packed into slots of panelHeight/count,
        // deltaX is half the offset at which neighbours touch. Example: width 100, height 240 and
        // 4 children give radii 50 and 30, deltaX 40, so odd children move 80.
        float deltaX = Mathf.Sqrt(cellRadius * cellRadius - panelRadius * panelRadius);

        for (int index = 0; index < rectChildren.Count; index++)
        {
          if (index % 2 == 1)
          {
            float staticPosValue = rectChildren[index].anchoredPosition.x - rectChildren[index].sizeDelta.x * rectChildren[index].pivot.x;
            float directionValue = direction == Direction.right ? 1 : -1;
            float calculatedPosValue = staticPosValue + directionValue * deltaX * 2;
            SetChildAlongAxis(rectChildren[index], 0, calculatedPosValue);
          }
        }
      }
    }
  }

  public override void SetLayoutVertical()
  {
    base.SetLayoutVertical();
  }
}
