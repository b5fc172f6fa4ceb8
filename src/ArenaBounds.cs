/*
 * Builds the arena's side walls from what the battle camera sees and registers them with the
 * physics handler, then keeps them following the camera. Start waits for BattleField.Instance,
 * creates a left and right vertical plane through the camera plus fixed front and back planes, and
 * stores the side-plane indices. Update moves only the two side planes.
 */
using System;
using PrivoTro.DragonFire;
using System.Collections;
using UnityEngine;

namespace PrivoTro.DragonFire
{
public class ArenaBounds : MonoBehaviour
{
    public GameObject cameraRoot;
    public float backBound = 4.5f;
    public float frontBound = -3.8f;
    
    private int leftPlaneIndex;
    private int rightPlaneIndex;
    private PhysicsHandler physics;
    private Plane leftPlane;
    private Plane rightPlane;
    private Vector3 originalRootPosition;
    private Camera battleCamera;
    
    private IEnumerator Start()
    {
        while (BattleField.Instance == null)
        {
            yield return null; 
        }
        physics = GameObject.FindObjectOfType<PhysicsHandler>();
        battleCamera = cameraRoot.GetComponentsInChildren<Camera>()[0];
        
        Vector3 campos = battleCamera.transform.position;
        // Each side normal comes from the vector from the camera to the middle of a viewport edge,
        // turned a quarter turn about the Y axis, with its height removed and normalized, so it is
        // horizontal and points across that edge. The right edge turns one way and the left edge
        // turns the opposite way.
        Vector3 backRight = battleCamera.ViewportToWorldPoint(new Vector3(1, 0.5f, battleCamera.nearClipPlane));
        Quaternion rot = Quaternion.AngleAxis(90, new Vector3(0,1,0));
        Vector3 right = Quaternion.Inverse(rot) * (backRight - campos);
        right.y = 0;
        right.Normalize();
        
        Vector3 backLeft = battleCamera.ViewportToWorldPoint(new Vector3(0, 0.5f, battleCamera.nearClipPlane));
        Vector3 left = rot * (backLeft - campos);
        left.y = 0;
        left.Normalize();
        
        leftPlane = Plane.FromNormalAndPosition(left, campos);
        rightPlane = Plane.FromNormalAndPosition(right, campos);
        
        leftPlaneIndex = physics.AddPlane(leftPlane);
        rightPlaneIndex = physics.AddPlane(rightPlane);
        originalRootPosition = cameraRoot.transform.position;

        // Unity's Plane(normal, d) keeps points where dot(normal, p) + d = 0. With normal (0,0,1)
        // and d = 3.8, that is z = -3.8, which is frontBound. The next plane, with (0,0,-1) and d
        // = 4.5, gives z = 4.5, which is backBound. Their indices are not kept, so they never
        // move.
        physics.AddPlane(new Plane(new Vector3(0, 0, 1), -frontBound));
        physics.AddPlane(new Plane(new Vector3(0, 0, -1), backBound));
    }
    
    private void Update()
    {
        // physics stays null until the Start coroutine has finished, so the walls are not updated
        // before they exist.
        if (physics != null)
        {
            // The offset is measured from the root position saved in Start, and leftPlane and
            // rightPlane are never reassigned. Each frame therefore places the walls at an
            // absolute offset from their original position rather than adding movement on top of
            // the last frame.
            physics.ModifyPlane(leftPlaneIndex, leftPlane.MovedAlong(cameraRoot.transform.position - originalRootPosition));
            physics.ModifyPlane(rightPlaneIndex, rightPlane.MovedAlong(cameraRoot.transform.position - originalRootPosition));
        }
    }
}
}
