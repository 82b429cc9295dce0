/*
 * Each case builds its own scene through Play over the debug-settings scene (the dictionary and
 * build-time cases need none), runs frames or seconds, and then reads component state directly.
 * Colour checks compare each renderer's shared material by reference with the asset Colour loads
 * from Resources, so every colour must be one shared material and not a per-renderer copy.
 * Renderers collects the active renderers anywhere under a scene path, so a single model part with
 * the wrong material fails the whole check.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The small components: the screenshot tool with its machine models, the recolouring, the spinner,
/// the text-and-item label, the gizmo of a polygon collider, the two-key dictionary and the build time.
/// </summary>
public class ComponentTests
{
    /// <summary>
    /// The index is appended to a "Color0" prefix, so 5 loads Materials/Machine/Color05; an index
    /// of 10 or more would give a three-digit suffix.
    /// </summary>
    static Material Colour(int i) => Resources.Load<Material>("Materials/Machine/Color0" + i);

    static Renderer[] Renderers(string root) => GameObject.Find(root).GetComponentsInChildren<Renderer>();

    [Fact]
    public void TheScreenshotToolPosesEveryModelAtTheSlidersPointOfIdleAndShowsTheValue()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        // The slider is moved after one frame has run, and the IMGUI readout prints its value with
        // six decimals.
        string shown = play.Run("open Prefabs/Others/ScreenshotMain", "frames 1", "slide ScreenshotMain 0.25", "show");
        Assert.Contains("ScreenshotMain (IMGUI): 0.250000", shown);
        Animator[] models = GameObject.Find("ScreenshotMain").GetComponentsInChildren<Animator>();
        Assert.Equal(2, models.Length);
        foreach (Animator model in models)
        {
            AnimatorStateInfo pose = model.GetCurrentAnimatorStateInfo(0);
            Assert.True(pose.IsName("idle"));
            // A normalised time of 0.25 is a quarter of the way through the idle clip, compared to
            // four decimal places.
            Assert.Equal(0.25f, pose.normalizedTime, 4);
        }
        // The player's models keep their colour; the NPC tool's take colour 00.
        Assert.All(Renderers("ScreenshotMain"), r => Assert.Same(Colour(1), r.sharedMaterial));
        play.Run("open Prefabs/Others/ScreenshotMainNPC", "frames 1");
        // Four renderers are expected under the NPC tool.
        Assert.Equal(4, Renderers("ScreenshotMainNPC").Length);
        Assert.All(Renderers("ScreenshotMainNPC"), r => Assert.Same(Colour(0), r.sharedMaterial));
    }

    [Fact]
    public void ChangeMaterialPutsTheColoursMaterialOnEveryRendererOfTheModelAndAnUnlistedColourChangesNothing()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        play.Run("open Prefabs/Others/ScreenshotMain", "frames 1");
        var changer = GameObject.Find("ScreenshotMain/Mogu").GetComponent<MaterialChanger>();
        changer.ChangeMaterial(eMachineColor.Color05);
        Assert.All(Renderers("ScreenshotMain/Mogu"), r => Assert.Same(Colour(5), r.sharedMaterial));
        Assert.All(Renderers("ScreenshotMain/TwinDrillStar"), r => Assert.Same(Colour(1), r.sharedMaterial));
        // 8 is outside the listed colours, and the model is expected to keep colour 05.
        changer.ChangeMaterial((eMachineColor)8);
        Assert.All(Renderers("ScreenshotMain/Mogu"), r => Assert.Same(Colour(5), r.sharedMaterial));
    }

    [Fact]
    public void RotateSpinsItsObjectAHundredDegreesASecondAboutY()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        var spinner = new GameObject("Spinner").AddComponent<Rotate>().transform;
        spinner.eulerAngles = new Vector3(0f, 10f, 0f);
        play.Run("frames 1", "wait 1");
        // One frame plus one second, counted as 30 frames, gives 31 steps of 100/30 degrees each,
        // so the angle is 10 + 103.33 = 113.33, checked to two decimals.
        Assert.Equal(10f + 31 * 100f / 30, spinner.eulerAngles.y, 2);
    }

    [Fact]
    public void TextAndItemSetsItsChildrensTextAndSprite()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        var label = new GameObject("Label");
        new GameObject("text").AddComponent<TextMesh>().transform.SetParent(label.transform);
        new GameObject("item").AddComponent<SpriteRenderer>().transform.SetParent(label.transform);
        var textAndItem = label.AddComponent<TextAndItem>();
        var sprite = new Sprite();
        textAndItem.text = "x3";
        textAndItem.item = sprite;
        // The text is read back from the child named text, and the sprite from the child named
        // item.
        Assert.Contains("Label/text: x3", play.Run("show"));
        Assert.Same(sprite, label.transform.Find("item").GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void TheGizmoDrawsEachPathOfTheColliderAsATriangulatedMeshWhereTheColliderIs()
    {
        using var play = new Play(UnityConstants.Scenes.DebugSettings);
        var hole = new GameObject("PhysicsHole");
        hole.transform.position = new Vector3(10f, 42f, 0f);
        var collider = hole.AddComponent<PolygonCollider2D>();
        collider.pathCount = 2;
        // A concave L (area 3) and a clockwise square (area 1).
        collider.SetPath(0, new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) });
        // These points run (5,0), (5,1), (6,1), (6,0), opposite to the L's order, so triangulation
        // has to accept either winding.
        collider.SetPath(1, new[] { new Vector2(5, 0), new Vector2(5, 1), new Vector2(6, 1), new Vector2(6, 0) });
        hole.AddComponent<DrawPolygonColliderGizmo>();
        play.Run("frames 1", "gizmos");
        Assert.Contains("Warning: DrawPolygonColliderGizmo is fps consuming", play.Log);

        // The keys of Drawn are the meshes, and the expectations below take the square first and
        // the L second, the reverse of path order.
        var meshes = Gizmos.Drawn.Select(d => d.Key).ToArray();
        // A simple polygon with n points splits into n - 2 triangles: the square's 4 points give
        // 2, and the L's 6 points give 4.
        Assert.Equal(new[] { 2, 4 }, meshes.Select(m => m.triangles.Length / 3));
        // The summed triangle areas match the polygon areas only if no triangle overlaps another
        // or spills outside: 1 for the square, and 3 for the L (a 2 by 2 square less a 1 by 1
        // notch).
        Assert.Equal(new[] { 1f, 3f }, meshes.Select(Area));
        // The square's first point (5,0) plus the object's position (10,42) gives (15,42,0), so
        // the vertices are in world space.
        Assert.Equal(new Vector3(15f, 42f, 0f), meshes[0].vertices[0]);
        Assert.Equal(new Vector3(10f, 42f, 0f), meshes[1].vertices[0]);
        // Every mesh is expected in white at half alpha.
        Assert.All(Gizmos.Drawn, d => Assert.Equal(new Color(1f, 1f, 1f, 0.5f), d.Value));
    }

    /// <summary>
    /// Sums each triangle's area as half the absolute 2D cross product of two of its edges,
    /// ignoring z, so winding does not affect the result: (0,0), (2,0), (0,1) gives |2·1 − 0·0| / 2
    /// = 1.
    /// </summary>
    static float Area(Mesh mesh)
    {
        float area = 0f;
        for (int i = 0; i < mesh.triangles.Length; i += 3)
        {
            Vector3 a = mesh.vertices[mesh.triangles[i]], b = mesh.vertices[mesh.triangles[i + 1]], c = mesh.vertices[mesh.triangles[i + 2]];
            area += Mathf.Abs((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2f;
        }
        return area;
    }

    [Fact]
    public void MultiKeyDictionaryMakesAMissingInnerDictionaryOnReadAndAnswersForBothKeys()
    {
        var dictionary = new MultiKeyDictionary<string, int, float>();
        Assert.False(dictionary.ContainsKey("a", 1));
        // ContainsKey on a missing outer key must not add an entry, unlike the indexer below.
        Assert.Empty(dictionary);
        dictionary["a"][1] = 2f;
        Assert.True(dictionary.ContainsKey("a", 1));
        Assert.False(dictionary.ContainsKey("a", 2));
        // Reading the unknown outer key b through the indexer adds an empty inner dictionary, so
        // the outer count becomes 2 (a and b).
        Assert.Empty(dictionary["b"]);
        Assert.Equal(2, dictionary.Count);
    }

    [Fact]
    public void TheBuildTimeIsWhenTheAssemblyWasBuilt()
    {
        // The stamp has a two-digit year and a 24-hour clock, and it is parsed with the invariant
        // culture so the format does not depend on the machine's locale.
        DateTime built = DateTime.ParseExact(BuildInfo.GetBuildDateTime(), "yy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        DateTime written = File.GetLastWriteTime(typeof(BuildInfo).Assembly.Location);
        // The assembly file's write time must fall 0 to 10 minutes after the stamp, and a stamp
        // later than the file fails.
        Assert.InRange((written - built).TotalMinutes, 0, 10);
    }
}
