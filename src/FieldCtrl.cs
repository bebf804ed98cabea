/*
 * Builds the play field as flat quad meshes on the y = KANGEKI.FIELD_Y plane and places bar-line
 * prefabs, all as children of this object. FieldRender walks paired left and right edge points. It
 * turns each consecutive pair into a field quad, plus an optional guard strip beside either edge,
 * and hands each vertex list to CreateMesh. CreateMesh's name argument selects the material,
 * render queue and triangle layout. In both FieldRender and CreateBarStarts, depth is a beat's
 * distance from GameCtrl.currentBeat scaled by GameCtrl.hiSpeed.
 */
using System.Collections.Generic;
using UnityEngine;

public class FieldCtrl : MonoBehaviour
{
    /// <summary>
    /// Used for plain field quads, which CreateMesh tints by the background tone option.
    /// </summary>
    [SerializeField] Material fieldMaterial;
    [SerializeField] Material fieldBackMaterial;
    /// <summary>
    /// The two guard materials swap sides when KANGEKI.FIELD_GUARD_FLIP is set.
    /// </summary>
    [SerializeField] Material fieldGardLMaterial;
    [SerializeField] Material fieldGardRMaterial;
    [SerializeField] GameObject prefabWhiteBarline;
    [SerializeField] GameObject prefabBlackBarline;

    /// <summary>
    /// Shared tint for both guard strips; FieldRender overwrites its alpha with
    /// KANGEKI.FIELD_GUARD_ALPHA on every call, so only its white RGB is fixed.
    /// </summary>
    Color gardColor = Color.white;
    /// <summary>
    /// Entry i of leftProps pairs with entry i of rightProps, and rightProps must hold at least
    /// leftProps.Count entries because index i+1 is read from both. Each call adds new child
    /// meshes; nothing here removes those from earlier calls.
    /// </summary>
    public void FieldRender(List<NoteSpec> leftProps, List<NoteSpec> rightProps, float reverseBeat = 0.0f)
    {
        float gardWidth = KANGEKI.FIELD_GUARD_WIDTH;
        float y = KANGEKI.FIELD_Y;

        gardColor.a = KANGEKI.FIELD_GUARD_ALPHA;

        // Segments join entry i to entry i+1, so n entries give n-1 segments, and fewer than two
        // entries draw nothing.
        for (int i =0; i< leftProps.Count - 1; i++)
        {
            // A position mismatch is only logged; the segment is still built from both lists.
            if (leftProps[i].Position != rightProps[i].Position)
            {
                Debug.Log("FieldCtrl Exception!! leftProps != rightProps");
            }
            // A segment is skipped only when both edges go backward along the beat axis (PlayBeat
            // falls from i to i+1).
            if (leftProps[i].PlayBeat > leftProps[i + 1].PlayBeat && rightProps[i].PlayBeat > rightProps[i+1].PlayBeat)
            {
                continue;
            }
            // Z is the beat distance from currentBeat scaled by hiSpeed; with PlayBeat 10,
            // currentBeat 8 and hiSpeed 2, z is 4.
            List<Vector3> fieldVertices = new List<Vector3>()
            {
                new Vector3(leftProps[i].Offset, y, (leftProps[i].PlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed),
                new Vector3(leftProps[i+1].Offset, y, (leftProps[i+1].PlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed),
                new Vector3(rightProps[i+1].Offset, y, (rightProps[i+1].PlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed),
                new Vector3(rightProps[i].Offset, y, (rightProps[i].PlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed),

            };

            CreateMesh(fieldVertices, "FieldMesh");

            // The strip lies outside the left edge: with Offset -2 and a guard width of 0.5, its x
            // runs from -2.5 to -2. Only entry i's IsGuarded flag decides the whole segment.
            if (leftProps[i].IsGuarded)
            {
                List<Vector3> gardLeftVertices = new List<Vector3>()
                {
                    new Vector3(leftProps[i].Offset - gardWidth, y, (leftProps[i].PlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed),
                    new Vector3(leftProps[i+1].Offset - gardWidth, y, (leftProps[i+1].PlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed),
                    new Vector3(leftProps[i+1].Offset, y, (leftProps[i+1].PlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed),
                    new Vector3(leftProps[i].Offset, y, (leftProps[i].PlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed),
                };
                CreateMesh(gardLeftVertices, "GardLeftMesh");
            }

            if (rightProps[i].IsGuarded)
            {

                // Mirrors the left guard, reaching outward from the right edge by gardWidth in
                // positive x.
                List<Vector3> gardRightVertices = new List<Vector3>()
                {
                    new Vector3(rightProps[i].Offset, y, (rightProps[i].PlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed),
                    new Vector3(rightProps[i+1].Offset, y, (rightProps[i+1].PlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed),
                    new Vector3(rightProps[i+1].Offset + gardWidth, y, (rightProps[i+1].PlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed),
                    new Vector3(rightProps[i].Offset + gardWidth, y, (rightProps[i].PlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed),
                };
                CreateMesh(gardRightVertices, "GardRightMesh");
            }
        }
    }

    /// <summary>
    /// The two guard names and "BackMesh" each get their own material, render queue and triangles,
    /// and any other name is treated as a plain field quad. Returns the new child object.
    /// </summary>
    GameObject CreateMesh(List<Vector3> vertices, string name = "FieldMesh")
    {
        GameObject fech = new GameObject(name);
        fech.transform.parent = transform;
        fech.AddComponent<MeshFilter>();
        // Reading .mesh on a filter with no mesh gives this object its own new mesh to fill.
        Mesh mesh = fech.GetComponent<MeshFilter>().mesh;
        MeshRenderer renderer = fech.AddComponent<MeshRenderer>();
        renderer.sortingLayerName = "FieldMesh";

        if (name == "GardLeftMesh")
        {
            // Reading renderer.material yields this renderer's own material instance, so the color
            // and queue set next affect only this strip.
            renderer.material = KANGEKI.FIELD_GUARD_FLIP ? fieldGardRMaterial : fieldGardLMaterial;
            renderer.material.color = gardColor;
            renderer.material.renderQueue = KANGEKI.RQ_FIELD_LGARD;
            mesh.SetVertices(vertices);
            mesh.SetTriangles(KANGEKI.TRIANGLES, 0);
        }
        else if (name == "GardRightMesh")
        {
            renderer.material = KANGEKI.FIELD_GUARD_FLIP ? fieldGardLMaterial : fieldGardRMaterial;
            renderer.material.color = gardColor;
            renderer.material.renderQueue = KANGEKI.RQ_FIELD_RGARD;
            mesh.SetVertices(vertices);
            mesh.SetTriangles(KANGEKI.TRIANGLES, 0);
        }
        else if (name == "BackMesh")
        {
            renderer.material = fieldBackMaterial;
            renderer.material.renderQueue = KANGEKI.RQ_FIELD_BACK;
            mesh.SetVertices(vertices);
            // The back mesh alone uses KANGEKI.TRIANGLES_BACK and gets no tint.
            mesh.SetTriangles(KANGEKI.TRIANGLES_BACK, 0);
        }
        else
        {
            renderer.material = fieldMaterial;
            renderer.material.renderQueue = KANGEKI.RQ_FIELD;
            // Stelth and White give near-white tints, Gray and Dark give darker greys, and Black
            // or any value not listed falls to 0.1 grey.
            switch (GameCtrl.options.Background)
            {
                case PlayOptions.BackgroundTone.Stelth:
                    renderer.material.color = new Color(1f, 1f, 1f);
                    break;
                case PlayOptions.BackgroundTone.White:
                    renderer.material.color = new Color(0.97f, 0.97f, 0.97f);
                    break;
                case PlayOptions.BackgroundTone.Gray:
                    renderer.material.color = new Color(0.5f, 0.5f, 0.5f);
                    break;
                case PlayOptions.BackgroundTone.Dark:
                    renderer.material.color = new Color(0.25f, 0.25f, 0.25f);
                    break;
                case PlayOptions.BackgroundTone.Black:
                default:
                    renderer.material.color = new Color(0.1f, 0.1f, 0.1f);
                    break;
            }
            mesh.SetVertices(vertices);
            mesh.SetTriangles(KANGEKI.TRIANGLES, 0);
        }

        mesh.SetUVs(0, KANGEKI.UV_DEFAULT);
        renderer.sortingLayerName = "FieldMesh";
        // Normals are recalculated only after vertices and triangles are set, since they are
        // derived from both.
        mesh.RecalculateNormals();
        return fech;
    }

    /// <summary>
    /// z is a beat, converted to depth the same way as field vertices: beat 12 with currentBeat 8
    /// and hiSpeed 2 lands at z 8. The bar line sits at x 0 and height KANGEKI.MACARON_Y,
    /// unrotated, under this object.
    /// </summary>
    public GameObject CreateBarStarts(float z, bool white = true)
    {
        GameObject bl = Instantiate(white ? prefabWhiteBarline : prefabBlackBarline,
            new Vector3(0, KANGEKI.MACARON_Y, (z - GameCtrl.currentBeat) * GameCtrl.hiSpeed), Quaternion.Euler(0, 0, 0));
        bl.transform.parent = transform;
        return bl;
    }
}
