/*
 * Keeps a row of child PhysicsHole colliders side by side along x, each colliderWidth wide, and
 * sends each hole request to the collider whose span holds the point. MakeHole cuts the hole in
 * that collider, and also in one neighbour when the circle reaches within holeRadius of a seam. It
 * then schedules a delayed refill coroutine for every cut. Update moves the leftmost collider to
 * the right end once it has scrolled past the camera's left edge, so physicsHoles stays ordered
 * left to right. A separate coroutine calls OnUpdate on one collider per frame in turn.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class PhysicsHoleManager : MonoBehaviour
{
    /// <summary>
    /// Ordered left to right by x; index 0 is the leftmost and is the one Update recycles.
    /// </summary>
    private List<PhysicsHole> physicsHoles;
    private Camera mainCam;
    public int holeVerticesCount;
    public float distanceThreshold;
    public float colliderWidth;
    public float colliderHeight;
    private PhysicsHole hitHole;
    /// <summary>
    /// Set once in Awake; the count stays fixed afterwards because Update removes and re-adds the
    /// same collider.
    /// </summary>
    private int physicsHoleCountMinusOne;

    private readonly Dictionary<PhysicsHole, List<HoleModel>> hit2holeModels = new Dictionary<PhysicsHole, List<HoleModel>>();

    public void MakeHole(Vector3 position, float holeRadius, float filldelay)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        // Points outside the whole row are ignored. Example: three colliders of width 10 at x 0,
        // 10 and 20 accept x from 0 to 30.
        if (position.x < physicsHoles[0].transform.position.x || position.x > physicsHoles[physicsHoleCountMinusOne].transform.position.x + colliderWidth)
        {
            return;
        }
        if (position.y > MySetting.TerrainTopBorder)
        {
            return;
        }
        var holeModel = new HoleModel();
        {
            holeModel.position = position;
            holeModel.holeRadius = holeRadius;
            holeModel.filldelay = filldelay;
        }
        hitHole = null;
        // Linear scan over the ordered list picks the first collider whose right edge lies beyond
        // x. Example: width 10, x = 15 picks index 1, whose right edge is at 20.
        for (var i = 0; i <= physicsHoleCountMinusOne; ++i)
        {
            if (position.x < physicsHoles[i].transform.position.x + colliderWidth)
            {
                hitHole = physicsHoles[i];
                break;
            }
        }

        hitHole.MakeHoleOnUpdate(position, holeRadius);
        // The refill radius is 1.5 times the cut radius, applied after filldelay seconds.
        StartCoroutine(WillFillHole(hitHole, position, holeRadius * 1.5f, filldelay));

        // If the circle crosses the right seam, the next collider gets the same cut. Example:
        // collider at 10, width 10, radius 2, x = 19 gives 19 >= 18. Otherwise, within radius of
        // the left edge, the previous collider is cut instead.
        if (position.x >= hitHole.transform.position.x + colliderWidth - holeRadius)
        {
            hitHole = hitHole.GetNextFrom(physicsHoles);
            if (hitHole != null)
            {
                hitHole.MakeHoleOnUpdate(position, holeRadius);
                StartCoroutine(WillFillHole(hitHole, position, holeRadius * 1.5f, filldelay));
            }
        }
        else if (position.x <= hitHole.transform.position.x + holeRadius)
        {
            hitHole = hitHole.GetPrevFrom(physicsHoles);
            if (hitHole != null)
            {
                hitHole.MakeHoleOnUpdate(position, holeRadius);
                StartCoroutine(WillFillHole(hitHole, position, holeRadius * 1.5f, filldelay));
            }
        }
    }
    /// <summary>
    /// Waits delay seconds, then refills the same circle unless the checks below reject it.
    /// </summary>
    public IEnumerator WillFillHole(PhysicsHole hitHole, Vector3 worldPosition, float radius, float delay)
    {
        yield return new WaitForSeconds(delay);
        // The collider may have been recycled during the delay, so its own span (with the refill
        // radius, for holes across a seam) is checked again before refilling.
        if (worldPosition.x < hitHole.transform.position.x - radius || worldPosition.x > hitHole.transform.position.x + colliderWidth + radius)
        {
            yield break;
        }
        // The same top-border rule as MakeHole, applied again at refill time.
        if (worldPosition.y > MySetting.TerrainTopBorder)
        {
            yield break;
        }
        hitHole.FillHoleOnUpdate(worldPosition, radius);
    }

    private struct HoleModel
    {
        public Vector3 position;
        public float holeRadius;
        public float filldelay;
    }
    /// <summary>
    /// Each collider gets the shared settings and an empty model list. It is then placed at x =
    /// colliderWidth * i in child order, so the row tiles from 0 without gaps.
    /// </summary>
    private void Awake()
    {
        mainCam = Camera.main;
        physicsHoles = GetComponentsInChildren<PhysicsHole>().ToList();

        foreach (var physicsHole in physicsHoles)
        {
            physicsHole.Init(distanceThreshold, holeVerticesCount, colliderWidth, colliderHeight);
            hit2holeModels.Add(physicsHole, new List<HoleModel>());
        }

        for (var i = 0; i < physicsHoles.Count; ++i)
        {
            physicsHoles[i].transform.SetXPos(colliderWidth * i);
        }
        physicsHoleCountMinusOne = physicsHoles.Count() - 1;
    }
    private void Start()
    {
        StartCoroutine(coRoutineUpdate());
    }
    /// <summary>
    /// Round-robin: with N colliders, each one's OnUpdate runs once every N frames. count is
    /// captured once at start.
    /// </summary>
    private IEnumerator coRoutineUpdate()
    {
        var i = 0;
        var count = physicsHoles.Count;
        while (true)
        {
            physicsHoles[i].OnUpdate();
            ++i;
            i %= count;
            yield return null;
        }
    }
    private void Update()
    {
        // Viewport point (0,0) at depth 10 maps to the camera's bottom-left in world space; only
        // its x is used as the visible left edge.
        var viewLeftWorldPoint = mainCam.ViewportToWorldPoint(Vector3.zero + Vector3.forward * 10f);

        var backPhysicsHoles = physicsHoles[0];
        var edgeXPos = backPhysicsHoles.transform.position.x + colliderWidth;

        // Moves at most one collider per frame. It goes to the last collider's local x plus
        // colliderWidth, is cleared, and is moved to the list end so the order still matches
        // position.
        if (edgeXPos < viewLeftWorldPoint.x)
        {
            backPhysicsHoles.transform.SetLocalXPos(physicsHoles[physicsHoles.Count - 1].transform.localPosition.x + colliderWidth);

            physicsHoles.Remove(backPhysicsHoles);
            backPhysicsHoles.ClearHole();
            physicsHoles.Add(backPhysicsHoles);
        }
    }
}
