/*
 * Static helpers that create LineRenderer objects drawing circles, lines and rectangles for
 * debugging. Each helper loads the same named material from the asset cache and tints it with the
 * given colour. The renderers use local space, are rotated (270, 0, 0) and are raised by 0.1, so
 * points given in their local XY plane lie flat in the world XZ plane. When a parent is passed,
 * the object is attached while keeping its local transform; the timed circle is destroyed after
 * its duration.
 */
using UnityEngine;

namespace PrivoTro.DragonFire { // DragonFire
   public static class DebugVisualization {
      private static readonly string debugMaterialName = "DebugVisualMaterial";

      public static void AddTimedCircleVisulaization(Vector3 position, float duration, float range, Color color, int segments = 25) {
         // Created without a parent so that it can be placed in world space; the given position
         // replaces the default 0.1 height.
         var circle = AddCircleVisulaization(null, range, color, segments);

         circle.transform.position = position;

         GameObject.Destroy(circle, duration);
      }

      public static GameObject AddLineVisualization(GameObject obj, Vector3 start, Vector3 end, Color color) {
         GameObject tempLine = new GameObject();
         tempLine.name = "LineVisualization";
         LineRenderer lr = tempLine.AddComponent<LineRenderer>();
         lr.SetVertexCount(2);
         lr.SetPosition(0, start);
         lr.SetPosition(1, end);
         lr.useWorldSpace = false;
         lr.SetWidth(0.03f, 0.03f);
         lr.material = AssetManagement.Instance.AssetCache.GetAsset<Material>(debugMaterialName);
         // Reading the material back from the renderer gives it its own instance, so the tint does
         // not change the cached asset.
         lr.material.color = color;

         tempLine.transform.rotation = Quaternion.Euler(270, 0, 0);
         // Set before parenting with worldPositionStays false, so with a parent this becomes a 0.1
         // local offset above it.
         tempLine.transform.position = new Vector3(0, 0.1f, 0);

         if (obj != null) {
            tempLine.transform.SetParent(obj.transform, false);
         }

         return tempLine;
      }

      public static GameObject AddCircleVisulaization(GameObject obj, float range, Color color, int segments = 25) {
         GameObject tempLine = new GameObject();
         tempLine.name = "CircleVisualization";
         LineRenderer lr = tempLine.AddComponent<LineRenderer>();
         lr.SetVertexCount(segments + 1);
         lr.useWorldSpace = false;
         lr.SetWidth(0.03f, 0.03f);

         CreatePoints(segments, lr, range);

         lr.material = AssetManagement.Instance.AssetCache.GetAsset<Material>(debugMaterialName);
         lr.material.color = color;

         tempLine.transform.rotation = Quaternion.Euler(270, 0, 0);
         tempLine.transform.position = new Vector3(0, 0.1f, 0);

         if (obj != null) {
            tempLine.transform.SetParent(obj.transform, false);
         }

         return tempLine;
      }

      /// <summary>
      /// pointA is the top-left corner in local XY; the others lie width to the right and height
      /// down. For example, A (0,0), width 2 and height 1 give B (2,0), C (2,-1) and D (0,-1), and
      /// a fifth point repeats A to close the outline.
      /// </summary>
      public static GameObject AddRectangularVisualization(GameObject obj, Vector3 pointA, float width, float height, Color color) {
         var pointB = pointA;
         pointB.x += width;
         var pointC = pointB;
         pointC.y += -height;
         var pointD = pointA;
         pointD.y += -height;
         GameObject tempLine = new GameObject();
         tempLine.name = "RectABVisualization";
         LineRenderer lr = tempLine.AddComponent<LineRenderer>();
         lr.SetVertexCount(5);
         lr.SetPosition(0, pointA);
         lr.SetPosition(1, pointB);
         lr.SetPosition(2, pointC);
         lr.SetPosition(3, pointD);
         lr.SetPosition(4, pointA);
         lr.useWorldSpace = false;
         lr.SetWidth(0.03f, 0.03f);
         lr.material = AssetManagement.Instance.AssetCache.GetAsset<Material>(debugMaterialName);
         lr.material.color = color;

         tempLine.transform.rotation = Quaternion.Euler(270, 0, 0);
         tempLine.transform.position = new Vector3(0, 0.1f, 0);
         if (obj != null) {
            tempLine.transform.SetParent(obj.transform, false);
         }

         return tempLine;
      }

      /// <summary>
      /// Places segments+1 points starting at 20 degrees and stepping 360/segments, so the last
      /// point lands on the first and closes the ring. With 4 segments the angles are 20, 110, 200,
      /// 290 and 380. Sine goes to x and cosine to y.
      /// </summary>
      private static void CreatePoints(int segments, LineRenderer line, float radius) {
         float x;
         float y;
         float z = 0f;

         var angle = 20f;
         for (int i = 0; i < (segments + 1); i++) {
            x = Mathf.Sin(Mathf.Deg2Rad * angle) * radius;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * radius;
            line.SetPosition(i, new Vector3(x, y, z));

            angle += (360f / segments);
         }
      }
   }
} // DragonFire
