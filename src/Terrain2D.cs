/*
 * Builds a 2D terrain from Bezier curves chained through one control point list. Each curve is
 * shown as a chunk GameObject with a mesh filled between y = 0 and the curve, a mesh collider, and
 * points in shared edge colliders. In play, OnAwake caches the camera and object pool, and
 * AddCurve generates control points one curve ahead and builds a pooled chunk. OnUpdate then
 * deletes, recovers or adds at most one curve per frame against borders around the camera. The
 * curve helpers keep chunks, renderedCurveIndexes, traceSegmentCount and edgeCollider2dPoints in
 * step, while preview methods rebuild every curve's mesh into chunks indexed by curve number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public abstract class Terrain2D : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// Curves are stored back to back: curve k uses entries 3k to 3k+3, so neighbouring curves
    /// share one entry and n curves need 3n+1 points.
    /// </summary>
    protected List<Vector3> controlPoints = new List<Vector3>();
    public List<BezierControlPointMode> modes = new List<BezierControlPointMode>();
    /// <summary>
    /// AddChunk appends here whether a curve is added or recovered, so the order is not by curve
    /// and DeleteChunk finds entries by Index. UpdateAllPreviewChunkmeshes and AssignMesh2Chunk
    /// instead index it by curve number.
    /// </summary>
    public List<Chunk> chunks = new List<Chunk>();

    /// <summary>
    /// Range for the random length L drawn for each generated curve; see
    /// GenerateControlPointsForChunk.
    /// </summary>
    public float minCurveLength;
    public float maxCurveLength;
    /// <summary>
    /// Range for the random y given to each generated control point.
    /// </summary>
    public float minCurveHeight;
    public float maxCurveHeight;

    public Front front = new Front();
    public Cap cap = new Cap();

    protected bool undo;

    /// <summary>
    /// Target polyline segment length that GetCurveSegmentCount divides each curve's length by;
    /// SetSegmentsLength keeps it within 0.1 to 10.
    /// </summary>
    public float segmentsLength;

    /// <summary>
    /// Fired by AddCurve with the new chunk's object, but not by RecoverCurve; cleared in
    /// WillDestroy.
    /// </summary>
    public Action<Terrain2D,GameObject> onNewChunkAdded;
    /// <summary>
    /// Fired by DeleteCurve after the chunk's object has already gone back to the pool.
    /// </summary>
    public Action<GameObject> onChunkReleased;

    #endregion

    /// <summary>
    /// When set, AddChunk gives each curve only its two end points as collider points instead of
    /// every segment point.
    /// </summary>
    public bool isFlat;

    public void SetMinLenght(float minLenght)
    {
        // Kept at 1 or more.
        minCurveLength = Mathf.Clamp(minLenght, 1f, float.PositiveInfinity);
    }

    public void SetMaxLenght(float maxLenght)
    {
        // Clamped against the current minimum, so call SetMinLenght first; raising the minimum
        // afterwards does not lift an existing maximum.
        maxCurveLength = Mathf.Clamp(maxLenght, minCurveLength, float.PositiveInfinity);
    }

    public void SetMinHeight(float minHeight)
    {
        // Unclamped; SetMaxHeight is clamped against this value, so set it first.
        minCurveHeight = minHeight;
    }

    public void SetMaxHeight(float maxHeight)
    {
        maxCurveHeight = Mathf.Clamp(maxHeight, minCurveHeight, float.PositiveInfinity);
    }

    public List<Vector3> ControlPoints
    {
        // Returns the live list, so changes made by callers alter the terrain directly.
        get { return controlPoints; }
    }

    public abstract void OnStart();
    protected ObjectPoolService objectPoolService;

    private EdgeCollider2D edgeCollider2d;
    /// <summary>
    /// Extra colliders that AddChunk keeps on the same point list as edgeCollider2d.
    /// </summary>
    private List<EdgeCollider2D> anotherEdgeCollider2ds = new List<EdgeCollider2D>();

    /// <summary>
    /// Collider points of all rendered curves, in curve order, joined into one polyline.
    /// </summary>
    private List<Vector2> edgeCollider2dPoints = new List<Vector2>();
    /// <summary>
    /// How many points each rendered curve put into edgeCollider2dPoints, in the same order, so
    /// those points can be removed again.
    /// </summary>
    private List<int> traceSegmentCount = new List<int>();
    /// <summary>
    /// Start indices (multiples of 3) of the curves that currently have chunks, kept ascending by
    /// AddCurve and RecoverCurve.
    /// </summary>
    private List<int> renderedCurveIndexes = new List<int>();

    /// <summary>
    /// World x limits, recomputed by OnUpdate each frame from the camera position.
    /// </summary>
    protected float cacheLeftBorder, cacheRightBorder, cacheRecoverLeftBorder;
    protected Camera myCamera;
    protected float cameraWidth;


    /// <summary>
    /// Scratch values reused across calls.
    /// </summary>
    private Vector3 myPoint;
    private int myIndex;

    //bezier lib------------------------------------
    public Vector3 GetPoint(int index, float t)
    {
        // Passes the four consecutive control points starting at index, so index should be a curve
        // start with index + 3 still in the list.
        return Bezier.GetPoint(
            controlPoints[index],
            controlPoints[index + 1],
            controlPoints[index + 2],
            controlPoints[index + 3],
            t
        );
    }

    public float GetCurveLength(int index)
    {
        var previousPoint = GetPoint(index, 0);
        var lenght = 0.0f;

        // Sums the chords between 11 samples at t = 0, 0.1, ..., 1; the first pass adds zero. The
        // polyline comes out slightly shorter than a bent curve.
        for (var i = 0; i <= 10; i++)
        {
            var point = GetPoint(index, i / 10.0f);
            lenght += Vector3.Distance(previousPoint, point);
            previousPoint = point;
        }

        return lenght;
    }

    public int GetCurveSegmentCount(int index)
    {
        // Truncates, with at least one segment, so a curve shorter than segmentsLength still
        // divides by a whole segment. Example: length 7.5 with segmentsLength 2 gives 3.
        return Mathf.Max(1, (int) (GetCurveLength(index) / segmentsLength));
    }

    public Vector3 GetCurveLowestPoint(int index)
    {
        var lowestPoint = GetPoint(index, 0);

        // Samples t = 0, 1/n, ..., (n-1)/n, so the point at t = 1 is not checked here.
        for (var i = 0; i < GetCurveSegmentCount(index); i++)
        {
            var point = GetPoint(index, i / (float) GetCurveSegmentCount(index));
            if (point.y < lowestPoint.y) lowestPoint = point;
        }

        return lowestPoint;
    }

    public Vector3 GetLowestPoint()
    {
        // Starts from the origin when curve 0 stays above y = 0, so the result never has y above
        // 0. Example: curves whose lowest y are 2 and 1 give Vector3.zero.
        var lowestPoint = GetCurveLowestPoint(0).y > 0
            ? Vector3.zero
            : GetCurveLowestPoint(0);

        // Steps through curve starts 0, 3, 6, ...; at least one curve must exist, since curve 0 is
        // read above.
        for (var i = 0; i < CurveCount * 3; i += 3)
            if (GetCurveLowestPoint(i).y < lowestPoint.y) lowestPoint = GetCurveLowestPoint(i);

        return lowestPoint;
    }

    public int CurveCount
    {
        // Integer division ignores a trailing partial curve: 7 points give 2 curves, and the
        // single seed point gives 0.
        get { return (controlPoints.Count - 1) / 3; }
    }

    public int GetChunkIndex(int index)
    {
        // A shared joint maps to the later curve: index 5 gives 1, index 6 gives 2.
        return index / 3;
    }

    public int GetChunkIndex(float x)
    {
        // Returns i, one past the curve's first index, so x inside the second curve gives 4.
        // Bounds are inclusive, so an x on a joint matches the earlier curve; -1 when no curve
        // spans x.
        for (var i = 1; i < controlPoints.Count; i += 3)
            if (x >= GetPoint(i - 1, 0).x && x <= GetPoint(i - 1, 1).x)
                return i;
        return -1;
    }

    public Vector3 GetControlPoint(int index)
    {
        try
        {
            // Any failure of the lookup is rethrown with the index and the list size, e.g. "9/7".
            return controlPoints[index];
        }
        catch
        {
            throw new UnityException(index + "/" + controlPoints.Count);
        }
    }

    protected virtual void GenerateControlPointsForChunk(int controlPointsIndex)
    {
        // controlPoint is a copy of the seed; each step moves it further right, keeps its z, and
        // inserts it after the seed. Example with L = 8 and draws 3 then 2: the x offsets are 3, 9
        // and 17, each with a fresh random y.
        var controlPoint = ControlPoints[controlPointsIndex];

        var length = UnityEngine.Random.Range(minCurveLength, maxCurveLength);

        controlPoint.x += UnityEngine.Random.Range(length / 4, length / 2);
        controlPoint.y = UnityEngine.Random.Range(minCurveHeight, maxCurveHeight);
        ControlPoints.Insert(controlPointsIndex + 1, controlPoint);

        controlPoint.x += length - UnityEngine.Random.Range(length / 4, length / 2);
        controlPoint.y = UnityEngine.Random.Range(minCurveHeight, maxCurveHeight);
        ControlPoints.Insert(controlPointsIndex + 2, controlPoint);

        controlPoint.x += length;
        controlPoint.y = UnityEngine.Random.Range(minCurveHeight, maxCurveHeight);
        ControlPoints.Insert(controlPointsIndex + 3, controlPoint);
    }

    public Vector3 GetFarControlPoint()
    {
        return controlPoints[controlPoints.Count - 1];
    }

    public BezierControlPointMode GetControlPointMode(int index)
    {
        // (index + 1) / 3 groups each joint with its two handles, e.g. indices 2, 3 and 4 all use
        // modes[1].
        return modes[(index + 1) / 3];
    }

    public void SetControlPointMode(int index, BezierControlPointMode mode)
    {
        modes[(index + 1) / 3] = mode;

        EnforceMode(index);
    }

    protected int EnforceMode(int index)
    {
        var modeIndex = (index + 1) / 3;
        var controlIndex = modeIndex * 3;
        var mode = BezierControlPointMode.Free;

        // Outside play mode the editor's per-joint mode applies; during play the mode is fixed by
        // type, Mirrored for RandomTerrain2D and Free otherwise.
        if (!Application.isPlaying)
            mode = modes[modeIndex];
        else if (this is RandomTerrain2D)
            mode = BezierControlPointMode.Mirrored;
        else
            mode = BezierControlPointMode.Free;

        // Free mode and the first and last joints have no opposite handle to adjust, which is
        // signalled by -1.
        if (mode == BezierControlPointMode.Free || modeIndex == 0 || modeIndex == modes.Count - 1) return -1;

        int fixedIndex, enforcedIndex;

        // The handle on index's side stays fixed and the other one moves; a joint index counts as
        // the left side, so its right handle moves.
        if (index <= controlIndex)
        {
            fixedIndex = controlIndex - 1;
            enforcedIndex = controlIndex + 1;
        }
        else
        {
            fixedIndex = controlIndex + 1;
            enforcedIndex = controlIndex - 1;
        }

        var middle = GetControlPoint(controlIndex);
        // Mirrored sets the moved handle to middle + (middle - fixed). Example: middle (10, 0) and
        // fixed (8, 1) give (12, -1).
        var enforcedTangent = middle - GetControlPoint(fixedIndex);

        // Aligned keeps the moved handle's current distance and takes only the mirrored direction.
        if (mode == BezierControlPointMode.Aligned)
            enforcedTangent = enforcedTangent.normalized * Vector3.Distance(middle, controlPoints[enforcedIndex]);

        controlPoints[enforcedIndex] = middle + enforcedTangent;

        return enforcedIndex;
    }

    public Vector3 StartOrEndPosition(float x, float z, float offset)
    {
        var pos = 0f;
        var start = new Vector3(controlPoints[0].x + 0.001f, controlPoints[0].y + offset, pos);
        var end = new Vector3(controlPoints[controlPoints.Count - 1].x,
            controlPoints[controlPoints.Count - 1].y + offset, pos);
        // Picks whichever end is nearer in x, lifted by offset with z 0; a tie goes to the end.
        // The start is nudged 0.001 right of the first point.
        return Mathf.Abs(x - controlPoints[0].x) < Mathf.Abs(x - controlPoints[controlPoints.Count - 1].x) ? start : end;
    }

    //sample position------------------------------------
    public Vector3 GetPosition(float x, float z, float offset)
    {
        // Walks the same segments as Createmesh and interpolates linearly inside the first one
        // whose x range holds x, returning z 0. Example: previous (2, 1), current (4, 3) and x = 3
        // give progress 0.5 and (3, 2 + offset, 0).
        var pos = 0f;
        for (var i = 0; i < controlPoints.Count - 1; i += 3)
        {
            var curveSegmentCount = GetCurveSegmentCount(i);
            var previous = GetPoint(i, 0);

            for (var j = 0; j <= curveSegmentCount; j++)
            {
                var current = GetPoint(i, j / (float) curveSegmentCount);
                // Only segments running to the right can match.
                if (x >= previous.x && x <= current.x)
                {
                    var length = x - previous.x;
                    var progress = length / (current.x - previous.x);
                    var direction = current - previous;
                    var point = previous + direction.normalized * Vector3.Distance(current, previous) * progress;
                    return new Vector3(point.x, point.y + offset, pos);
                }

                previous = current;
            }
        }

        // An x inside the terrain's span that no segment matched gets height 0; an x outside the
        // span gets the nearer end.
        if (x >= controlPoints[0].x && x <= controlPoints[controlPoints.Count - 1].x)
            return new Vector3(x, offset, pos);
        {
            return StartOrEndPosition(x, pos, offset);
        }
    }

    [Serializable]
    public class Chunk
    {
        public GameObject ChunkGameObject;
        /// <summary>
        /// Start control point index of the curve this chunk shows; AddChunk sets it.
        /// </summary>
        public int Index;
    }

    /// <summary>
    /// The child must be named "Mesh", because every mesh lookup goes through Find("Mesh"); the
    /// chunk is not added to chunks here.
    /// </summary>
    protected Chunk CreateChunk()
    {
        var chunk = new Chunk();

        var chunkGameObject = new GameObject();
        chunkGameObject.name = "Chunk";
        chunkGameObject.transform.rotation = transform.rotation;
        chunkGameObject.transform.parent = gameObject.transform;
        chunkGameObject.transform.localPosition = Vector3.zero;

        var go = new GameObject();
        go.name = "Mesh";
        go.transform.parent = chunkGameObject.transform;
        go.transform.localPosition = new Vector3(0, 0, 0);
        go.transform.rotation = new Quaternion(0, 0, 0, 0);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();

        chunk.ChunkGameObject = chunkGameObject;

        return chunk;
    }

    public void DeleteAllPreviewChunks()
    {
        var childs = transform.childCount;

        // Counts down because immediate destruction removes a child at once, which would shift
        // higher indices. Every child is passed, but DeleteChunk skips those without a Mesh child,
        // such as the edge collider objects.
        while (--childs >= 0)
        {
            // Unity does not permit Destroy in edit mode, so edit-time previews use
            // DestroyImmediate.
            if (Application.isPlaying)
                DeleteChunk(transform.GetChild(childs).gameObject, false);
            else
                DeleteChunk(transform.GetChild(childs).gameObject, true);
        }

        chunks.Clear();
    }

    private void DeleteChunk(GameObject chunkObject, bool isImmediate)
    {
        var go = chunkObject.transform.Find("Mesh");

        if (go != null)
        {
            // The shared mesh is destroyed on its own, since destroying a GameObject leaves the
            // meshes it references alive.
            if (isImmediate)
                UnityEngine.Object.DestroyImmediate(go.GetComponent<MeshFilter>().sharedMesh);
            else
                DestroyObject(go.GetComponent<MeshFilter>().sharedMesh);
        }
        else
        {
            // A child without a Mesh child is logged and left in place.
            Debug.Log(chunkObject.transform.parent);
            return;
        }

        go.GetComponent<MeshFilter>().sharedMesh = null;
        go.GetComponent<MeshRenderer>().sharedMaterial = null;

        if (isImmediate)
            UnityEngine.Object.DestroyImmediate(chunkObject);
        else
            UnityEngine.Object.Destroy(chunkObject);

        chunkObject = null;
    }


    public void SetSegmentsLength(float lenght)
    {
        // After clamping, every preview mesh is rebuilt; e.g. a curve 7.5 long gets 75 segments at
        // 0.1.
        segmentsLength = Mathf.Clamp(lenght, .1f, 10);
        UpdateAllPreviewChunkmeshes();
    }

    [Serializable]
    public class Front
    {
        public bool flatBotttom;
        /// <summary>
        /// Depth of the bottom as a positive value; the bottom collider points lie at y = -height.
        /// </summary>
        public float height;
        public Material sahredMaterial;
        /// <summary>
        /// AddChunk alternates these two materials between neighbouring curves.
        /// </summary>
        public Material sharedOffsetMaterial;
    }

    [Serializable]
    public class Cap
    {
        public bool enabled;
        public Material material;
        /// <summary>
        /// Createmesh lowers the surface by this amount, and the height checks add it to the depth.
        /// </summary>
        public float height = .1f;
    }

    public void SetFlatBottom(bool enabled)
    {
        // UpdateHeight may raise front.height between the two rebuilds.
        front.flatBotttom = enabled;
        UpdateAllPreviewChunkmeshes();
        UpdateHeight();
        UpdateAllPreviewChunkmeshes();
    }

    public void SetHeight(float height)
    {
        // With a flat bottom, the depth may not be less than the lowest surface point lowered by
        // the cap; e.g. a lowest y of -3 with cap 0.1 gives at least 3.1. Otherwise any value of 0
        // or more is kept.
        this.front.height = Mathf.Clamp(height, front.flatBotttom ? Mathf.Abs(GetLowestPoint().y - (cap.enabled ? cap.height : 0f)) : 0f,
            float.PositiveInfinity);
    }

    public void SetWidth(float width)
    {
        UpdateAllPreviewChunkmeshes();
    }

    public void SetFrontMaterial(Material material, Material materialOffset)
    {
        front.sahredMaterial = material;
        front.sharedOffsetMaterial = materialOffset;
        UpdateAllPreviewChunkmeshes();
    }

    public bool UpdateHeight()
    {
        // Deepens only when the lowest point minus the cap lies below -height. Example: first
        // point y 0, lowest y -3, cap 0.1 and height 2 give -3.1 < -2, so SetHeight(3.1) runs and
        // true is returned.
        if (front.flatBotttom)
            if (GetLowestPoint().y - (cap.enabled ? cap.height : 0f) < -front.height)
            {
                SetHeight(controlPoints[0].y - (GetLowestPoint().y - (cap.enabled ? cap.height : 0f)));
                return true;
            }

        return false;
    }

    public bool UpdateHeight(int controlPointIndex)
    {
        // Same test for the single curve holding controlPointIndex, without the flat bottom check;
        // GetChunkIndex(7) * 3 gives that curve's start, 6.
        if (GetCurveLowestPoint(GetChunkIndex(controlPointIndex) * 3).y - (cap.enabled ? cap.height : 0f) < -front.height)
        {
            SetHeight(controlPoints[0].y - (GetCurveLowestPoint(GetChunkIndex(controlPointIndex) * 3).y -
                                            (cap.enabled ? cap.height : 0f)));
            return true;
        }

        return false;
    }

    public void UpdateAllPreviewChunkmeshes()
    {
        // Chunk (i + 1) / 3 must exist for every curve start i. Every curve gets sahredMaterial,
        // unlike in AddChunk.
        for (var i = 0; i < controlPoints.Count - 1; i += 3)
        {
            AssignMesh2Chunk(i, Createmesh(i), front.sahredMaterial);
        }
    }

    public Mesh Createmesh(int index)
    {
        var counter = 0;
        int length;

        var vertices = new List<Vector3>();
        var triangles = new List<int>();
        var uv = new List<Vector2>();

        var capHeight = cap.enabled ? cap.height : 0;

        length = GetCurveSegmentCount(index);

        Vector3 bottomLeft, topLeft, topRight, bottomRight;
        float width = 0;

        // From the second curve on, one extra quad covers the previous curve's last segment, from
        // t = (n-1)/n to 1. Here n is this curve's segment count, and no cap offset is applied.
        if (index - 3 >= 0)
        {
            var previousIndex = index - 3;
            bottomRight = topRight = topLeft = bottomLeft = Vector3.zero;

            var lastPoint = GetPoint(previousIndex, (length - 1) / (float) length);

            bottomLeft = new Vector3(lastPoint.x, lastPoint.y, width);
            topLeft = new Vector3(lastPoint.x, lastPoint.y, width);

            lastPoint = GetPoint(previousIndex, 1);
            topRight = new Vector3(lastPoint.x, lastPoint.y, width);
            bottomRight = new Vector3(lastPoint.x, lastPoint.y, width);

            bottomLeft.y = bottomLeft.y > 0f ? 0f : bottomLeft.y;
            topLeft.y = topLeft.y < 0f ? 0f : topLeft.y;
            topRight.y = topRight.y < 0f ? 0f : topRight.y;
            bottomRight.y = bottomRight.y > 0f ? 0f : bottomRight.y;

            vertices.Add(bottomLeft);
            vertices.Add(topLeft);
            vertices.Add(topRight);
            vertices.Add(bottomRight);

            // Corners are stored bottom-left, top-left, top-right, bottom-right and split into
            // triangles (0, 1, 3) and (1, 2, 3), offset by counter * 4.
            triangles.Add(counter * 4);
            triangles.Add(counter * 4 + 1);
            triangles.Add(counter * 4 + 3);
            triangles.Add(counter * 4 + 1);
            triangles.Add(counter * 4 + 2);
            triangles.Add(counter * 4 + 3);

            // UVs are the vertex x and y, so the texture tiles by position rather than per quad.
            uv.Add(new Vector2(bottomLeft.x, bottomLeft.y));
            uv.Add(new Vector2(topLeft.x, topLeft.y));
            uv.Add(new Vector2(topRight.x, topRight.y));
            uv.Add(new Vector2(bottomRight.x, bottomRight.y));

            counter++;
        }

        length = GetCurveSegmentCount(index);

        // Segment i spans t = i/n to (i+1)/n; bottom and top corners start at the same point and
        // differ only after clamping.
        for (var i = 0; i < length; i++)
        {
            bottomRight = topRight = topLeft = bottomLeft = Vector3.zero;

            bottomLeft = new Vector3(GetPoint(index, i / (float) length).x,
                GetPoint(index, i / (float) length).y - capHeight, width);

            topLeft = new Vector3(GetPoint(index, i / (float) length).x,
                GetPoint(index, i / (float) length).y - capHeight, width);

            topRight = new Vector3(GetPoint(index, i / (float) length + 1f / length).x,
                GetPoint(index, i / (float) length + 1f / length).y - capHeight, width);

            bottomRight = new Vector3(GetPoint(index, i / (float) length + 1f / length).x,
                GetPoint(index, i / (float) length + 1f / length).y - capHeight, width);

            // Each quad spans from y = 0 to the lowered curve: bottom corners are clamped to at
            // most 0 and top corners to at least 0. Example with cap 0.1: a point at y 2 gives an
            // edge from 0 to 1.9, and a point at y -1 gives -1.1 to 0.
            bottomLeft.y = bottomLeft.y > 0f ? 0f : bottomLeft.y;
            topLeft.y = topLeft.y < 0f ? 0f : topLeft.y;
            topRight.y = topRight.y < 0f ? 0f : topRight.y;
            bottomRight.y = bottomRight.y > 0f ? 0f : bottomRight.y;

            vertices.Add(bottomLeft);
            vertices.Add(topLeft);
            vertices.Add(topRight);
            vertices.Add(bottomRight);

            triangles.Add(counter * 4);
            triangles.Add(counter * 4 + 1);
            triangles.Add(counter * 4 + 3);
            triangles.Add(counter * 4 + 1);
            triangles.Add(counter * 4 + 2);
            triangles.Add(counter * 4 + 3);

            uv.Add(new Vector2(bottomLeft.x, bottomLeft.y));
            uv.Add(new Vector2(topLeft.x, topLeft.y));
            uv.Add(new Vector2(topRight.x, topRight.y));
            uv.Add(new Vector2(bottomRight.x, bottomRight.y));

            counter++;
        }

        // vertices is set before triangles, as Unity requires triangle indices to refer to
        // existing vertices.
        return new Mesh {vertices = vertices.ToArray(), triangles = triangles.ToArray(), uv = uv.ToArray()};
    }

    //塗色
    protected void AssignMesh2Chunk(int index, Mesh Mesh, Material material)
    {
        // Chunk k holds curve k, e.g. index 6 gives (6 + 1) / 3 = 2. The old mesh is destroyed
        // before the new one takes its place.
        var meshFilter = chunks[(index + 1) / 3].ChunkGameObject.transform.Find("Mesh").GetComponent<MeshFilter>();
        if (meshFilter.sharedMesh != null)
            UnityEngine.Object.DestroyImmediate(meshFilter.sharedMesh);
        meshFilter.sharedMesh = Mesh;

        var meshRenderer = chunks[(index + 1) / 3].ChunkGameObject.transform.Find("Mesh").GetComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = material;
    }


    protected void Combinemeshes(int index, List<Mesh> meshes, List<Material> materials)
    {
        // Each mesh becomes its own submesh with an identity transform, and materials[i] draws
        // submesh i, so both lists must line up.
        var combine = new CombineInstance[meshes.Count];

        for (var i = 0; i < meshes.Count; i++)
        {
            combine[i].mesh = meshes[i];
            combine[i].transform = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
        }

        chunks[(index + 1) / 3].ChunkGameObject.transform.Find("Mesh")
            .GetComponent<MeshFilter>().sharedMesh = new Mesh();

        chunks[(index + 1) / 3].ChunkGameObject.transform.Find("Mesh").GetComponent<MeshFilter>()
            .sharedMesh.CombineMeshes(combine, false);

        var ms = new Material[materials.Count];
        for (var i = 0; i < materials.Count; i++)
            ms[i] = materials[i];

        chunks[(index + 1) / 3].ChunkGameObject.transform.Find("Mesh").GetComponent<MeshRenderer>().sharedMaterials =
            ms;
    }


    protected List<Vector2> CreateCollider2DPoints(int index)
    {
        var colliderPoints = new List<Vector2>();
        // Adds n + 1 points from t = 0 to 1 inclusive; e.g. 3 segments give 4 points.
        colliderPoints.Add(new Vector2(GetPoint(index, 0).x, GetPoint(index, 0).y));
        var sec = GetCurveSegmentCount(index);
        for (var j = 1; j < sec + 1; j++)
            colliderPoints.Add(new Vector2(GetPoint(index, j / (float) sec).x, GetPoint(index, j / (float) sec).y));
        return colliderPoints;
    }

    protected List<Vector2> CreateFlatCollider2DPoints(int controlPointIndex)
    {
        var lowestPoints = new List<Vector2>();

        myPoint = GetPoint(controlPointIndex, 0);
        lowestPoints.Add(new Vector2(myPoint.x, myPoint.y));
        myPoint = GetPoint(controlPointIndex, 1);
        lowestPoints.Add(new Vector2(myPoint.x, myPoint.y));

        return lowestPoints;
    }

    protected List<Vector2> CreateCollider2DBottomPoints(int controlPointIndex)
    {
        var lowestPoints = new List<Vector2>();
        // A flat edge at the bottom depth, spanning the curve's x range.
        lowestPoints.Add(new Vector2(GetPoint(controlPointIndex, 0).x, -front.height));
        lowestPoints.Add(new Vector2(GetPoint(controlPointIndex, 1).x, -front.height));
        return lowestPoints;
    }

    private void Collider3D(int index, List<Mesh> meshColliders)
    {
        CombineInstance[] combine = new CombineInstance[meshColliders.Count];

        int i = 0;
        while (i < meshColliders.Count)
        {
            combine[i].mesh = meshColliders[i];
            combine[i].transform = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
            i++;
        }

        Mesh meshCollider = new Mesh();
        meshCollider.CombineMeshes(combine, false);
    }

    public virtual void ResetPreviewCurves()
    {
        DeleteAllPreviewChunks();
        controlPoints.Clear();
        modes.Clear();

        renderedCurveIndexes.Clear();


        // Leaves one seed point with Free mode, so CurveCount stays 0 until more points are added.
        controlPoints.Add(new Vector3(0, 0, 0));
        modes.Add(BezierControlPointMode.Free);

        undo = false;


        cap.enabled = false;
        front.height = 0;
        front.flatBotttom = true;
    }

    public void CreateAnotherEdgeCollider(int layerno)
    {
        var anotherEdgeCollider2d =
            new GameObject("AnotherEdgeCollider").SafeGetOrAddComponent<EdgeCollider2D>();

        // SetParent with false keeps the collider at the terrain's local origin, so the shared
        // local points line up with the curves.
        anotherEdgeCollider2d.transform.SetParent(transform, false);

        anotherEdgeCollider2d.gameObject.layer = layerno;

        anotherEdgeCollider2d.gameObject.tag = gameObject.tag;
        anotherEdgeCollider2ds.Add(anotherEdgeCollider2d);
    }

    public void CreateEdgeCollider(int layerno)
    {
        edgeCollider2d = new GameObject("EdgeCollider").SafeGetOrAddComponent<EdgeCollider2D>();
        edgeCollider2d.transform.SetParent(transform, false);
        edgeCollider2d.gameObject.layer = layerno;
        edgeCollider2d.gameObject.tag = gameObject.tag;
    }

    public virtual void OnAwake()
    {
        DeleteAllPreviewChunks();
        anotherEdgeCollider2ds = new List<EdgeCollider2D>();
        edgeCollider2dPoints = new List<Vector2>();
        traceSegmentCount = new List<int>();
        renderedCurveIndexes = new List<int>();

        // OnUpdate and AddChunk use the pool and camera set here, so this must run before them.
        objectPoolService = SceneSingletonMonoBehaviour<ObjectPoolService>.Instance;

        chunks.Clear();
        controlPoints.Clear();
        modes.Clear();
        renderedCurveIndexes.Clear();

        myCamera = Camera.main;
        // Visible width of an orthographic view: size 5 at aspect 16:9 gives about 17.8 units.
        cameraWidth = myCamera.orthographicSize * 2 * myCamera.aspect;
    }

    public void WillDestroy()
    {
        // All chunk objects go back to the pool, then lists and callbacks are emptied so the
        // terrain can be rebuilt from scratch.
        foreach (var chunk in chunks)
            objectPoolService.ReleaseChunkObject(chunk.ChunkGameObject);

        chunks.Clear();

        edgeCollider2dPoints.Clear();
        if (edgeCollider2d != null)
            edgeCollider2d.Reset();

        traceSegmentCount.Clear();

        foreach (var anotherEdgeCollider2d in anotherEdgeCollider2ds)
            anotherEdgeCollider2d.Reset();

        controlPoints.Clear();
        modes.Clear();

        renderedCurveIndexes.Clear();


        onNewChunkAdded = null;
        onChunkReleased = null;
    }

    public virtual void OnUpdate()
    {
        // Example: camera at x 100 with a width of 10 gives left 80, right 120 and recovery 85.
        cacheLeftBorder = myCamera.transform.position.x - cameraWidth * 2;
        cacheRightBorder = myCamera.transform.position.x + cameraWidth * 2;

        cacheRecoverLeftBorder = myCamera.transform.position.x - cameraWidth * 1.5f;

        // Does nothing until a first AddCurve has rendered a curve; at most one curve changes per
        // frame.
        if (renderedCurveIndexes.Count < 1)
            return;

        myIndex = renderedCurveIndexes[0];

        // World x is the terrain's x plus the local control x, ignoring rotation and scale. The
        // oldest curve is dropped once its end passes the left border.
        if (transform.position.x + controlPoints[myIndex + 3].x < cacheLeftBorder)
        {
            DeleteCurve(myIndex);
            return;
        }

        // The recovery border lies half a width inside the delete border. After a deletion, the
        // new oldest curve starts left of the delete border, so it is not recovered at once.
        if (transform.position.x + controlPoints[myIndex].x > cacheRecoverLeftBorder && myIndex - 3 >= 0)
        {
            Debug.Log("Recover Curve" + (myIndex + 3) + "@" + transform.name + ", " + cacheRecoverLeftBorder);
            RecoverCurve(myIndex - 3);
            return;
        }

        myIndex = renderedCurveIndexes[renderedCurveIndexes.Count - 1];

        // Stops unless the curve after the newest one already has its control points.
        if (myIndex + 3 >= controlPoints.Count - 1)
            return;

        if (transform.position.x + controlPoints[myIndex + 3].x < cacheRightBorder)
            AddCurve(myIndex + 3);
    }

    protected void AddCurve(int controlPointsIndex)
    {
        // The index must be a curve start after every rendered curve, which keeps
        // renderedCurveIndexes ascending.
        if (controlPointsIndex < 0 || (controlPointsIndex % 3 != 0))
            throw new UnityException("index % 3 == 0");

        if (renderedCurveIndexes.Count > 0 &&
            controlPointsIndex <= renderedCurveIndexes[renderedCurveIndexes.Count - 1])
            throw new UnityException("index:" + controlPointsIndex + " <= renderedCurves[renderedCurves.Count - 1]");


        if (controlPointsIndex != 0)
        {
            int newControlPointsIndex;
            // Matches the curve's first handle to the previous curve before meshing; the returned
            // handle index rounds back to the same start, e.g. 7 / 3 * 3 = 6.
            if ((newControlPointsIndex = EnforceMode(controlPointsIndex)) != -1)
                controlPointsIndex = newControlPointsIndex / 3 * 3;
        }

        // Generates the following curve, keeping control points one curve ahead of the rendered
        // ones; OnUpdate checks for this before adding.
        GenerateControlPointsForChunk(controlPointsIndex + 3);

        var newChunk = AddChunk(controlPointsIndex);

        renderedCurveIndexes.Add(controlPointsIndex);

        onNewChunkAdded.Call(this, newChunk.ChunkGameObject);
    }

    private void RecoverCurve(int index)
    {
        if (index < 0 || (index % 3 != 0))
            throw new UnityException("index % 3 == 0");

        // A recovered curve must lie before every rendered one; its control points already exist,
        // so none are generated and onNewChunkAdded is not fired.
        if (renderedCurveIndexes.Count > 0 && index >= renderedCurveIndexes[0])
            throw new UnityException("index:" + index + " >= renderedCurves[0]");



        AddChunk(index);
        renderedCurveIndexes.Insert(0, index);
    }

    private void DeleteCurve(int index)
    {
        var chunk = DeleteChunk(index);

        renderedCurveIndexes.Remove(index);

        onChunkReleased.Call(chunk.ChunkGameObject);
    }

    private Chunk AddChunk(int controlPointsindex)
    {
        var chunk = new Chunk();
        // The pooled object must have a child named Mesh with a MeshFilter, MeshRenderer and
        // MeshCollider, all read below.
        chunk.ChunkGameObject = objectPoolService.ReSpawnChunkObject();
        chunk.ChunkGameObject.name = "Chunk" + controlPointsindex;

        var chunkTransform = chunk.ChunkGameObject.transform;
        chunkTransform.SetParent(transform, false);
        chunkTransform.SetTagLayersRecursively(gameObject.tag,gameObject.layer);

        chunk.Index = controlPointsindex;

        var mesh = Createmesh(controlPointsindex);

        var meshTransform = chunkTransform.Find("Mesh");

        // The same mesh serves both rendering and collision.
        meshTransform.GetComponent<MeshFilter>().sharedMesh = mesh;

        // Curve starts are multiples of 3, so index % 2 alternates per curve: 0 and 6 get
        // sahredMaterial, 3 and 9 get sharedOffsetMaterial.
        meshTransform.GetComponent<MeshRenderer>().sharedMaterial = controlPointsindex % 2 == 0
            ? front.sahredMaterial
            : front.sharedOffsetMaterial;

        var meshCollider = meshTransform.GetComponent<MeshCollider>();
        // Destroying the old collider mesh frees the pooled chunk's previous mesh before it is
        // replaced.
        if (meshCollider.sharedMesh != null) UnityEngine.Object.Destroy(meshCollider.sharedMesh);
        meshCollider.sharedMesh = mesh;


        var listOfPoints = isFlat ? CreateFlatCollider2DPoints(controlPointsindex) : CreateCollider2DPoints(controlPointsindex);
        // Keeps how many points each curve added, so DeleteChunk can later take exactly that many
        // off the front. A recovered curve lies before every shown one, so its points go first.
        if (renderedCurveIndexes.Count > 0 && controlPointsindex < renderedCurveIndexes[0])
        {
            traceSegmentCount.Insert(0, listOfPoints.Count);
            edgeCollider2dPoints.InsertRange(0, listOfPoints);
        }
        else
        {
            traceSegmentCount.Add(listOfPoints.Count);
            edgeCollider2dPoints.AddRange(listOfPoints);
        }

        // Each collider is reset and given the whole point list again, not just the new curve's
        // points.
        if (edgeCollider2d != null)
        {
            edgeCollider2d.Reset();
            edgeCollider2d.points = edgeCollider2dPoints.ToArray();
        }

        var i = anotherEdgeCollider2ds.Count;
        while (--i >= 0)
        {
            anotherEdgeCollider2ds[i].Reset();
            anotherEdgeCollider2ds[i].points = edgeCollider2dPoints.ToArray();
        }


        listOfPoints.Clear();
        chunks.Add(chunk);
        return chunk;
    }

    private Chunk DeleteChunk(int index)
    {
        Chunk chunk = null;

        // index must belong to a rendered curve; the chunk with that Index is taken.
        for (var i = 0; i < chunks.Count; i++)
        {
            if (chunks[i].Index != index) continue;
            chunk = chunks[i];
            break;
        }

        if (chunk.ChunkGameObject != null)
            objectPoolService.ReleaseChunkObject(chunk.ChunkGameObject);

        chunks.Remove(chunk);

        // Takes points off the front, which is right because curves are always deleted oldest first
        // and recovered curves put their points at the front.
        var numberOfPointsToRemove = traceSegmentCount[0];
        edgeCollider2dPoints.RemoveRange(0, numberOfPointsToRemove);
        traceSegmentCount.RemoveAt(0);

        return chunk;
    }

    /// <summary>
    /// Free leaves handles alone, Mirrored copies direction and length across a joint, and Aligned
    /// copies only the direction.
    /// </summary>
    public enum BezierControlPointMode
    {
        Mirrored,
        Free,
        Aligned
    }
}
