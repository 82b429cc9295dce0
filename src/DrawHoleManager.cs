using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Draws the dug tunnels: each registered point leaves a hole every drawInterval that it moves,
/// sized by its type and its owner's scale, and each hole closes after the duration set for the
/// terrain that onHoleAdded reports for it (never when none is set). Holes are children placed at
/// the drawn world position, so this object's own offset is that of the hole camera.
/// </summary>
public class DrawHoleManager : MonoBehaviour
{
    public enum DrawHoleType
    {
        character,
        missile,
    }

    [Serializable]
    public class HoleDurationModel
    {
        public eTerrain terrain;
        public float duration;
    }

    public Func<Transform, eTerrain> onHoleAdded;

    [SerializeField]
    private GameObject holePrefab;
    [SerializeField]
    private HoleDurationModel[] holeDurationModels = new HoleDurationModel[0];
    [SerializeField]
    private float characterHoleRadius = 1f;
    [SerializeField]
    private float missileHoleRadius = 0.5f;
    [SerializeField]
    private float drawInterval = 0.5f;

    private class DrawPoint
    {
        public DrawHoleType type;
        public Transform owner;
        public bool isDrawn;
        public Vector3 lastPosition;
    }

    private class Hole
    {
        public GameObject gameObject;
        public float radius;
        public float closeTime;
    }

    private readonly Dictionary<Transform, DrawPoint> drawPoints = new Dictionary<Transform, DrawPoint>();
    private readonly List<Hole> holes = new List<Hole>();

    public void DebugSetUpFields(HoleDurationModel[] holeDurationModels)
    {
        this.holeDurationModels = holeDurationModels;
    }

    public void AddTransform(Transform drawPoint, DrawHoleType type, Transform owner)
    {
        drawPoints[drawPoint] = new DrawPoint { type = type, owner = owner };
    }

    public void RemoveTransform(Transform drawPoint)
    {
        drawPoints.Remove(drawPoint);
    }

    /// <summary>
    /// One missile-sized hole, scaled, where the transform is.
    /// </summary>
    public void OneShot(Transform at, float scale)
    {
        AddHole(at.position, missileHoleRadius * scale);
    }

    public bool IsHit(Vector3 position)
    {
        foreach (var hole in holes)
        {
            var distance = hole.gameObject.transform.localPosition - position;
            distance.z = 0f;
            if (distance.sqrMagnitude <= hole.radius * hole.radius)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every hole closes now, and each point starts drawing again from where it is.
    /// </summary>
    public void ClearHoles()
    {
        foreach (var hole in holes)
        {
            ObjectPoolService.Instance.ReleaseGameObject(hole.gameObject);
        }
        holes.Clear();
        foreach (var drawPoint in drawPoints.Values)
        {
            drawPoint.isDrawn = false;
        }
    }

    private void LateUpdate()
    {
        foreach (var hole in holes.Where(hole => hole.closeTime <= Time.time).ToArray())
        {
            ObjectPoolService.Instance.ReleaseGameObject(hole.gameObject);
            holes.Remove(hole);
        }

        foreach (var pair in drawPoints)
        {
            var position = pair.Key.position;
            var drawPoint = pair.Value;
            if (drawPoint.isDrawn && Vector2.Distance(position, drawPoint.lastPosition) < drawInterval)
            {
                continue;
            }
            var radius = drawPoint.type == DrawHoleType.character ? characterHoleRadius : missileHoleRadius;
            AddHole(position, radius * drawPoint.owner.localScale.x);
            drawPoint.isDrawn = true;
            drawPoint.lastPosition = position;
        }
    }

    private void AddHole(Vector3 position, float radius)
    {
        var hole = ObjectPoolService.Instance.ReSpawnGameObjectFromPrefab(holePrefab, true);
        hole.transform.SetParent(transform, false);
        hole.transform.localPosition = new Vector3(position.x, position.y, 0f);
        hole.transform.localScale = Vector3.one * radius * 2f;

        var terrain = onHoleAdded == null ? eTerrain.none : onHoleAdded(hole.transform);
        var durationModel = holeDurationModels.FirstOrDefault(model => model.terrain == terrain);
        holes.Add(new Hole
        {
            gameObject = hole,
            radius = radius,
            closeTime = durationModel == null ? float.PositiveInfinity : Time.time + durationModel.duration,
        });
    }
}
