// Stand-in for Spine's SkeletonRenderer: the mesh components it needs on its GameObject, which the game reads for materials and bounds.
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public partial class SkeletonRenderer
{
}
