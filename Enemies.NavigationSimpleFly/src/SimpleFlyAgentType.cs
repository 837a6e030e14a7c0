/*
 * Holds an agent kind's size, layer masks and placement rules, and answers the physics questions
 * from the graph and the agents: where a node may stand, where the ground lies below a point, and
 * whether a capsule of the agent's size can fly straight between two points. Flight checks sweep a
 * capsule standing on the start position toward the target, and trigger colliders count as hits.
 */
#nullable enable
using System;
using Enemies.Runtime;
using General.Debugging;
using UnityEngine;
using UnityEngine.Assertions;

namespace Enemies.NavigationSimpleFly
{
  
  [CreateAssetMenu(menuName = "ScriptableObjects/Enemies/Flying Agent Type")]
  public class SimpleFlyAgentType : ScriptableObject
  {
    [SerializeField] [HideInInspector] private int _layer;
    [SerializeField] private LayerMask _groundLayer;
    [SerializeField] private LayerMask _obstacleLayerMask = 0;
    /// <summary>
    /// Used in place of _obstacleLayerMask when a flight check also treats other nodes as
    /// obstacles.
    /// </summary>
    [SerializeField] private LayerMask _obstacleLayerMaskInclOtherNodes = 0;

    [SerializeField]
    [Tooltip("Node min height above ground")]
    private float _minHeightAboveGround = 1f;
    [SerializeField] private float _nodePlacementObstacleRadius = 1.5f;
    
    [SerializeField] private float _radius = 0.5f;
    [SerializeField] private float _height = 2f;
    
    private readonly Collider[] _colliders = new Collider[5];

    [ContextMenu("Get Obstacle Layer Mask From Project Settings")]
    private void GetObstacleLayerMaskFromProjectSettings() =>
      _obstacleLayerMask = _layer.GetObstacleLayerMask();

    public LayerMask ObstacleLayerMask => _obstacleLayerMask;
    
    public Vector3 MoveUp(Vector3 position)
      => position + (Vector3.up * _nodePlacementObstacleRadius * 1.5f);

    public Vector3 RaycastDown(Vector3 position)
    {
      // The ray starts at height 100 and reaches down 100 units, so it finds ground only between y
      // 0 and 100. Example: with the default, a hit at y 12 gives y 13. A miss returns
      // Vector3.zero, which SimpleFlyGraph rejects as a position.
      position.y = HighestYPosition;
      if (Physics.Raycast(position, Vector3.down, out RaycastHit hit, MaxYDistance, _groundLayer))
        return hit.point + Vector3.up * _minHeightAboveGround;
      else return Vector3.zero;
    }

    public bool IsValidPosition(Vector3 position)
    {
      return !Physics.CheckSphere(position, _nodePlacementObstacleRadius, _obstacleLayerMask);
    }

    public bool IsFlyable(INode from, INode to, bool collideWithOtherNodes = false) => 
        IsFlyable(from.Position, to.Position, collideWithOtherNodes);

    public bool IsFlyable(Vector3 fromPosition, Vector3 toPosition, bool collideWithOtherNodes = false)
    {
      Vector3 direction = (toPosition - fromPosition).normalized;
      // The sweep stops one placement radius short of the target, so the space right around the
      // target is not tested; for points 10 apart it sweeps 8.5 with the default radius.
      float distance = Vector3.Distance(fromPosition, toPosition) - _nodePlacementObstacleRadius;

      var (point1, point2) = GetCapsulePoints(fromPosition);

      LayerMask obstacleMask = collideWithOtherNodes ? _obstacleLayerMaskInclOtherNodes : _obstacleLayerMask;
      if (!Physics.CapsuleCast(point1, point2, _radius, direction, out _, distance, obstacleMask, QueryTriggerInteraction.Collide))
        return true;

      return false;
    }
    
    public int FlyableTest(INode from, INode to, RaycastHit[] hits)
    {
      // Unlike IsFlyable, this adds the SimpleFlyNode layer and stores the hits in the caller's
      // array, returning how many were stored.
      var obstacleMask = _obstacleLayerMask | LayerMask.GetMask("SimpleFlyNode");
      Vector3 direction = (to.Position - from.Position).normalized;
      float distance = Vector3.Distance(from.Position, to.Position) - _nodePlacementObstacleRadius;

      var (point1, point2) = GetCapsulePoints(from.Position);

      return Physics.CapsuleCastNonAlloc(point1, point2, _radius, direction, hits, distance, obstacleMask, QueryTriggerInteraction.Collide);
    }

    private (Vector3 position1, Vector3 position2) GetCapsulePoints(Vector3 position)
    {
      Vector3 point1 = position + Vector3.up * _radius;
      // With radius 0.5 and height 2, the capsule spans y to y + 2 above the given position.
      Vector3 point2 = position + Vector3.up * (_height - _radius);
      return (point1, point2);
    }

    public void DrawGizmo(Vector3 position, Color color)
    {
      var (point1, point2) = GetCapsulePoints(position);
      // Draws only when the capsule at this position overlaps an obstacle; the buffer only needs
      // to catch one.
      if (Physics.OverlapCapsuleNonAlloc(point1, point2, _radius, _colliders, _obstacleLayerMask) <= 0)
      {
        return;
      }

      Draw.DrawSolidCapsule(position + _height * Vector3.up * 0.5f, Quaternion.identity, _radius, _height, color);
    }

    private const float HighestYPosition = 100f;
    private const float LowestYPosition = 0f;
    private const float MaxYDistance = HighestYPosition - LowestYPosition;
  }
}
